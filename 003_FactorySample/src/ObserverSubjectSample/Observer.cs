/*
 * Subscribes in Awake to the change events of four of Main's observed values, reached through
 * Main.Instance, and logs each applied change with the sender's name and the old and new values.
 * Every handler casts the sender to MonoBehaviour, so it relies on Main having set itself as the
 * sender of those subjects.
 */
using System;
using UnityEngine;
using Landenor.Helpers;
using Landenor.Helpers.DesignPatterns;

namespace ObserverSubjectSample {
	/// <summary>
	/// Observer
	/// </summary>
	public class Observer: MonoBehaviour {
		//
		// MonoBehaviour functions
		//
		public void Awake() {
			// No GUI
			Main.Instance.observedIntNoInspector.OnAppliedChange += this.MainObservedIntNoInspectorOnAppliedChange;
			// Inspector
			Main.Instance.observedInteger.OnAppliedChange += this.MainObservedIntegerOnAppliedChange;
			// The camera subject's event is typed on UnityEngine.Object, so its handler takes
			// ObserverSubject<UnityEngine.Object> arguments rather than Camera ones.
			Main.Instance.observedCamera.OnAppliedChange += this.MainObservedCameraOnAppliedChange;
			Main.Instance.observedState.OnAppliedChange += this.MainObservedStateOnAppliedChange;
		}

		//
		// Non public members
		//
		protected void MainObservedIntNoInspectorOnAppliedChange(object sender, ObserverSubject<int>.ChangeEventArgs e) {
			Trace.Log(string.Format("Main.MainObservedIntNoInspectorOnAppliedChange() {0}.{1} changed from {2} to {3}", ((MonoBehaviour)sender).name, "observedIntNoInspector", e.oldValue, e.newValue));
		}
		protected void MainObservedIntegerOnAppliedChange(object sender, ObserverSubject<int>.ChangeEventArgs e) {
			Trace.Log(string.Format("Main.MainObservedIntegerOnAppliedChange() {0}.{1} changed from {2} to {3}", ((MonoBehaviour)sender).name, "observedInteger", e.oldValue, e.newValue));
		}

		protected void MainObservedCameraOnAppliedChange(object sender, ObserverSubject<UnityEngine.Object>.ChangeEventArgs e) {
			Trace.Log(string.Format("Main.MainObservedCameraOnAppliedChange() {0}.{1} changed from {2} to {3}", ((MonoBehaviour)sender).name, "observedCamera", e.oldValue, e.newValue));
		}

		/// <summary>
		/// Old and new values are State enum members, so the log shows their names.
		/// </summary>
		protected void MainObservedStateOnAppliedChange(object sender, ObserverSubject<Main.State>.ChangeEventArgs e) {
			Trace.Log(string.Format("Main.MainObservedStateOnAppliedChange() {0}.{1} changed from {2} to {3}", ((MonoBehaviour)sender).name, "observedState", e.oldValue, e.newValue));
		}
	}
}
