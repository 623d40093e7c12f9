/*
 * Recreates the MonoBehaviourObserver sample: traces, a tagged main camera at z = -10, a Cube
 * carrying a MonoBehaviourObserver, and a Main told to observe that cube.
 */
using Landenor.Helpers;
using Landenor.Helpers.DesignPatterns;
using MonoBehaviourObserverSample;
using UnityEngine;

namespace Player.Scenes
{
	public static class MonoBehaviourObserverScene
	{
		public static void Build()
		{
			new GameObject( "TracesManager" ).AddComponent<TracesManager>();
			var camera = new GameObject( "Main Camera" );
			camera.tag = "MainCamera";
			camera.transform.position = new Vector3( 0, 0, -10 );
			camera.AddComponent<Camera>();
			var cube = GameObject.CreatePrimitive( PrimitiveType.Cube );
			cube.name = "Cube";
			cube.AddComponent<MonoBehaviourObserver>();
			var main = new GameObject( "Main" );
			// Inactive until observedGameObject is set, so Main's Awake and OnEnable already find
			// it.
			main.SetActive( false );
			main.AddComponent<MonoBehaviourObserverSample.Main>().observedGameObject = cube;
			main.SetActive( true );
		}
	}
}
