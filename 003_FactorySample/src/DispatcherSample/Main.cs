using System;
using Landenor.Helpers;
using Landenor.Helpers.DesignPatterns;
using UnityEngine;

namespace DispatcherSample
{
	public class Main: MonoBehaviour
	{
		// This first part defines the caracteristic used to dispatch GameObjects
		#region Caracteristics declaration & where Dispatch method is to be called (at GameObject creation)
		public enum RedOrGreen
		{
			/// <summary>
			/// Picked by the dispatcher when the red channel is 0.5 or more.
			/// </summary>
			red,
			/// <summary>
			/// Picked for any red channel below 0.5.
			/// </summary>
			green
		}
		
		public GameObject coloredCubePrefab = null;
		
		// Example with a RedOrGreen enum caracteristic exposed to inspector
		public Dispatcher<GameObject, RedOrGreen> gameObjectsColorDispatcher = new Dispatcher<GameObject, RedOrGreen>(gameObject => 
		{
			// Dummy update of color/material because in the example targetFunction is really simple but could be more complex...
			return gameObject.renderer.material.color.r >= 0.5f ? RedOrGreen.red : RedOrGreen.green;
		});
		
		public bool add1Cube = false;
		
		public static Main Instance
		{
			get
			{
				return SingletonSceneGameObjectWithComponent<Main>.Instance;
			}
		}
		#endregion

		#region Unity Callbacks
		public void Awake()
		{
			// y 0.7 plus height 0.29 ends at 0.99, matching the 0.01 margin on the left.
			TracesManager.Instance.windowRelativeRect = new Rect(0.01f, 0.7f, 0.98f, 1.0f - 0.7f - 0.01f);
			
			// Adds a second Trace output with the second file
			string filename = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(Application.dataPath), "Dispatcher.log");
			Trace.AddTraceFile(filename);
			Trace.Log("Main.Awake() Dispatcher is in charge of dispatching cubes to the dedicated SideArranger GameObject.");
			Trace.Log("Select me (Main GameObject) into the inspector to add cubes with random red or green colors.");
		}

		public void Update()
		{
			if(add1Cube)	
			{
				// Cleared first, so the toggle acts as a one-shot button. The chosen channel gets
				// 0.5 to 1 and the other gets 0, so red cubes always have r >= 0.5 and green cubes
				// r = 0, and the dispatcher never misroutes them.
				add1Cube = false;
				
				// Creates a new cube at (0, 0, 0)
				GameObject cubeGameObject = (GameObject)Instantiate(coloredCubePrefab);
				
				// Randomly affects shader color, and red or green for temporary dispatching color
				bool isRedNotGreen = UnityEngine.Random.value < 0.5f;

				// Computes a random, but big-enough value
				float colorValue = 0.5f  + UnityEngine.Random.value * 0.5f;
				
				// Affects the material shader color
				cubeGameObject.renderer.material.color = new Color(isRedNotGreen ? colorValue : 0f, isRedNotGreen ? 0f : colorValue, 0.5f, 1f);				

				// Dispatches the cube GameObject to the matching SideArranger
				// The color seems useless in this example but it is actually used by each attached arranger handlers...!
				gameObjectsColorDispatcher.Dispatch(cubeGameObject);
			}
		}
		#endregion
	}
}
