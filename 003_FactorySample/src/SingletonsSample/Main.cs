/*
 * Lets inspector flags call four singleton managers that differ in how their Instance is found or
 * made, logging to a Singletons.log file beside the project data folder. The fourth flag first
 * checks whether MyManager4 has an instance; when its Instance is null, it arms a second step that
 * creates a GameObject carrying MyManager4 and calls it again.
 */
using UnityEngine;
using System.IO;
using Landenor.Helpers;
using Landenor.Helpers.DesignPatterns;

namespace SingletonsSample {
	public class Main: MonoBehaviour {

		public bool callMyManager1 = false;
		public bool callMyManager2 = false;
		public bool callMyManager3 = false;
		public bool callMyManager4 = false;
		/// <summary>
		/// Protected, so it is not shown in the inspector; it is set only by the MyManager4 check
		/// when no instance is found.
		/// </summary>
		protected bool callMyManager4Step2 = false;

		//
		// Properties
		//
		static public Main Instance {
			get {
				return SingletonSceneGameObjectWithComponent<Main>.Instance;
			}
		}

		//
		// MonoBehaviour functions
		//
		public void Awake() {
			// Trace and log
			string logpath = Path.Combine(Path.GetDirectoryName(Application.dataPath), "Singletons.log");
			Trace.AddTraceFile(logpath);
			Trace.Log("Main.Awake() I m a singleton scene GameObject");
			Trace.Log("Select me (Main GameObject) into the inspector to call different type of managers.");
		}

		public void Update() {
			if (callMyManager1) {
				callMyManager1 = false;
				MyManager1.Instance.SayHello();
			}
			if (callMyManager2) {
				callMyManager2 = false;
				MyManager2.Instance.SayHello();
			}
			if (callMyManager3) {
				callMyManager3 = false;
				MyManager3.Instance.SayHello();
			}
			if (callMyManager4) {
				callMyManager4 = false;
				if (MyManager4.Instance == null) {
					Trace.Log("Main.Awake() Trying to call MyManager4 singleton, it should fail because MyManager4 is not into the scene ...");
					callMyManager4Step2 = true;
				}
				MyManager4.Instance.SayHello();
			}
			if (callMyManager4Step2) {
				callMyManager4Step2 = false;
				Trace.Log("Main.Awake() Adding 1 MyManager4 GameObject into the scene and calling MyManager4 singleton again ...");
				// The new GameObject takes the type's name, MyManager4.
				GameObject go = new GameObject(typeof(MyManager4).Name);
				go.AddComponent<MyManager4>();
				MyManager4.Instance.SayHello();
			}
		}
	}
}
