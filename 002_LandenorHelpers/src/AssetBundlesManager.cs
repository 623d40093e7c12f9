/*
 * Loads asset bundles from urls with WWW coroutines and caches each loaded bundle by url, so later
 * Load calls are answered at once. Requests for a url that is already being fetched join its
 * callback list, and all of them are answered when that one download ends, with a null bundle on
 * error. A failed url is not cached, so the next Load fetches it again. Unload releases a cached
 * bundle and forgets its url.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Landenor.Helpers.DesignPatterns;

namespace Landenor.Helpers
{
    /// <summary>
    /// Loads asset bundles by url (each once, the callbacks get null on failure) and unloads them.
    /// </summary>
    public class AssetBundlesManager : MonoBehaviour
    {
        public static AssetBundlesManager Instance
        {
            get
            {
                return (SingletonSceneGameObjectWithComponent<AssetBundlesManager>.Instance);
            }
        }

        public static void DestroyInstance()
        {
            SingletonSceneGameObjectWithComponent<AssetBundlesManager>.DestroyInstance();
        }

        protected Dictionary<string, AssetBundle> loaded = new Dictionary<string, AssetBundle>();
        protected Dictionary<string, List<Action<string, AssetBundle>>> loading = new Dictionary<string, List<Action<string, AssetBundle>>>();

        public void Load(string url, Action<string, AssetBundle> onAssetBundleLoaded)
        {
            if (loaded.ContainsKey(url))
            {
                onAssetBundleLoaded(url, loaded[url]);
                return;
            }
            if (loading.ContainsKey(url))
            {
                loading[url].Add(onAssetBundleLoaded);
                return;
            }
            Trace.Log(string.Format("Helpers.AssetBundlesManager.Load({0})", url));
            loading.Add(url, new List<Action<string, AssetBundle>>() { onAssetBundleLoaded });
            StartCoroutine(AsyncLoad(url));
        }

        protected IEnumerator AsyncLoad(string url)
        {
            WWW www = new WWW(url);
            yield return www;

            AssetBundle assetBundle = null;
            if (www.error != null)
            {
                Trace.Error(string.Format("Helpers.AssetBundlesManager.AsyncLoad() Unable to load asset bundle from {0} !\n{1}", url, www.error));
            }
            else
            {
                assetBundle = www.assetBundle;
                loaded.Add(url, assetBundle);
            }
            www.Dispose();

            // The callback list is taken out of loading before the callbacks run, so a callback
            // that calls Load for the same url gets the cached bundle or starts a new download
            // rather than joining a finished list.
            List<Action<string, AssetBundle>> callbacks = loading[url];
            loading.Remove(url);
            foreach (Action<string, AssetBundle> callback in callbacks)
            {
                callback(url, assetBundle);
            }
        }

        public void Unload(string url, bool unloadAllLoadedObjects)
        {
            if (!loaded.ContainsKey(url))
            {
                return;
            }
            // When unloadAllLoadedObjects is true, AssetBundle.Unload also destroys the objects
            // already loaded from the bundle.
            loaded[url].Unload(unloadAllLoadedObjects);
            loaded.Remove(url);
        }
    }
}
