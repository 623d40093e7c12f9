using UnityEngine;
using Landenor.Helpers;
using Landenor.Helpers.DesignPatterns;

namespace SingletonsSample {
	/// <summary>
	/// My manager4 : A simple singleton manager for a GameObject that must exist into the scene
	/// </summary>
	public class MyManager4: MonoBehaviour {

		//
		// Properties
		//
		static public MyManager4 Instance {
			get {
				// Main relies on this being null when no MyManager4 exists, and then adds one at
				// runtime.
				return SingletonSceneOnlyGameObjectWithComponent<MyManager4>.Instance;
			}
		}

		//
		// MonoBehaviour functions
		//
		public void Awake() {
			Trace.Log("MyManager4.Awake() I m a singleton scene ONLY GameObject, I must exist into the scene.");
		}

		public void SayHello() {
			Trace.Log("MyManager4.SayHello() Guten tag !");
		}
	}
}
