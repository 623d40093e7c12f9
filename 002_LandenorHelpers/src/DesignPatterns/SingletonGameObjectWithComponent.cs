using System;
using UnityEngine;
namespace Landenor.Helpers.DesignPatterns {
	public static class SingletonGameObjectWithComponent<TClass> where TClass : Component {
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
							_instantiated = true;
#if !UNITY_IOS && !UNITY_ANDROID && !UNITY_BLACKBERRY && !UNITY_WP8
                                Trace.Log(string.Format("Helpers.DesignPatterns.SingletonGameObjectWithComponent<{0}>.Instance Instantiating ...", typeof(TClass).Name));
#else
							Trace.Log("Helpers.DesignPatterns.SingletonGameObjectWithComponent<"+typeof(TClass).Name+">.Instance Instantiating ...");
#endif
							GameObject _newGO = new GameObject(typeof(TClass).Name);
							_instance = _newGO.AddComponent< TClass >();
							UnityEngine.Object.DontDestroyOnLoad(_instance.gameObject);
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
