/*
 * Keeps a reference-counted, size-limited cache of resources downloaded by URL through
 * WWWLoaderManager. A caller first registers a URL with AddRef (giving a callback and a
 * ResourceInterface), then calls Load, which starts at most one download per entry. On completion
 * the entry's resource is built and sized by its ResourceInterface, least-recently-used entries
 * are evicted until the quota fits, and every registered callback is told the resource is loaded.
 * Entries are found by URL in `cache`, or by resource object in `lru`, which holds only loaded
 * entries. Release only lowers a count; unreferenced resources are freed later by eviction, by a
 * flushNow pass in Update, or by Clear.
 */
#region WWWLoaderManagerWithCache

using System;
using System.Collections.Generic;
using System.Linq;

namespace Landenor.Helpers
{

    #region Class WWWLoaderManagerWithCache

    public class WWWLoaderManagerWithCache : UnityEngine.MonoBehaviour
    {
        #region Structure WWWLoaderSlot

        protected class WWWLoaderSlot
        {
            public WWWLoader wwwLoader;
            public bool unload;
        }

        #endregion

        #region Structure CacheEntry

        /// <summary>
        /// One entry per URL, always in `cache`, and in `lru` only after its download succeeds.
        /// </summary>
        protected class CacheEntry
        {
            public string url;
            public object resource; // null if resource not yet loaded
            public bool load; // if true start downloading data
            /// <summary>
            /// Raised by each AddRef and lowered by each Release; at zero or below the entry
            /// becomes eligible for eviction and flushing, not removed at once.
            /// </summary>
            public int refCounter; // resource removed when refCounter == 0
            /// <summary>
            /// One item per AddRef, so the same refObject can appear several times; Release removes
            /// one occurrence.
            /// </summary>
            public List<object> refList = new List<object>();
            public List<OnResourceStateChanged> onResourceStateChanged = new List<OnResourceStateChanged>();
            /// <summary>
            /// Set only when the entry is created; later AddRef calls for the same URL keep the
            /// first implementation.
            /// </summary>
            public ResourceInterface resourceImplementation;
            /// <summary>
            /// Starts as the GetSizeFromUrl estimate, is raised to the loaded size, and is what
            /// eviction subtracts from _cacheSize.
            /// </summary>
            public int size; // used size in Kbytes
            /// <summary>
            /// Stays 0 until Touch or a completed load; a smaller value sorts earlier in `lru` and
            /// is evicted first.
            /// </summary>
            public float lastUsedDate; // last call to AddRef

            /// <summary>
            /// Passes the entry's current resource, so on unload paths that notify before calling
            /// Unload, listeners still receive the resource before it is freed.
            /// </summary>
            public void CallOnResourceStateChanged(bool loaded)
            {
                foreach (var onResourceStateChanged in this.onResourceStateChanged)
                {
                    onResourceStateChanged(url, resource, loaded);
                }
            }
        }

        #endregion

        /// <summary>
        /// loaded is true after a successful download, false after a failed download, eviction,
        /// flush or Clear.
        /// </summary>
        public delegate void OnResourceStateChanged(string url, object resource, bool loaded);

        /// <summary>
        /// GetSizeFromUrl and GetSize return KB, matching quota and _cacheSize; Unload frees a
        /// resource once the cache drops it.
        /// </summary>
        public interface ResourceInterface
        {
            object GetResourceFromWWW(UnityEngine.WWW www);
            int GetSizeFromUrl(string url);
            int GetSize(object resource);
            void Unload(object resource);
        }

        #region Members

        /// <summary>
        /// When true, eviction frees only unreferenced entries and URL-based AddRef/Release on a
        /// missing entry throw; when false, referenced entries can also be evicted and those calls
        /// only log.
        /// </summary>
        protected bool _flushOnlyIfReleased = true;
        /// <summary>
        /// Limit in KB, compared against _cacheSize plus the size of each newly loaded resource.
        /// </summary>
        public int quota;
        /// <summary>
        /// Setting it makes the next Update unload every loaded, unreferenced entry; Update resets
        /// it.
        /// </summary>
        public bool flushNow;
        protected Dictionary<string, CacheEntry> cache = new Dictionary<string, CacheEntry>(); // association url -> CacheEntry
        /// <summary>
        /// Loaded entries sorted by ascending lastUsedDate, so index 0 is the least recently used.
        /// </summary>
        protected List<CacheEntry> lru = new List<CacheEntry>(); // LRU of CacheEntry
        /// <summary>
        /// Sum of the sizes of loaded entries, adjusted on load, eviction and flush, and reset by
        /// Clear.
        /// </summary>
        protected int _cacheSize; // used size, in KBytes

