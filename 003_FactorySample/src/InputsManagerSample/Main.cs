/*
 * Sets the trace window area and a log file beside the project data folder, explains in the log
 * how the cube is moved, then has the inputs manager read its XML configuration, quitting if that
 * throws.
 */
using UnityEngine;
using System;
using System.IO;
using Landenor.Helpers;
using Landenor.Helpers.DesignPatterns;

namespace InputsManagerSample {
	/// <summary>
	/// Main.
	/// </summary>
	public class Main: MonoBehaviour {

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
			TracesManager.Instance.windowRelativeRect = new Rect(0.01f, 0.5f, 0.98f, 1.0f - 0.5f - 0.01f);
			// GetDirectoryName drops the last folder of dataPath; in the editor that folder is
			// Assets, so the log sits in the project root.
			string logpath = Path.Combine(Path.GetDirectoryName(Application.dataPath), "InputsManager.log");
			Trace.AddTraceFile(logpath);
			// Inputs management
			Trace.Log("Main.Awake() Inputs configuration");
			Trace.Log("Use configured inputs to translate the cube.");
			Trace.Log("- Either Horizontal/Vertical inputs configured into Unity Input Manager.");
			Trace.Log("- Either Horizontal/Vertical inputs configured into inputs XML config file.");
			InputsManager im = InputsManager.Instance;
			try {
				im.Read();
			}
			catch (Exception ex) {
				Trace.Error(string.Format("Main.Awake() Exception caught while loading config file {0} !\n{1}", im.xmlFilename, ex));
				Application.Quit();
			}
		}
	}
}
