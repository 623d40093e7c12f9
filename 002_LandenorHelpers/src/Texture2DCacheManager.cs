/*
 * Supplies the texture-specific handling for the URL resource cache: it turns a finished download
 * into its Texture2D, estimates the texture's memory in KB for the cache quota, and destroys the
 * texture when the cache unloads it. The class itself only adds a scene singleton accessor and
 * holds one ResourceImplementation instance.
 */
#region Texture2DCacheManager

using System;

namespace Landenor.Helpers
{

    #region Class Texture2DCacheManager

    public class Texture2DCacheManager : WWWLoaderManagerWithCache
    {
        #region Structure ResourceImplementation

        public class ResourceImplementation : ResourceInterface
        {
            /// <summary>
            /// Bytes per pixel used by GetSize; block-compressed formats and any format not listed
            /// fall through to 2.
            /// </summary>
            public static int GetTextureFormatPixelSize(UnityEngine.TextureFormat format)
            {
                switch (format)
                {
                    case UnityEngine.TextureFormat.Alpha8:
                        return 1;

                    case UnityEngine.TextureFormat.ARGB4444:
                    case UnityEngine.TextureFormat.RGB565:
                        return 2;

                    case UnityEngine.TextureFormat.RGB24:
                        return 3;

                    case UnityEngine.TextureFormat.ARGB32:
                    case UnityEngine.TextureFormat.RGBA32:
                    case UnityEngine.TextureFormat.BGRA32:
                        return 4;

                    case UnityEngine.TextureFormat.DXT1:
                    case UnityEngine.TextureFormat.DXT5:
                    case UnityEngine.TextureFormat.PVRTC_RGB2:
                    case UnityEngine.TextureFormat.PVRTC_RGB4:
                    case UnityEngine.TextureFormat.PVRTC_RGBA4:
                    case UnityEngine.TextureFormat.ETC_RGB4:
                    case UnityEngine.TextureFormat.ATC_RGB4:
                    case UnityEngine.TextureFormat.ATC_RGBA8:
                    default:
                        return 2;
                }
            }

            public object GetResourceFromWWW(UnityEngine.WWW www)
            {
                return www.texture;
            }

            /// <summary>
            /// No size is known before download, so new cache entries start at 0 until GetSize runs
            /// on the loaded texture.
            /// </summary>
            public int GetSizeFromUrl(string url)
            {
                return 0;
            }

            /// <summary>
            /// Result is in KB. For example, 512x512 RGBA32 with mipmaps gives 512*512*4*(4/3)/1024
            /// = 1365; without mipmaps, 1024.
            /// </summary>
            public int GetSize(object resource)
            {
                UnityEngine.Texture2D texture2D = (UnityEngine.Texture2D)resource;
                // See http://forum.unity3d.com/viewtopic.php?t=80326 for mipmap size computation (here generous computation of (mipmapCount+1)/mipmapCount = 4/3
                return (int)(texture2D.width * texture2D.height * GetTextureFormatPixelSize(texture2D.format) * (texture2D.mipmapCount > 1 ? 4.0f / 3.0f : 1.0f) / 1024.0f);
            }

            /// <summary>
            /// The cast throws if the resource is not a Texture2D; Destroy releases the Unity
            /// object.
            /// </summary>
            public void Unload(object resource)
            {
                UnityEngine.Texture2D texture2D = (UnityEngine.Texture2D)resource;
                UnityEngine.Object.Destroy(texture2D);
            }
        }

        #endregion

        #region Implementation

        #region Interface

        public static Texture2DCacheManager Instance { get { return DesignPatterns.SingletonSceneGameObjectWithComponent<Texture2DCacheManager>.Instance; } }

        public static void DestroyInstance()
        {
            DesignPatterns.SingletonSceneGameObjectWithComponent<Texture2DCacheManager>.DestroyInstance();
        }

        #endregion

        /// <summary>
        /// Implements ResourceInterface, so it can be passed wherever the base cache takes one.
        /// </summary>
        public ResourceImplementation resourceImplementation = new ResourceImplementation();

        #endregion
    }

    #endregion
}

#endregion