        #endregion

        #region Interface

        #region Properties

        public bool flushOnlyIfReleased {
            get { return _flushOnlyIfReleased; }
            set {
                // Only allowed while the cache is empty, so every entry is handled under one
                // eviction and lookup rule.
                if (cache.Count != 0)
                    throw new Exception("flushOnlyIfReleased Attribute can be changed only if cache is empty !");
                _flushOnlyIfReleased = value;
            }
        }

        #endregion

        #region LRUCompareCacheEntry

        private static int LRUCompareCacheEntry(CacheEntry x, CacheEntry y)
        {
            return x.lastUsedDate.CompareTo(y.lastUsedDate);
        }

        public int cacheSize { get { return _cacheSize; } }

        /// <summary>
        /// Drops every entry regardless of refCounter: entries without a resource have their
        /// download cancelled, loaded ones are notified with false and then unloaded.
        /// </summary>
        public void Clear()
        {
            Trace.Log("Helpers.WWWLoaderManagerWithCache.Clear()");
            foreach (KeyValuePair<string, CacheEntry> keyValuePair in cache)
            {
                // Cancel WWWLoaderManager
                if (keyValuePair.Value.resource == null)
                {
                    Trace.Log(string.Format("Helpers.WWWLoaderManagerWithCache.Clear() Cancelling resource download.\n{0}", keyValuePair.Value.url));
                    WWWLoaderManager.Instance.Cancel(keyValuePair.Value.url);
                }
                else
                {
                    keyValuePair.Value.CallOnResourceStateChanged(false);
                    keyValuePair.Value.resourceImplementation.Unload(keyValuePair.Value.resource);
                }
            }
            cache.Clear();
            lru.Clear();
            _cacheSize = 0;
        }

        #region Monobehaviour

        public void Update()
        {
            if (flushNow)
            {
                flushNow = false;
                // Entries are collected first because removing from `cache` while enumerating it
                // would break the foreach.
                List<CacheEntry> list = new List<CacheEntry>();
                foreach (KeyValuePair<string, CacheEntry> keyValuePair in cache)
                {
                    // Libérer cache
                    if (keyValuePair.Value.refCounter <= 0 && keyValuePair.Value.resource != null)
                    {
                        list.Add(keyValuePair.Value);
                        // We must not update _cacheSize now
                        // Because object Release() token may be called different frame
                    }
                }
                Trace.Log(string.Format("Helpers.WWWLoaderManagerWithCache.Update() Unloading\n{0}", string.Join("\n", list.Select<CacheEntry, string>((CacheEntry e) => e.url).ToArray())));
                foreach (var entry in list)
                {
                    lru.Remove(entry);
                    cache.Remove(entry.url);
                    entry.CallOnResourceStateChanged(false);
                    entry.resourceImplementation.Unload(entry.resource);
                    // Size is given back here, after the entry has really been unloaded.
                    _cacheSize -= entry.size;
                }
            }
        }

        #endregion

        #region AddRef

        /// <summary>
        /// An existing entry gains a reference, the callback if not already listed, and a Touch. A
        /// new entry starts with one reference and its estimated size; it enters `lru` only once
        /// loaded, and Load must be called separately to start the download.
        /// </summary>
        public void AddRef(string url, object refObject, OnResourceStateChanged onResourceStateChanged, ResourceInterface resourceImplementation)
        {
            if (cache.ContainsKey(url))
            {
                CacheEntry entry = cache[url];
                entry.refCounter++;
                entry.refList.Add(refObject);
                if (!entry.onResourceStateChanged.Contains(onResourceStateChanged))
                    entry.onResourceStateChanged.Add(onResourceStateChanged);
                if (UnityEngine.Application.isEditor)
                    DebugLogCache();
                // refCounter was just incremented, so Touch's released-entry check cannot throw
                // here.
                Touch(url);
                Trace.Log(string.Format("Helpers.WWWLoaderManagerWithCache.AddRef() Cached resource reference added.\n{0}", url));
            }
            else
            {
                Trace.Log(string.Format("Helpers.WWWLoaderManagerWithCache.AddRef() New cached resource reference added\n{0}", url));
                CacheEntry entry = new CacheEntry();
                entry.url = url;
                entry.resource = null;
                entry.refCounter++;
                entry.refList.Add(refObject);
                entry.onResourceStateChanged.Add(onResourceStateChanged);
                entry.resourceImplementation = resourceImplementation;
                entry.size = resourceImplementation.GetSizeFromUrl(url);
                entry.lastUsedDate = 0.0f;
                cache.Add(url, entry);
                if (UnityEngine.Application.isEditor)
                    DebugLogCache();
            }
        }

