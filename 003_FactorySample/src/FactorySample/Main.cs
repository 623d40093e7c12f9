using System.IO;
using Landenor.Helpers;
using Landenor.Helpers.DesignPatterns;
using UnityEngine;

namespace FactorySample
{
	public class Main: MonoBehaviour
	{
		public GameObject carPrefab = null;
		public GameObject boatPrefab = null;
		public GameObject planePrefab = null;
		
		public bool add1Vehicle = false;
		
		public static Main Instance
		{
			get
			{
				return SingletonSceneGameObjectWithComponent<Main>.Instance;
			}
		}
		
		/// <summary>
		/// Sets the trace window and adds a Factory.log trace file next to the data folder.
		/// </summary>
		public void Awake()
		{
			// The trace window spans 98% of the width and starts at 70% of the height, with a
			// height of 1 - 0.7 - 0.01 = 0.29, which leaves a 0.01 margin.
			TracesManager.Instance.windowRelativeRect = new Rect(0.01f, 0.7f, 0.98f, 1.0f - 0.7f - 0.01f);
			
			// Adds a second Trace output with the second file
			string filename = Path.Combine(Path.GetDirectoryName(Application.dataPath), "Factory.log");
			Trace.AddTraceFile(filename);
			Trace.Log("Main.Awake() Factory is in charge of creating instances of icon according to the bound vehicle component.");
			Trace.Log("Select me (Main GameObject) into the inspector to add vehicles of random types (car, boat, ...).");
			Trace.Log("Enable/disable vehicles to see icons creation/destruction.");
		}

		public void Update()
		{
			if(add1Vehicle)	
			{
				// Reset at once so that each tick of the inspector flag spawns exactly one
				// vehicle.
				add1Vehicle = false;
				
				// Creates one vehicle, randomly chosen in list, at ramdom position
				GameObject vehicleObject = null;

				// Select 1 vehicle type randomly
				float r = UnityEngine.Random.value;
				// The thresholds split the random value into roughly even thirds: for example, r =
				// 0.2 picks the car, r = 0.5 the boat and r = 0.7 the plane.
				if(r  < 0.33f)
				{
					vehicleObject = (GameObject)Instantiate(carPrefab);
				}
				else if(r < 0.66f)
				{
					vehicleObject = (GameObject)Instantiate(boatPrefab);
				}
				else
				{
					vehicleObject = (GameObject)Instantiate(planePrefab);
				}
				
				// Finally, let's order the vehicle!
				vehicleObject.transform.localPosition = UnityEngine.Random.onUnitSphere;
			}
		}
	}
}
