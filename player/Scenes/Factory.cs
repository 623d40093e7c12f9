/*
 * Recreates the Factory sample scene: an IconsFactory given three sphere icon templates, and a
 * Main given car, boat and plane templates (cube, capsule, cylinder) that carry their Car, Boat
 * and Plane components.
 */
using FactorySample;
using Landenor.Helpers;
using UnityEngine;

namespace Player.Scenes
{
	public static class FactoryScene
	{
		public static void Build()
		{
			new GameObject( "TracesManager" ).AddComponent<TracesManager>();
			var prefabs = new GameObject( "Prefabs" );
			prefabs.SetActive( false );
			// Makes a primitive of the given shape and name under Prefabs, which is inactive, so
			// the template and its components don't run.
			System.Func<PrimitiveType, string, GameObject> template = ( type, name ) =>
			{
				var go = GameObject.CreatePrimitive( type );
				go.name = name;
				go.transform.parent = prefabs.transform;
				return go;
			};
			var icons = new GameObject( "IconsFactory" ).AddComponent<IconsFactory>();
			icons.iconCarPrefab = template( PrimitiveType.Sphere, "IconCar" );
			icons.iconBoatPrefab = template( PrimitiveType.Sphere, "IconBoat" );
			icons.iconPlanePrefab = template( PrimitiveType.Sphere, "IconPlane" );
			var main = new GameObject( "Main" ).AddComponent<FactorySample.Main>();
			main.carPrefab = template( PrimitiveType.Cube, "Car" );
			main.carPrefab.AddComponent<Car>();
			main.boatPrefab = template( PrimitiveType.Capsule, "Boat" );
			main.boatPrefab.AddComponent<Boat>();
			main.planePrefab = template( PrimitiveType.Cylinder, "Plane" );
			main.planePrefab.AddComponent<FactorySample.Plane>();
		}
	}
}
