using UnityEngine;
namespace Landenor.Helpers.DesignPatterns {
	public static class SingletonAssignGameObjectWithComponent<TClass> where TClass : Component {
		private static volatile TClass _instance = null;
		public static TClass Instance {
			get {
				return _instance;
			}
			set {
				if (_instance == null) {
					lock (_lock) {
						if (_instance == null) {
#if !UNITY_IOS && !UNITY_ANDROID && !UNITY_BLACKBERRY && !UNITY_WP8
                                Trace.Log(string.Format("Helpers.DesignPatterns.SingletonAssignGameObjectWithComponent<{0}>.Instance Setting ...", typeof(TClass).Name));
#else
							Trace.Log("Helpers.DesignPatterns.SingletonAssignGameObjectWithComponent<"+typeof(TClass).Name+">.Instance Setting ...");
#endif

							_instance = value;
						}
					}
				}
			}
		}
		private static object _lock = new object();
	}
}
