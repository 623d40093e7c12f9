/*
 * Holds observable values of many types, mostly exposed in the inspector, plus one int created in
 * code, and changes most of them each time the increment flag is ticked. Awake sets each inspector
 * subject's sender to this component, so listeners such as the Observer component receive it as
 * the event sender; the code-made int gets its sender in the constructor instead. Each round bumps
 * the numbers, colour and vectors, toggles the bool and the camera, flips a string suffix and
 * cycles the state enum, while the layer mask and rect are left unchanged.
 */
using System;
using UnityEngine;
using System.IO;
using Landenor.Helpers;
using Landenor.Helpers.DesignPatterns;

namespace ObserverSubjectSample {
	/// <summary>
	/// Main : Subject for observer design pattern
	/// </summary>
	public class Main: MonoBehaviour {
		//
		// Inspector public members
		//
		public bool increment = false;
		public ObserverSubject<int> observedIntNoInspector;
		public ObserverSubjectBool observedBool;
		public ObserverSubjectInteger observedInteger;
		public ObserverSubjectInteger[] observedIntegers;
		public ObserverSubjectFloat observedFloat;
		public ObserverSubjectString observedString;
		public ObserverSubjectColor observedColor;
		public ObserverSubjectVector2 observedVector2;
		public ObserverSubjectVector3 observedVector3;
		public ObserverSubjectCamera observedCamera;
		public ObserverSubjectLayerMask observedLayerMask;
		public ObserverSubjectState observedState;
		public ObserverSubjectRect observedRect;

		//
		// Constructors
		//
		public Main () {
			// Created in the constructor rather than serialized, so it exists before any Awake
			// runs and needs no sender assignment there.
			observedIntNoInspector = new ObserverSubject<int>(this, 0);
		}

		//
		// Properties
		//
		static public Main Instance {
			get {
				return SingletonSceneGameObjectWithComponent<Main>.Instance;
			}
		}

		//
		// Enum definition
		//
		public enum State: byte {
			None,
			Idle,
			Run,
			Count
		}

		//
		// Serializable class definition
		//
		[Serializable]
		public class ObserverSubjectCamera: ObserverSubjectObjectReference<Camera> {
			public ObserverSubjectCamera(Camera val) : base(val) { }
			public ObserverSubjectCamera(object sender, Camera val) : base(sender, val) { }
		}
		[Serializable]
		public class ObserverSubjectState: ObserverSubjectEnum<State> {
			public ObserverSubjectState(State val) : base(val) { }
			public ObserverSubjectState(object sender, State val) : base(sender, val) { }
		}

		//
		// MonoBehaviour functions
		//
		public void Awake() {
			// Inspector
			observedBool.sender = this;
			observedInteger.sender = this;
			// Each array element is a separate subject and needs its own sender.
			foreach (ObserverSubjectInteger observedInteger in observedIntegers) {
				observedInteger.sender = this;
			}
			observedFloat.sender = this;
			observedString.sender = this;
			observedColor.sender = this;
			observedVector2.sender = this;
			observedVector3.sender = this;
			observedCamera.sender = this;
			observedLayerMask.sender = this;
			observedState.sender = this;
			observedRect.sender = this;
			// Trace and log
			TracesManager.Instance.windowRelativeRect = new Rect(0.01f, 0.7f, 0.98f, 1.0f - 0.7f - 0.01f);
			string logpath = Path.Combine(Path.GetDirectoryName(Application.dataPath), "ObserverSubject.log");
			Trace.AddTraceFile(logpath);
			Trace.Log("Main.Awake() Integer attribute is observed by the observer GameObject.");
			Trace.Log("Select me (Main GameObject) into the inspector to update the value.");
		}

		public void Update() {
			// The flag is cleared at once, so one tick in the inspector applies exactly one round
			// of changes.
			if (increment) {
				increment = false;
				// No GUI
				observedIntNoInspector.val ++;
				// Inspector
				observedBool.val = !observedBool.val;
				observedInteger.val ++;
				observedFloat.val = observedFloat.val + 1.0f;
				// Toggles a trailing _inc suffix: abc becomes abc_inc, and the next round strips
				// it back to abc.
				observedString.val = (observedString.val.EndsWith("_inc") ? observedString.val.Remove(observedString.val.LastIndexOf("_inc")) : observedString.val + "_inc");
				foreach (ObserverSubjectInteger observedInteger in observedIntegers) {
					observedInteger.val ++;
				}
				observedColor.val = observedColor.val + new Color(0.1f, 0.1f, 0.1f, 0.1f);
				observedVector2.val = new Vector2(observedVector2.val.x + 1.0f, observedVector2.val.y + 1.0f);
				observedVector3.val = new Vector3(observedVector3.val.x + 1.0f, observedVector3.val.y + 1.0f, observedVector3.val.z + 1.0f);
				// Alternates between no camera and Camera.main on each round.
				observedCamera.val = (observedCamera.val == null ? Camera.main : null);
				// Cycles through the values below Count: with None 0, Idle 1, Run 2 and Count 3,
				// Run gives (2 + 1) % 3 = 0, back to None, so Count itself is never set.
				observedState.val = (State)(((byte)observedState.val + 1) % (byte)State.Count);
			}
		}
	}
}
