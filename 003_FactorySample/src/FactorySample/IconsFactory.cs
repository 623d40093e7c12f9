/*
 * Scene singleton holding a factory that turns a vehicle into its icon GameObject, choosing the
 * creation handler by the vehicle's runtime type. Awake registers one handler each for Car, Boat
 * and Plane, and each handler instantiates the matching icon prefab.
 */
using System;
using Landenor.Helpers;
using Landenor.Helpers.DesignPatterns;
using UnityEngine;

namespace FactorySample
{
	public class IconsFactory: MonoBehaviour
	{
		public GameObject iconCarPrefab = null;
		public GameObject iconBoatPrefab = null;
		public GameObject iconPlanePrefab = null;
		
		/// <summary>
		/// The key is the runtime type of the vehicle; for example, a Boat component yields
		/// typeof(Boat).
		/// </summary>
		public Factory<GameObject, Vehicle, Type> factory = new Factory<GameObject, Vehicle, Type>(vehicle => vehicle.GetType());
		
		#region Unity Callbacks
		public void Awake()
		{
			// Sets create instance callbacks
			factory.SetCreateInstanceHandler(typeof(Car), vehicle => (GameObject)Instantiate(iconCarPrefab));
			factory.SetCreateInstanceHandler(typeof(Boat), vehicle => (GameObject)Instantiate(iconBoatPrefab));
			factory.SetCreateInstanceHandler(typeof(Plane), vehicle => (GameObject)Instantiate(iconPlanePrefab));
		}
		#endregion
		
		public static IconsFactory Instance
		{
			get
			{
				return SingletonSceneOnlyGameObjectWithComponent<IconsFactory>.Instance;
			}
		}
	}
}
