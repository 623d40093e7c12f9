using UnityEngine;
using HelpersUnityDesignPatterns;
using Landenor.Helpers;
using System.Collections.Generic;
using System.Linq;

namespace HelpersResources
{	
	/// <summary>
	/// Reference-counted cache of resources downloaded through WWWLoaderManager, keyed by url. The
	/// quota is enforced only when a download completes, by evicting the least recently used
	/// entries.
	/// </summary>
	public class WWWLoaderManagerWithCache : MonoBehaviour
	{
		/// <summary>
		/// Stored in each entry by its first AddRef. Later AddRef calls for the same url keep that
		/// first implementation.
		/// </summary>
		public interface ResourceInterface
		{
			object GetResourceFromWWW(WWW www); // Get a resource from a WWW object
			int GetSizeFromUrl(string url); // Get an estimated resource size to make pre-cache operations
			int GetSize(object resource);
			void Unload(object resource);
		}
		
		public delegate void OnResourceStateChanged(string url, object resource, bool loaded);
		
		/// <summary>
		/// This can be exceeded. When no entry may be evicted, the new resource is kept anyway and
		/// only a warning is logged.
		/// </summary>
		public int quota; // in Bytes
		
		protected class WWWLoaderSlot
		{
			public WWWLoader wwwLoader;
			public bool unload;
		}
		
		/// <summary>
		/// Sum of the sizes of loaded entries only. An entry's estimated size is not counted while
		/// it downloads.
		/// </summary>
		protected int _cacheSize; // in Bytes
		public int cacheSize {get{return _cacheSize;}}
		protected bool _flushOnlyIfReleased = true;
		public bool flushOnlyIfReleased 
		{
			get
			{
				return _flushOnlyIfReleased;
			}
			set
			{
				// The eviction passes and the handling of a missing url in AddRef and Release both
				// depend on this flag, so it cannot change while entries exist.
				if(cache.Count != 0) 
					throw new System.Exception("WWWLoaderManagerWithCache.flushOnlyIfReleased Attribute can be changed only if cache is empty !");
				
				_flushOnlyIfReleased = value;
			}
		}
		/// <summary>
		/// Present in cache from the first AddRef, but added to lru only once its download
		/// succeeds. Lookups by resource object therefore find only loaded entries.
		/// </summary>
		protected class CacheEntry
		{
			public string url;
			public object resource; // null if still loading
			public bool load; // true if the resource is download or if referenced by another object
			
			/// <summary>
			/// Counts AddRef minus Release calls. refList may hold the same object several times.
			/// </summary>
			public int refCounter;
			public List<object> refList = new List<object>();
			public List<OnResourceStateChanged> onResourceStateChanged = new List<OnResourceStateChanged>();
			public ResourceInterface resourceImplementation;
			public int size;
			public float lastUsedDate;
			
			public void CallOnResourceStateChanged(bool loaded)
			{
				foreach(OnResourceStateChanged onResourceStateHandle in onResourceStateChanged)
				{
					onResourceStateHandle(url, resource, loaded);
				}
			}
		}
		protected Dictionary<string, CacheEntry> cache = new Dictionary<string, CacheEntry>();		
		/// <summary>
		/// Re-sorted ascending by lastUsedDate after every Touch and load, so eviction walks from
		/// index 0.
		/// </summary>
		protected List<CacheEntry> lru = new List<CacheEntry>(); // The first one is the least recently used
		/// <summary>
		/// List.Sort is not stable, so entries with equal dates may swap places.
		/// </summary>
		private static int LRUCompareCacheEntry(CacheEntry x, CacheEntry y) 
		{
			return x.lastUsedDate.CompareTo(y.lastUsedDate);
		}
		
		/// <summary>
		/// Handlers are notified before Unload so they still see a valid resource. The dictionary
		/// is cleared only after the loop because it cannot change while being enumerated.
		/// </summary>
		public void Clear()
		{
			Debug.Log("WWWLoaderManagerWithCache.Clear()");
			
			foreach(KeyValuePair<string, CacheEntry> cacheEntry in cache)
			{
				if(cacheEntry.Value.resource == null) // Download in progress
				{
					Debug.Log(string.Format("WWWLoaderManagerWithCache.Clear() Cancelling resource download.\n{0}", cacheEntry.Value.url));
					WWWLoaderManager.Instance.Cancel(cacheEntry.Value.url);
				}
				else
				{
					cacheEntry.Value.CallOnResourceStateChanged(false);
					cacheEntry.Value.resourceImplementation.Unload(cacheEntry.Value.resource);
				}
			}
			cache.Clear();
			lru.Clear();
			_cacheSize = 0;	
		}
						