        #endregion

        #region Load helpers

        /// <summary>
        ///  Load by url
        /// </summary>
        /// <param name="url"></param>
        /// <param name="onResourceStateChanged"></param>
        public void Load(string url, OnResourceStateChanged onResourceStateChanged)
        {
            // Throws unless AddRef has created the entry first.
            if (!cache.ContainsKey(url))
                throw new Exception(string.Format("Unable to find the resource (Load(url)) !\n{0}", url));
            CacheEntry cacheEntry = cache[url];
            Load(cacheEntry, onResourceStateChanged);
        }

        /// <summary>
        ///  Load by object
        /// </summary>
        /// <param name="resource"></param>
        /// <param name="onResourceStateChanged"></param>
        public void Load(object resource, OnResourceStateChanged onResourceStateChanged)
        {
            // Searches only loaded entries; SingleOrDefault throws if two entries hold the same
            // resource object.
            CacheEntry cacheEntry = lru.SingleOrDefault(entry => entry.resource == resource);
            if (cacheEntry == null)
                throw new Exception(string.Format("Unable to find the resource (Load(object)) !"));
            Load(cacheEntry, onResourceStateChanged);
        }

        /// <summary>
        ///  Load
        /// </summary>
        /// <param name="cacheEntry"></param>
        /// <param name="onResourceStateChanged"></param>
        protected void Load(CacheEntry cacheEntry, OnResourceStateChanged onResourceStateChanged)
        {
            // load is true once a download has been started; with a null resource it is still
            // running.
            if (cacheEntry.load)
            {
                // Resource already downloaded once => no download
                if (cacheEntry.resource == null)
                {
                    // The callback passed here is not stored, so only callbacks already on the
                    // entry hear of the completion.
                    Trace.Warning(string.Format("Helpers.WWWLoaderManagerWithCache.Load() Already downloading resource from {0}, in progress ...", cacheEntry.url));
                }
                else
                {
                    Trace.Log(string.Format("Helpers.WWWLoaderManagerWithCache.Load() Cached resource returned.\n{0}", cacheEntry.url));
                    // Only the callback passed in is called, not the entry's registered list.
                    onResourceStateChanged(cacheEntry.url, cacheEntry.resource, true);
                }
            }
            else
            {
                // Launch resource download
                Trace.Log(string.Format("Helpers.WWWLoaderManagerWithCache.Load()\n{0}", cacheEntry.url));
                cacheEntry.load = true;
                // Completion comes back through WWWLoaderManagerOnResourceLoaded, which finds the
                // entry by the download's URL.
                WWWLoaderManager.Instance.Load(cacheEntry.url, WWWLoaderManagerOnResourceLoaded);
            }
        }

        #endregion

        #region Cancel

        /// <summary>
        /// Only acts on a started, unfinished download; clearing load lets a later Load restart it,
        /// while the entry and its references stay.
        /// </summary>
        public void Cancel(string url)
        {
            if (!cache.ContainsKey(url))
            {
                Trace.Log(string.Format("Helpers.WWWLoaderManagerWithCache.Cancel() Resource already unloaded by LRU cache policy !\n{0}", url));
                return;
            }
            Trace.Log(string.Format("Helpers.WWWLoaderManagerWithCache.Cancel()\n{0}", url));
            CacheEntry entry = cache[url];
            if (entry.load == false || entry.resource != null)
                return;
            entry.load = false;
            WWWLoaderManager.Instance.Cancel(url);
        }

        #endregion

        #region Touch

        /// <summary>
        /// Throws if the entry is missing or unreferenced; sets the time to UnityEngine.Time.time
        /// and re-sorts the whole LRU list.
        /// </summary>
        public void Touch(string url)
        {
            if (!cache.ContainsKey(url))
                throw new Exception(string.Format("Resource already unloaded by LRU cache policy !\n{0}", url));
            Trace.Log(string.Format("Helpers.WWWLoaderManagerWithCache.Touch()\n{0}", url));
            CacheEntry entry = cache[url];
            if (entry.refCounter == 0)
                throw new Exception(string.Format("Resource released !\n{0}", url));
            entry.lastUsedDate = UnityEngine.Time.time;
            // LRU Pattern
            lru.Sort(LRUCompareCacheEntry);
        }

