using UnityEngine;
using Landenor.Helpers;
using Landenor.Helpers.DesignPatterns;

namespace SingletonsSample {
	/// <summary>
	/// My manager2 : A simple singleton manager with persisting instance when load level
	/// </summary>
	public class MyManager2: MonoBehaviour {

		//
		// Properties
		//
		static public MyManager2 Instance {
			get {
				// This is the same scene-singleton helper that the Main classes use for their own
				// Instance.
				return SingletonSceneGameObjectWithComponent<MyManager2>.Instance;
			}
		}

		//
		// MonoBehaviour functions
		//
		public void Awake() {
			Trace.Log("MyManager2.Awake() I m a singleton scene GameObject, I m instantiated if the scene does not already contain 1 GameObject with this script.");
		}

		public void SayHello() {
			Trace.Log("MyManager2.SayHello() Hi !");
		}
	}
}