		/// <summary>
		/// A repeated url increments the counter and adds the handler only if it is not already
		/// present. The resourceImplementation argument is then ignored.
		/// </summary>
		public void AddRef(string url, object refObject, OnResourceStateChanged onResourceStateChanged, ResourceInterface resourceImplementation)
		{
			if(cache.ContainsKey(url))
			{
				CacheEntry cacheEntry = cache[url];
				
				cacheEntry.refCounter ++;
				cacheEntry.refList.Add(refObject);
				
				if(!cacheEntry.onResourceStateChanged.Contains(onResourceStateChanged))
				{
					cacheEntry.onResourceStateChanged.Add(onResourceStateChanged);
				}
				
				// refCounter was just incremented, so Touch's released check cannot throw here.
				Touch(url);

				Debug.Log(string.Format("WWWLoaderManagerWithCache.AddRef() Cached resource reference added.\n{0}", url));
			}
			else
			{
				Debug.Log(string.Format("WWWLoaderManagerWithCache.AddRef() New cached resource reference added\n{0}",url));
				
				CacheEntry cacheEntry = new CacheEntry();
				cacheEntry.url = url;
				cacheEntry.resource = null;
				cacheEntry.refCounter = 1;
				cacheEntry.refList.Add(refObject);
				cacheEntry.onResourceStateChanged.Add(onResourceStateChanged);
				cacheEntry.resourceImplementation = resourceImplementation;
				// Estimated size. On load it is replaced by the larger of this and the measured
				// size.
				cacheEntry.size = resourceImplementation.GetSizeFromUrl(url);
				cacheEntry.lastUsedDate = 0.0f;
				
				cache.Add(url, cacheEntry);
			}
		}
		
		public void Load(string url, OnResourceStateChanged onResourceStateChanged)
		{
			if(!cache.ContainsKey(url))
			{
				throw new System.Exception(string.Format("WWWLoaderManagerWithCache.Load() Unable to find the resource !\n{0}", url));
			}
					
			CacheEntry cacheEntry = cache[url];
			
			Load(cacheEntry, onResourceStateChanged);
		}
		
		/// <summary>
		/// Matches by reference among loaded entries only. SingleOrDefault throws if two entries
		/// hold the same object.
		/// </summary>
		public void Load(object resource, OnResourceStateChanged onResourceStateChanged)
		{
			CacheEntry cacheEntry = lru.SingleOrDefault(delegate(CacheEntry entry) 
				{ 
					return entry.resource == resource;
				});	
			
			if(cacheEntry == null)
			{
				throw new System.Exception(string.Format("WWWLoaderManagerWithCache.Load() Unable to find the resource !"));
			}
			
			Load(cacheEntry, onResourceStateChanged);
		}
		
		/// <summary>
		/// The handler passed here is called only when the resource is already available. It is not
		/// stored, so during a download only handlers registered through AddRef hear about
		/// completion.
		/// </summary>
		protected void Load(CacheEntry cacheEntry, OnResourceStateChanged onResourceStateChanged)
		{
			if(cacheEntry.load)
			{
				if(cacheEntry.resource == null)
				{
					// We are downloading this resource but it still not available.
					Debug.LogWarning(string.Format("WWWLoaderManagerWithCache.Load() Already downloading resource from {0}, in progress ...", cacheEntry.url));
				}
				else 
				{
					// The resource download is finished, we can return it right way ...
					Debug.Log(string.Format("WWWLoaderManagerWithCache.Load() Cached resource returned.\n{0}", cacheEntry.url));
					onResourceStateChanged(cacheEntry.url, cacheEntry.resource, true);
				}
			}
			else
			{
				Debug.Log(string.Format("WWWLoaderManagerWithCache.Load()\n{0}", cacheEntry.url));
				// The resource is not downloaded yet and it is not downloading also, so let's download ...
				cacheEntry.load = true;
				// load is set before starting, so a second Load during the download does not start
				// another one.
				WWWLoaderManager.Instance.Load(cacheEntry.url, WWWLoaderManagerOnResourceLoaded);
			}
		}
			