        /// <summary>
        /// Unlike the URL overload, this does not check refCounter and finds only loaded entries.
        /// </summary>
        public void Touch(object resource)
        {
            CacheEntry cacheEntry = lru.SingleOrDefault(entry => entry.resource == resource);
            if (cacheEntry == null)
                throw new Exception(string.Format("Resource not found !"));
            Trace.Log(string.Format("Helpers.WWWLoaderManagerWithCache.Touch()\n{0}", cacheEntry.url));
            cacheEntry.lastUsedDate = UnityEngine.Time.time;
            // LRU Pattern
            lru.Sort(LRUCompareCacheEntry);
        }

        #endregion

        #region AddRef helpers

        /// <summary>
        ///  AddRef by url
        /// </summary>
        /// <param name="url"></param>
        /// <param name="refObject"></param>
        public void AddRef(string url, object refObject)
        {
            // Adds a reference without registering a callback or touching the entry.
            if (!cache.ContainsKey(url))
            {
                if (_flushOnlyIfReleased)
                    throw new Exception(string.Format("Unable to find the resource (AddRef(url)) !\n{0}", url));
                Trace.Log(string.Format("Helpers.WWWLoaderManagerWithCache.AddRef() Resource was unloaded by LRU cache policy !\n{0}", url));
            }
            else
            {
                Trace.Log(string.Format("Helpers.WWWLoaderManagerWithCache.AddRef() Resource marked as not referenced anymore.\n{0}", url));
                CacheEntry cacheEntry = cache[url];
                AddRef(cacheEntry, refObject);
            }
        }

        /// <summary>
        ///  AddRef by object
        /// </summary>
        /// <param name="resource"></param>
        /// <param name="refObject"></param>
        public void AddRef(object resource, object refObject)
        {
            CacheEntry cacheEntry = lru.SingleOrDefault(entry => entry.resource == resource);
            if (cacheEntry == null)
                throw new Exception(string.Format("Unable to find the resource !"));
            Trace.Log(string.Format("Helpers.WWWLoaderManagerWithCache.AddRef()\n{0}", cacheEntry.url));
            AddRef(cacheEntry, refObject);
        }

        /// <summary>
        ///  AddRef
        /// </summary>
        /// <param name="cacheEntry"></param>
        /// <param name="refObject"></param>
        protected void AddRef(CacheEntry cacheEntry, object refObject)
        {
            // Does not update lastUsedDate, so the entry's eviction order is unchanged.
            cacheEntry.refCounter++;
            cacheEntry.refList.Add(refObject);
            if (UnityEngine.Application.isEditor)
                DebugLogCache();
        }

        #endregion

        #region Release helpers

        /// <summary>
        ///  Release by url
        /// </summary>
        /// <param name="url"></param>
        public void Release(string url, object refObject)
        {
            // With _flushOnlyIfReleased false, a missing entry is treated as already evicted and
            // ignored.
            if (!cache.ContainsKey(url))
            {
                if (_flushOnlyIfReleased)
                    throw new Exception(string.Format("Unable to find the resource !\n{0}", url));
                Trace.Log(string.Format("Helpers.WWWLoaderManagerWithCache.Release() Resource was unloaded by LRU cache policy !\n{0}", url));
                return;
            }
            Trace.Log(string.Format("Helpers.WWWLoaderManagerWithCache.Release() Resource marked as not referenced anymore.\n{0}", url));
            CacheEntry cacheEntry = cache[url];
            Release(cacheEntry, refObject);
        }

        /// <summary>
        ///  Release by object
        /// </summary>
        /// <param name="resource"></param>
        public void Release(object resource, object refObject)
        {
            CacheEntry cacheEntry = lru.SingleOrDefault(entry => entry.resource == resource);
            if (cacheEntry == null)
                throw new Exception(string.Format("Unable to find the resource !"));
            Trace.Log(string.Format("Helpers.WWWLoaderManagerWithCache.Release()\n{0}", cacheEntry.url));
            Release(cacheEntry, refObject);
        }

