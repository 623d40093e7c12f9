/*
 * Runs WWW downloads through WWWLoader with this component as the coroutine host. It keeps one
 * slot per URL in downloading, so the same URL is never fetched twice at once. Each loader reports
 * back to OnResourceLoaded, which frees the slot and forwards to the caller's callback unless
 * Cancel marked it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Landenor.Helpers.DesignPatterns;

namespace Landenor.Helpers
{
    public class WWWLoaderManager : MonoBehaviour
    {
        protected class WWWLoaderSlot
        {
            public WWWLoader wwwLoader;
            public Action<WWWLoader> onResourceLoaded;
            /// <summary>
            /// Set by Cancel; the download keeps running but its callback is skipped.
            /// </summary>
            public bool unload;
        }
        
        public static WWWLoaderManager Instance
        {
            get
            {
                return (SingletonSceneGameObjectWithComponent<WWWLoaderManager>.Instance);
            }
        }

        public static void DestroyInstance()
        {
            SingletonSceneGameObjectWithComponent<WWWLoaderManager>.DestroyInstance();
        }

        protected Dictionary<string, WWWLoaderSlot>   downloading = new Dictionary<string, WWWLoaderSlot>();

        /// <summary>
        /// A second request for a URL already in progress is dropped with a warning, and its
        /// callback is never invoked.
        /// </summary>
        public void Load(string url, Action<WWWLoader> onResourceLoaded)
        {
            if (downloading.ContainsKey(url) == true)
            {
                Trace.Warning(string.Format("Helpers.WWWLoaderManager.Load() Already downloading resource from {0}, in progress ...", url));
                return;
            }
            Trace.Log(string.Format("Helpers.WWWLoaderManager.Load({0})", url));
            WWWLoaderSlot newSlot = new WWWLoaderSlot();
            newSlot.wwwLoader = new WWWLoader(url, this, OnResourceLoaded);
            newSlot.onResourceLoaded = onResourceLoaded;
            downloading.Add(url, newSlot);
            newSlot.wwwLoader.Load();
        }

        public void Load(WWW www, Action<WWWLoader> onResourceLoaded)
        {
            if (downloading.ContainsKey(www.url) == true)
            {
                Trace.Warning(string.Format("Helpers.WWWLoaderManager.Load() Already downloading resource from {0}, in progress ...", www.url));
                return;
            }
            WWWLoaderSlot newSlot = new WWWLoaderSlot();
            newSlot.wwwLoader = new WWWLoader(www, this, OnResourceLoaded);
            newSlot.onResourceLoaded = onResourceLoaded;
            downloading.Add(www.url, newSlot);
            newSlot.wwwLoader.Load();
        }

        public void Cancel(string url)
        {
            if (downloading.ContainsKey(url) == false)
            {
                return ;
            }
            downloading[url].unload = true;
        }

        /// <summary>
        /// Looks the slot up by the WWW's url, which is the key the WWW overload of Load stored. It
        /// always returns true, so the loader disposes the WWW once the caller's callback returns;
        /// callers must copy the response data inside the callback.
        /// </summary>
        public bool OnResourceLoaded(WWWLoader wwwLoader)
        {
            WWWLoaderSlot slot = downloading[wwwLoader.www.url];
            downloading.Remove(wwwLoader.www.url);
            if (slot.unload == false)
            {
                slot.onResourceLoaded(wwwLoader);
            }
            return (true);
        }
    }
}
