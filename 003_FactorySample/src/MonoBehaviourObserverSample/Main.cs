/*
 * Logs mouse and enable/disable events of a chosen scene object. Awake sets the trace window and a
 * MonoBehaviourObserver.log file, then takes the MonoBehaviourObserver component of
 * observedGameObject and attaches a handler to each of its five events. Each handler casts the
 * sender back to MonoBehaviourObserver and logs its name.
 */
using System;
using Landenor.Helpers;
using Landenor.Helpers.DesignPatterns;
using UnityEngine;

namespace MonoBehaviourObserverSample
{
	public class Main: MonoBehaviour
	{
		/// <summary>
		/// Must be set in the inspector and carry a MonoBehaviourObserver, because Awake reads its
		/// name and its component without any null check.
		/// </summary>
		public GameObject observedGameObject = null;

		#region Unity Callbacks
		public void Awake()
		{
			TracesManager.Instance.windowRelativeRect = new Rect(0.01f, 0.7f, 0.98f, 1.0f - 0.7f - 0.01f);
			
			// Adds a second Trace output with the second file
			string filename = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(Application.dataPath), "MonoBehaviourObserver.log");
			Trace.AddTraceFile(filename);
			Trace.Log(string.Format("Main.Awake() Observing {0} : OnMouseEnter, OnMouseExit, OnMouseDown and OnDisable", observedGameObject.name));
			Trace.Log("Use the mouse over the cube, click and use the inspector to enable/disable it.");
		
			// Registers functions to the events of observedGameObject
			MonoBehaviourObserver monoBehaviourObserver =  observedGameObject.GetComponent<MonoBehaviourObserver>();
			// Mouse enter is handled by a named method, while the other events use lambdas that
			// log in the same way.
			monoBehaviourObserver.onMouseEnter += HandleMonoBehaviourObserveronMouseEnter;
			monoBehaviourObserver.onMouseDown += (sender, e) => 
			{
				Trace.Log(string.Format("Main.Awake() {0}.onMouseDown() called", ((MonoBehaviourObserver)sender).name));
			};
			monoBehaviourObserver.onMouseExit += (sender, e) => 
			{
				Trace.Log(string.Format("Main.Awake() {0}.OnMouseExit() called", ((MonoBehaviourObserver)sender).name));
			};
			monoBehaviourObserver.onEnable += (sender, e) => 
			{
				Trace.Log(string.Format("Main.Awake() {0}.OnEnable() called", ((MonoBehaviourObserver)sender).name));
			};
			monoBehaviourObserver.onDisable += (sender, e) => 
			{
				Trace.Log(string.Format("Main.Awake() {0}.OnDisable() called", ((MonoBehaviourObserver)sender).name));
			};
		}
		#endregion

		public static Main Instance
		{
			get
			{
				return SingletonSceneGameObjectWithComponent<Main>.Instance;
			}
		}

		/// <summary>
		/// The cast assumes that the MonoBehaviourObserver raising the event is the sender.
		/// </summary>
		private void HandleMonoBehaviourObserveronMouseEnter(object sender, EventArgs e)
		{
			Trace.Log(string.Format("Main.Awake() {0}.OnMouseEnter() called", ((MonoBehaviourObserver)sender).name));
		}
	}
}