		public void Cancel(string url)
		{
			if(!cache.ContainsKey(url)) // The resource can have been unloaded by LRU mecanism 
			{
				Debug.Log(string.Format("WWWLoaderManagerWithCache.Cancel() Resource already unloaded by LRU cache policy !\n{0}", url));
				return;
			}
				
			Debug.Log(string.Format("WWWLoaderManagerWithCache.Cancel()\n{0}", url));
			
			CacheEntry cacheEntry = cache[url];
			// Only an in-progress download is cancelled. A loaded resource or one never requested
			// is left alone.
			if(!cacheEntry.load || cacheEntry.resource != null)
				return;

			// Resetting load lets a later Load start a fresh download. The entry and its
			// references stay in the cache.
			cacheEntry.load = false;
			WWWLoaderManager.Instance.Cancel(url); // No more callback call can be done on a resource cancelled after this call				
		}
		
		public void Touch(string url)
		{
			if(!cache.ContainsKey(url))
			{
				throw new System.Exception(string.Format("WWWLoaderManagerWithCache.Touch() Resource already unloaded by LRU cache policy !\n{0}", url));
			}
			
			Debug.Log(string.Format("WWWLoaderManagerWithCache.Touch()\n{0}", url));
			
			CacheEntry cacheEntry = cache[url];
			if(cacheEntry.refCounter == 0) // The resource is not referenced, this can not be touch !
			{
				throw new System.Exception(string.Format("WWWLoaderManagerWithCache.Touch() Resource released !\n{0}", url));
			}
			
			// For an entry still downloading this only sets the date. It enters lru on load, where
			// the date is overwritten.
			cacheEntry.lastUsedDate = Time.realtimeSinceStartup;
			lru.Sort(LRUCompareCacheEntry); // C'est un peu violent comme opération quand même :-)
		}
		
		/// <summary>
		/// Finds only loaded entries and, unlike the url overload, does not require a reference.
		/// </summary>
		public void Touch(object resource)
		{
			CacheEntry cacheEntry = lru.SingleOrDefault(delegate(CacheEntry entry) 
				{ 
					return entry.resource == resource;
				});	
			
			if(cacheEntry == null)
			{
				throw new System.Exception(string.Format("WWWLoaderManagerWithCache.Touch() Resource not found !"));
			}
			
			Debug.Log(string.Format("WWWLoaderManagerWithCache.Touch()\n{0}", cacheEntry.url));
		
			cacheEntry.lastUsedDate = Time.realtimeSinceStartup;
			lru.Sort(LRUCompareCacheEntry); // C'est un peu violent comme opération quand même :-)
		}
		
		/// <summary>
		/// If the url was evicted and flushOnlyIfReleased is false, the call returns without
		/// recording any reference.
		/// </summary>
		public void AddRef(string url, object refObject)
		{
			if(!cache.ContainsKey(url)) // This resource has been unloaded by LRU cache policy ... :-(
			{
				if(_flushOnlyIfReleased) // We want to flush resource only if someone call Release()
				{
					// LOST CACHE ?!
					throw new System.Exception(string.Format("WWWLoaderManagerWithCache.AddRef() Unable to find the resource !\n{0}", url));
				}
				else
				{
					Debug.Log(string.Format("WWWLoaderManagerWithCache.AddRef() Resource was unloaded by LRU cache policy !\n{0}", url));
					return; // This resource is not referenced anymore			
				}
			}
			
			Debug.Log(string.Format("WWWLoaderManagerWithCache.AddRef() Resource marked as not referenced anymore.\n{0}", url));
			
			CacheEntry cacheEntry = cache[url];	
			AddRef(cacheEntry, refObject);
					
		}
		
		public void AddRef(object resource, object refObject)
		{
			CacheEntry cacheEntry = lru.SingleOrDefault(delegate(CacheEntry entry) 
				{ 
					return entry.resource == resource;
				});	

			if(cacheEntry == null)
			{
				throw new System.Exception(string.Format("WWWLoaderManagerWithCache.AddRef() Unable to find the resource !"));
			}
			
			Debug.Log(string.Format("WWWLoaderManagerWithCache.AddRef()\n{0}", cacheEntry.url));
			
			AddRef(cacheEntry, refObject);
		}
		
		protected void AddRef(CacheEntry cacheEntry, object refObject)
		{
			cacheEntry.refCounter ++;
			cacheEntry.refList.Add(refObject);			
		}
		
		public void Release(string url, object refObject)
		{
			if(!cache.ContainsKey(url)) // This resource has been unloaded by LRU cache policy ... :-(
			{
				if(_flushOnlyIfReleased) // We want to flush resource only if someone call Release()
				{
					// LOST CACHE ?!
					throw new System.Exception(string.Format("WWWLoaderManagerWithCache.Release() Unable to find the resource !\n{0}", url));
				}
				else
				{
					Debug.Log(string.Format("WWWLoaderManagerWithCache.Release() Resource was unloaded by LRU cache policy !\n{0}", url));
					return; // This resource is not referenced anymore			
				}
			}
			
			Debug.Log(string.Format("WWWLoaderManagerWithCache.Release() Resource marked as not referenced anymore.\n{0}", url));
			
			CacheEntry cacheEntry = cache[url];			
			Release(cacheEntry, refObject);
		}
		