        /// <summary>
        ///  Release
        /// </summary>
        /// <param name="cacheEntry"></param>
        protected void Release(CacheEntry cacheEntry, object refObject)
        {
            // No lower bound is enforced; any count at or below zero counts as unreferenced in
            // eviction and flush.
            cacheEntry.refCounter--;
            cacheEntry.refList.Remove(refObject);
            if (UnityEngine.Application.isEditor)
                DebugLogCache();
        }

        #endregion

        #region IsReferenced helpers

        /// <summary>
        ///  IsReferenced by url
        /// </summary>
        /// <param name="url"></param>
        public bool IsReferenced(string url, object refObject)
        {
            // An unknown URL returns false instead of throwing, unlike most lookups here.
            if (!cache.ContainsKey(url))
                return false;
            CacheEntry cacheEntry = cache[url];
            return IsReferenced(cacheEntry, refObject);
        }

        /// <summary>
        ///  IsReferenced by object
        /// </summary>
        /// <param name="resource"></param>
        public bool IsReferenced(object resource, object refObject)
        {
            CacheEntry cacheEntry = lru.SingleOrDefault(entry => entry.resource == resource);
            if (cacheEntry == null)
                return false;
            return IsReferenced(cacheEntry, refObject);
        }

        /// <summary>
        ///  IsReferenced
        /// </summary>
        /// <param name="cacheEntry"></param>
        protected bool IsReferenced(CacheEntry cacheEntry, object refObject)
        {
            // Checks membership of that refObject, not the counter.
            return cacheEntry.refList.Contains(refObject);
        }

        #endregion

        #region RemoveOnResourceStateChangedCallback helpers

        /// <summary>
        ///  RemoveOnResourceStateChangedCallback
        /// </summary>
        /// <param name="url"></param>
        public void RemoveOnResourceStateChanged(string url, OnResourceStateChanged onResourceStateChanged)
        {
            if (!cache.ContainsKey(url))
                throw new Exception(string.Format("Unable to find the resource !"));
            CacheEntry cacheEntry = cache[url];
            RemoveOnResourceStateChanged(cacheEntry, onResourceStateChanged);
        }

        /// <summary>
        ///  RemoveOnResourceStateChangedCallback
        /// </summary>
        /// <param name="resource"></param>
        public void RemoveOnResourceStateChanged(object resource, OnResourceStateChanged onResourceStateChanged)
        {
            CacheEntry cacheEntry = lru.SingleOrDefault(entry => entry.resource == resource);
            if (cacheEntry == null)
                throw new Exception(string.Format("Unable to find the resource !"));
            RemoveOnResourceStateChanged(cacheEntry, onResourceStateChanged);
        }

        /// <summary>
        ///  RemoveOnResourceStateChangedCallback
        /// </summary>
        /// <param name="cacheEntry"></param>
        protected void RemoveOnResourceStateChanged(CacheEntry cacheEntry, OnResourceStateChanged onResourceStateChanged)
        {
            Trace.Log(string.Format("Helpers.WWWLoaderManagerWithCache.RemoveOnResourceStateChanged()\n{0}", cacheEntry.url));
            // List.Remove drops one occurrence and does nothing if the callback is absent.
            cacheEntry.onResourceStateChanged.Remove(onResourceStateChanged);
        }

        #endregion

        #region IsOnResourceStateChangedListen helpers

        /// <summary>
        ///  IsOnResourceStateChangedListen by url
        /// </summary>
        /// <param name="url"></param>
        public bool IsOnResourceStateChangedListen(string url, OnResourceStateChanged onResourceStateChanged)
        {
            if (!cache.ContainsKey(url))
                return false;
            CacheEntry cacheEntry = cache[url];
            return IsOnResourceStateChangedListen(cacheEntry, onResourceStateChanged);
        }

        /// <summary>
        ///  IsOnResourceStateChangedListen by object
        /// </summary>
        /// <param name="resource"></param>
        public bool IsOnResourceStateChangedListen(object resource, OnResourceStateChanged onResourceStateChanged)
        {
            CacheEntry cacheEntry = lru.SingleOrDefault(entry => entry.resource == resource);
            if (cacheEntry == null)
                return false;
            return IsOnResourceStateChangedListen(cacheEntry, onResourceStateChanged);
        }

        /// <summary>
        ///  IsOnResourceStateChangedListen
        /// </summary>
        /// <param name="cacheEntry"></param>
        protected bool IsOnResourceStateChangedListen(CacheEntry cacheEntry, OnResourceStateChanged onResourceStateChanged)
        {
            return cacheEntry.onResourceStateChanged.Contains(onResourceStateChanged);
        }

