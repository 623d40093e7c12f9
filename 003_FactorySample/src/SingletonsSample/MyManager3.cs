using UnityEngine;
using Landenor.Helpers;
using Landenor.Helpers.DesignPatterns;

namespace SingletonsSample {
	/// <summary>
	/// My manager3 : A simple singleton manager for a GameObject that must exist into the scene
	/// </summary>
	public class MyManager3: MonoBehaviour {

		//
		// Properties
		//
		static public MyManager3 Instance {
			get {
				// This is the scene-only helper, shared with MyManager4, whose Instance Main
				// checks for null.
				return SingletonSceneOnlyGameObjectWithComponent<MyManager3>.Instance;
			}
		}

		//
		// MonoBehaviour functions
		//
		public void Awake() {
			Trace.Log("MyManager3.Awake() I m a singleton scene ONLY GameObject, I must exist into the scene.");
		}

		public void SayHello() {
			Trace.Log("MyManager3.SayHello() Bonjour !");
		}
	}
}