		public void Release(object resource, object refObject)
		{			
			CacheEntry cacheEntry = lru.SingleOrDefault(delegate(CacheEntry entry) 
				{ 
					return entry.resource == resource;
				});	
			
			if(cacheEntry == null)
			{
				throw new System.Exception(string.Format("WWWLoaderManagerWithCache.Release() Unable to find the resource !"));
			}
			
			Debug.Log(string.Format("WWWLoaderManagerWithCache.Release()\n{0}", cacheEntry.url));
			
			Release(cacheEntry, refObject);
		}
		
		/// <summary>
		/// Reaching zero does not unload. The entry only becomes eligible in the first eviction
		/// pass at the next completed download. Remove drops one occurrence of refObject.
		/// </summary>
		protected void Release(CacheEntry cacheEntry, object refObject)
		{
			cacheEntry.refCounter --;
			cacheEntry.refList.Remove(refObject);
		}
		
		/// <summary>
		/// Returns false rather than throwing for an evicted url.
		/// </summary>
		public bool IsReferenced(string url, object refObject)
		{
			if(!cache.ContainsKey(url)) // This resource has been unloaded by LRU cache policy ...
			{
				return false; // This resource is not referenced ...
			}
			
			CacheEntry cacheEntry = cache[url];
			return IsReferenced(cacheEntry, refObject);
		}
		
		public bool IsReferenced(object resource, object refObject)
		{
			CacheEntry cacheEntry = lru.SingleOrDefault(delegate(CacheEntry entry) 
				{ 
					return entry.resource == resource;
				});	
			
			if(cacheEntry == null)
			{
				return false; // This resource is not referenced ...
			}
			
			return IsReferenced(cacheEntry, refObject);
		}
		
		protected bool IsReferenced(CacheEntry cacheEntry, object refObject)
		{
			return cacheEntry.refList.Contains(refObject);
		}
		
		public void RemoveOnResourceStateChanged(string url, OnResourceStateChanged onResourceStateChanged)
		{
			if(!cache.ContainsKey(url)) // This resource has been unloaded by LRU cache policy ... :-(
			{
				throw new System.Exception(string.Format("WWWLoaderManagerWithCache.Release() Unable to find the resource !"));
			}
			
			CacheEntry cacheEntry = cache[url];
			RemoveOnResourceStateChanged(cacheEntry, onResourceStateChanged);
		}
		
		public void RemoveOnResourceStateChanged(object resource, OnResourceStateChanged onResourceStateChanged)
		{
			CacheEntry cacheEntry = lru.SingleOrDefault(delegate(CacheEntry entry) 
				{ 
					return entry.resource == resource;
				});	
			
			if(cacheEntry == null)
			{
				throw new System.Exception(string.Format("WWWLoaderManagerWithCache.Release() Unable to find the resource !"));
			}
			
			RemoveOnResourceStateChanged(cacheEntry, onResourceStateChanged);
		}
		
		protected void RemoveOnResourceStateChanged(CacheEntry cacheEntry, OnResourceStateChanged onResourceStateChanged)
		{
			cacheEntry.onResourceStateChanged.Remove(onResourceStateChanged);	
		}
		
		public bool IsOnResourceStateChangedListen(string url, OnResourceStateChanged onResourceStateChanged)
		{
			if(!cache.ContainsKey(url)) // This resource has been unloaded by LRU cache policy ...
			{
				return false; // This resource is not referenced ...
			}
			
			CacheEntry cacheEntry = cache[url];
			return IsOnResourceStateChangedListen(cacheEntry, onResourceStateChanged);
		}
		
		public bool IsOnResourceStateChangedListen(object resource, OnResourceStateChanged onResourceStateChanged)
		{
			CacheEntry cacheEntry = lru.SingleOrDefault(delegate(CacheEntry entry) 
				{ 
					return entry.resource == resource;
				});	
			
			if(cacheEntry == null)
			{
				return false; // This resource is not referenced ...
			}
			
			return IsOnResourceStateChangedListen(cacheEntry, onResourceStateChanged);
		}
		