        #endregion

        #region WWWLoader callbacks

        protected void WWWLoaderManagerOnResourceLoaded(WWWLoader wwwLoader)
        {
            Trace.Log(string.Format("Helpers.WWWLoaderManagerWithCache.WWWLoaderManagerOnResourceLoaded()\n{0}", wwwLoader.www.url));
            CacheEntry cacheEntry = cache[wwwLoader.www.url];

            // On failure the entry is dropped entirely; it was never in `lru` nor counted in
            // _cacheSize, so only `cache` really changes.
            if (wwwLoader.www.error != null)
            {
                Trace.Error(string.Format("Helpers.WWWLoaderManagerWithCache.WWWLoaderManagerOnResourceLoaded() Unable to download resource from {0}", wwwLoader.www.url));
                cacheEntry.resource = null;
                cacheEntry.CallOnResourceStateChanged(false);
                lru.Remove(cacheEntry);
                cache.Remove(cacheEntry.url);
                return;
            }

            cacheEntry.resource = cacheEntry.resourceImplementation.GetResourceFromWWW(wwwLoader.www);
            // Takes the larger of the estimate and the measured size; with the texture estimate 0,
            // a mipmapped 512x512 RGBA32 texture becomes 1365.
            cacheEntry.size = UnityEngine.Mathf.Max(cacheEntry.size, cacheEntry.resourceImplementation.GetSize(cacheEntry.resource));

            // Manage cache quota
            for (int i = 0; i < (_flushOnlyIfReleased ? 1 : 2); i++)
            {
                // j advances only on a skip, because removing lru[j] shifts the next entry into
                // slot j. With quota 2000, _cacheSize 1500 and a new size 1365, evicting a 1024
                // entry leaves 476 + 1365 = 1841, which fits and stops the loop.
                for (int j = 0; (this._cacheSize + cacheEntry.size) > this.quota && j < lru.Count; )
                {
                    CacheEntry otherCacheEntry = lru[j];
                    // Free only unreferenced resources
                    if ((i == 0) && (otherCacheEntry.refCounter > 0))
                    {
                        j++; // j must be incremented otherwise infinite loop can be generated (quota bypass continuous loop)
                        continue;
                    }

                    Trace.Log(string.Format("Helpers.WWWLoaderManagerWithCache.WWWLoaderManagerOnResourceLoaded() Unloading {0} to free some space ({1} + {2} > {3}, freeing {4}).",
                                            otherCacheEntry.url,
                                            this._cacheSize,
                                            cacheEntry.size,
                                            this.quota,
                                            otherCacheEntry.size));

                    lru.Remove(otherCacheEntry);
                    cache.Remove(otherCacheEntry.url);
                    // Listeners are notified before Unload, while the resource is still valid.
                    otherCacheEntry.CallOnResourceStateChanged(false);
                    otherCacheEntry.resourceImplementation.Unload(otherCacheEntry.resource);
                    this._cacheSize -= otherCacheEntry.size;
                }
            }
            // Added even when eviction could not free enough; the overflow is only logged.
            _cacheSize += cacheEntry.size;
            if (_cacheSize > quota)
                Trace.Warning(string.Format("Helpers.WWWLoaderManagerWithCache.WWWLoaderManagerOnResourceLoaded() Cache overflow ({0} > {1}), all cached resources are still referenced !", _cacheSize, quota));
            // Cache update
            cacheEntry.lastUsedDate = UnityEngine.Time.time;
            // The new entry joins `lru` only now, so object-based lookups find it from here on;
            // its current time sorts it last.
            lru.Add(cacheEntry);
            // LRU Pattern
            lru.Sort(LRUCompareCacheEntry);

            cacheEntry.CallOnResourceStateChanged(true);
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Called only in the editor; lists each URL with its reference count.
        /// </summary>
        protected void DebugLogCache()
        {
            string str = "Helpers.WWWLoaderManagerWithCache.DebugLogCache()\n";
            foreach (KeyValuePair<string, CacheEntry> keyValuePair in cache)
            {
                str = str + keyValuePair.Key + ":" + keyValuePair.Value.refCounter + "\n";
            }
            Trace.Log(str);
        }

        #endregion

        #endregion

        #endregion
    }

    #endregion
}

#endregion
