using UnityEngine;

namespace HelpersUnityDesignPatterns
{
	public static class SingletonGameObjectWithComponent<T> where T : Component
	{			
		private static volatile T _instance = null;
		private static volatile bool _instantiated = false; // If a gameobject in the scene implements this instance and if this scene is unloaded then _instantiated is true so a GameObject instance of this class will be create stupidly when accessed with the Instance property. To handle this special case, see SingletonSceneGameObjectWithComponent.
		private static object _lock = new object();
		
		/// <summary>
		/// Double-checked locking: the outer test skips the lock once set. A destroyed component
		/// compares equal to null in Unity, so after the created GameObject is destroyed Instance
		/// returns null until DestroyInstance resets _instantiated.
		/// </summary>
		public static T Instance 
		{
			get
			{
                if (_instance == null) 
				{
                    lock (_lock) 
					{
                        if (_instance == null) 
						{
							// Method to not create a gameobject if the singleton has been already is used in the scene and after the scene is unloaded.
							if(_instantiated) 
								return null;
							
							_instantiated = true;
							
							// Else behaviour : create a new one ...
							GameObject singleton = new GameObject(typeof(T).Name);
							_instance = singleton.AddComponent<T>();
							
							Object.DontDestroyOnLoad(_instance.gameObject);
						}
                    }
                }

                return _instance;
            }
		}
		
		/// <summary>
		/// Object.Destroy takes effect later in the frame, but _instance is cleared now. An
		/// Instance access in the same frame creates a second GameObject while the old one still
		/// exists.
		/// </summary>
		public static void DestroyInstance()
		{
			lock (_lock) 
			{
				if(_instance == null)
					return;
				
				Object.Destroy(_instance.gameObject);
				_instance = null;
				_instantiated = false;
			}
		}
	}
	
	public static class SingletonAssignGameObjectWithComponent<T> where T : Component
	{			
		private static volatile T _instance = null;
		private static object _lock = new object();
		
		public static T Instance 
		{
			get
			{
                return _instance;
            }
			// Only the first non-null assignment sticks. Later ones are ignored until that
			// component is destroyed and compares equal to null.
			set
			{
				if (_instance == null) 
				{
                    lock (_lock) 
					{
                        if (_instance == null) 
						{
							_instance = value;
						}
					}
				}				
			}
		}
	}
		
	public static class SingletonSceneGameObjectWithComponent<T> where T : Component
	{			
		private static volatile T _instance = null;
		private static volatile bool _instantiated = false; // Set only when this class creates the GameObject (kept on load), so a GameObject instance of this class is not created again when accessed with the Instance property after it is destroyed; an instance found in the scene is looked up again once its scene is unloaded.
		private static object _lock = new object();
		
		public static T Instance 
		{
			get
			{
                if (_instance == null) 
				{
                    lock (_lock) 
					{
                        if (_instance == null) 
						{
							// Method to not create a gameobject again once the one created here is destroyed.
							if(_instantiated) 
								return null;
							
							// Lookup for an instance inside the scene
							T[] objs = (T[])Object.FindObjectsOfType(typeof(T));
							// An instance found in the scene is not marked DontDestroyOnLoad and
							// leaves _instantiated false.
							if(objs.Length > 0)
							{				
								if(objs.Length > 1)
								{
									Debug.LogWarning(string.Format("HelpersUnityDesignPatterns:SingletonSceneGameObjectWithComponent<{0}>.Instance Several instances found in the scene, using the first one.", typeof(T).Name));
								}

								_instance = objs[0];
							}
							else // Otherwise, create a GameObject instance anyway
							{
								_instantiated = true;
								GameObject singleton = new GameObject(typeof(T).Name);
								_instance = singleton.AddComponent<T>();
								
								Object.DontDestroyOnLoad(_instance.gameObject);
							}
						}
                    }
                }

                return _instance;
            }
		}
		
		public static void DestroyInstance()
		{
			lock (_lock) 
			{
				if(_instance == null)
					return;
				
				// Same deferred destruction as in SingletonGameObjectWithComponent. The next
				// access first searches the scene again.
				Object.Destroy(_instance.gameObject);
				_instance = null;
				_instantiated = false;
			}
		}
	}
}
