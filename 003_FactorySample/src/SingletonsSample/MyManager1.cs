using UnityEngine;
using Landenor.Helpers;
using Landenor.Helpers.DesignPatterns;

namespace SingletonsSample {
	/// <summary>
	/// My manager1 : A simple singleton manager with non persisting instance when load level
	/// </summary>
	public class MyManager1: MonoBehaviour {

		//
		// Properties
		//
		static public MyManager1 Instance {
			get {
				// This uses SingletonGameObjectWithComponent, unlike the scene variants that
				// MyManager2 and MyManager3 use.
				return SingletonGameObjectWithComponent<MyManager1>.Instance;
			}
		}

		//
		// MonoBehaviour functions
		//
		public void Awake() {
			Trace.Log("MyManager1.Awake() I m a singleton GameObject, I m instantiated even if the scene already contains 1 GameObject with this script.");
		}

		public void SayHello() {
			Trace.Log("MyManager1.SayHello() Hello !");
		}
	}
}