		protected bool IsOnResourceStateChangedListen(CacheEntry cacheEntry, OnResourceStateChanged onResourceStateChanged)
		{
			return cacheEntry.onResourceStateChanged.Contains(onResourceStateChanged);
		}
			
		/// <summary>
		/// Runs as the WWWLoaderManager callback. The indexer throws KeyNotFoundException if the
		/// url is no longer in cache.
		/// </summary>
		protected void WWWLoaderManagerOnResourceLoaded(WWWLoader wwwLoader)
		{
			Debug.Log(string.Format("WWWLoaderManagerWithCache.WWWLoaderManagerOnResourceLoaded()\n{0}", wwwLoader.www.url));
			
			CacheEntry cacheEntry = cache[wwwLoader.www.url];
			
			if(wwwLoader.www.error != null) 
			{				
				Debug.LogError(string.Format("WWWLoaderManagerWithCache.WWWLoaderManagerOnResourceLoaded() Unable to download resource from {0}", wwwLoader.www.url));
				
				cacheEntry.resource = null;
				// On failure, handlers get loaded == false with a null resource. The entry is
				// dropped together with all its references, so a later AddRef creates a new entry.
				cacheEntry.CallOnResourceStateChanged(false);
				
				// Remove cache entry anyway
				lru.Remove(cacheEntry);
				cache.Remove(cacheEntry.url);				
			}
			else
			{
				// Create resource from WWW and ajust cache space size if needed
				cacheEntry.resource = cacheEntry.resourceImplementation.GetResourceFromWWW(wwwLoader.www);
				// Example: an estimate of 500 and a measured 420 count as 500; a measured 650
				// counts as 650.
				cacheEntry.size = Mathf.Max(cacheEntry.size, cacheEntry.resourceImplementation.GetSize(cacheEntry.resource));

				// Free cache space if needed
				for(int pass = 0 ; pass < (_flushOnlyIfReleased ? 1 : 2) ; pass ++)
				{
					// Pass 0 evicts only unreferenced entries, oldest first. Pass 1 runs only when
					// flushOnlyIfReleased is false and also evicts referenced ones. Example: quota
					// 100, cacheSize 80, new entry 30 gives 110 > 100; evicting an unreferenced 15
					// leaves 65 + 30 = 95.
					int c=0;
					// The new entry is not in lru yet, so it can never be chosen to make room for
					// itself.
					while((_cacheSize + cacheEntry.size > quota) && (c < lru.Count))
					{
						CacheEntry victim = lru[c];
						
						if(pass == 0 && victim.refCounter > 0) 
						{ 
							// Skipped entries advance c. After an eviction c stays put because the
							// list has shifted left.
							c ++; 
							continue; 
						}
						
						// Order matters: leave both collections, notify while the resource is
						// still valid, then Unload and subtract its size.
						Debug.Log(string.Format("WWWLoaderManagerWithCache.WWWLoaderManagerOnResourceLoaded() Unloading {0} to free some space ({1} + {2} > {3}, freeing {4}).", victim.url, _cacheSize, cacheEntry.size, quota, victim.size));
				
						// Remove "victim" cache item from lru list
						lru.Remove(victim);
						// Remove "victim" cache item from cache
						cache.Remove(victim.url);
						// Notify all referenced objects that the state of this resource is changed
						victim.CallOnResourceStateChanged(false);
						
						// Destroy "victim" resource
						victim.resourceImplementation.Unload(victim.resource);
						// Update memory usage of the cache
						_cacheSize -= victim.size;
					}
				}
				
				// Update memory usage of the cache
				_cacheSize += cacheEntry.size;
				
				// _cacheSize already includes the new entry here.
				if(_cacheSize > quota) // Still overflowing : all referenced resources can not be removed if !_flushOnlyIfReleased
				{
					// We can still return this resource even if the quota size is overflowing !
					Debug.LogWarning(string.Format("WWWLoaderManagerWithCache.WWWLoaderManagerOnResourceLoaded() Cache overflow ({0} > {1}), all cached resources are still referenced !", _cacheSize, quota));
				}
				
				// We just use this resource so update its last usage date
				cacheEntry.lastUsedDate = Time.realtimeSinceStartup;
				// Add this resource in the cache 
				lru.Add(cacheEntry);
				// The entry is newest, so sorting places it last. Handlers are notified only after
				// it is in lru, so they can use the overloads that look up by resource.
				lru.Sort(LRUCompareCacheEntry); // Touch() on steroids :-)) ...
				
				// Notify all the referenced objects that this resource is available
				cacheEntry.CallOnResourceStateChanged(true);		
			}
		}
	}	
}
