using System;
using UnityEngine;
namespace Landenor.Helpers.DesignPatterns {
	public static class SingletonSceneGameObjectWithComponent<TClass> where TClass : Component {
		private static event EventHandler<EventArgs> _onInstantiate;
		public static event EventHandler<EventArgs> OnInstantiate {
			add {
				lock (_lock) {
					_onInstantiate += value;
				}
			}
			remove {
				lock (_lock) {
					_onInstantiate -= value;
				}
			}
		}
		private static event EventHandler<EventArgs> _onDestroy;
		public static event EventHandler<EventArgs> OnDestroy {
			add {
				lock (_lock) {
					_onDestroy += value;
				}
			}
			remove {
				lock (_lock) {
					_onDestroy -= value;
				}
			}
		}
		private static volatile TClass _instance = null;
		public static TClass Instance
		{
			get
			{
				if (_instance == null) {
					lock (_lock)
					{
						if (_instance == null)
						{
							if (_instantiated)
							{
								return default(TClass);
							}
							TClass[] _instances = (TClass[])UnityEngine.Object.FindObjectsOfType(typeof(TClass));
							if (_instances.Length > 0)
							{
								if (_instances.Length > 1)
								{
#if !UNITY_IOS && !UNITY_ANDROID && !UNITY_BLACKBERRY && !UNITY_WP8
                                    Trace.Warning(string.Format("Helpers.DesignPatterns.SingletonSceneGameObjectWithComponent<{0}>.Instance Several instances found in the scene, using the first one.", typeof(TClass).Name));
#else
									Trace.Warning("Helpers.DesignPatterns.SingletonSceneGameObjectWithComponent<"+typeof(TClass).Name+">.Instance Several instances found in the scene, using the first one.");
#endif
								}
								else
								{
#if !UNITY_IOS && !UNITY_ANDROID && !UNITY_BLACKBERRY && !UNITY_WP8
                                    Trace.Log(string.Format("Helpers.DesignPatterns.SingletonSceneGameObjectWithComponent<{0}>.Instance Instance found into scene ...", typeof(TClass).Name));
#else
									Trace.Log("Helpers.DesignPatterns.SingletonSceneGameObjectWithComponent<"+typeof(TClass).Name+">.Instance Instance found into scene ...");
#endif
								}
								_instance = _instances[0];
							}
							else
							{
#if !UNITY_IOS && !UNITY_ANDROID && !UNITY_BLACKBERRY && !UNITY_WP8
                                    Trace.Log(string.Format("Helpers.DesignPatterns.SingletonSceneGameObjectWithComponent<{0}>.Instance Instantiating ...", typeof(TClass).Name));
#else
									Trace.Log("Helpers.DesignPatterns.SingletonSceneGameObjectWithComponent<"+typeof(TClass).Name+">.Instance Instantiating ...");
#endif

								_instantiated = true;
								GameObject _newGO = new GameObject(typeof(TClass).Name);
								_instance = _newGO.AddComponent< TClass >();
								UnityEngine.Object.DontDestroyOnLoad(_instance.gameObject);
							}
							if (_onInstantiate != null)
							{
								_onInstantiate(_instance, EventArgs.Empty);
							}
						}
					}
				}
				return _instance;
			}
		}
		private static volatile bool _instantiated = false;
		private static object _lock = new object();
		public static void DestroyInstance() {
			lock (_lock)
			{
				if (_instance == null)
				{
					_instantiated = false;
				}
				else
				{
					if (_onDestroy != null)
					{
						_onDestroy(_instance, EventArgs.Empty);
					}
					if (Application.isEditor) {
						UnityEngine.Object.DestroyImmediate(_instance.gameObject);
					} else {
						UnityEngine.Object.Destroy(_instance.gameObject);
					}
					_instance = null;
					_instantiated = false;
				}
			}
		}
	}
}
