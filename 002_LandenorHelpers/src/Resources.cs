/*
 * Builds locations for resource files, depending on whether they ship in streaming assets or sit
 * outside the application package, and on whether the code runs in the editor or a player. The
 * player branches follow the Android layout of an application package and external storage. Each
 * method returns the bare filename for a location it does not handle.
 * GetDistantDirectoryContentList sends a listing request to a server script through
 * WWWLoaderManager.
 */
using UnityEngine;
using System.IO;
using Landenor.Helpers.DesignPatterns;
using System;

namespace Landenor.Helpers
{
    public static class Resources
    {
        public enum Location
        {
            StreamingAssets,
            OutOfUnityPackage
        }

        /// <summary>
        /// Appended to Application.dataPath, which points at the Assets folder in the editor, so
        /// editor files outside the package resolve from its parent folder.
        /// </summary>
        public static string UnityEditorPath2ApplicationPath = "../";

        /// <summary>
        /// Returns a URL for WWW: a file URL in the editor, and in a player either a jar URL into
        /// the package's assets folder or a file URL on external storage.
        /// </summary>
        public static string GetWWWFileResourceLocation(string filename, Location resourceLocation)
        {
            string pathname = filename;
            switch(resourceLocation)
            {
                case Location.StreamingAssets:                    
                    if(Application.isEditor == true)
                    {
                        pathname = string.Format("file://{0}", Path.Combine(Application.streamingAssetsPath, filename));
                    }
                    else
                    {
                        pathname = string.Format("jar:file://{0}!/assets/{1}", Application.dataPath, filename);
                    }
                    break;

                case Location.OutOfUnityPackage:    
                    if (Application.isEditor == true)
                    {
                        pathname = string.Format("file://{0}", Path.Combine(Path.Combine(Application.dataPath, UnityEditorPath2ApplicationPath), filename));
                    }
                    else
                    {
                        pathname = string.Format("file:///mnt/sdcard/{0}", filename);
                    }
                    break;
            }
            return (pathname);
        }

        /// <summary>
        /// Streaming-asset movies keep the bare filename, since Handheld.PlayFullScreenMovie
        /// resolves such names against the streaming assets folder itself.
        /// </summary>
        public static string GetHandheldPlayFullScreenMovieResourceLocation(string filename, Location resourceLocation)
        {
            string pathname = filename;
            switch(resourceLocation)
            {
                case Location.StreamingAssets:
                    pathname = filename;
                    break;

                case Location.OutOfUnityPackage:
                    pathname = string.Format("file:///mnt/sdcard/{0}", filename);
                    break;
            }
            return (pathname);
        }

        public static string GetPathnameResourceLocation(string filename, Location resourceLocation)
        {
            string pathname = filename;
            switch(resourceLocation)
            {
                case Location.StreamingAssets:
                    pathname = filename;
                    break;

                case Location.OutOfUnityPackage:
                    pathname = Application.isEditor ? Path.Combine(Path.Combine(Application.dataPath, UnityEditorPath2ApplicationPath), filename) : string.Format("/mnt/sdcard/{0}", filename);
                    break;
            }
            return (pathname);
        }


        /// <summary>
        /// Posts the directory in a form field named directory when one is given, otherwise sends a
        /// plain request. The callback receives the loader once the response arrives.
        /// </summary>
        public static void GetDistantDirectoryContentList(string phpListingFile, string directoryToParse, Action<WWWLoader> onDirectoryListed)
        {
            WWW www = null;
            if (!string.IsNullOrEmpty(directoryToParse))
            {
                WWWForm form = new WWWForm();
                form.AddField("directory", directoryToParse);
                www = new WWW(phpListingFile, form);
            }
            else
            {
                www = new WWW(phpListingFile);
            }
            WWWLoaderManager.Instance.Load(www, onDirectoryListed);
        }
    }
}
