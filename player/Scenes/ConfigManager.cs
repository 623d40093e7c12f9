/*
 * Recreates the ConfigManager sample scene: traces, a tagged main camera, a ConfigManager reading
 * the sample XML from StreamingAssets, and a Main object given a Planet sphere template.
 */
using ConfigManagerSample;
using Landenor.Helpers;
using UnityEngine;

namespace Player.Scenes
{
	public static class ConfigManagerScene
	{
		public static void Build()
		{
			new GameObject( "TracesManager" ).AddComponent<TracesManager>();
			var camera = new GameObject( "Main Camera" );
			camera.tag = "MainCamera";
			camera.transform.position = new Vector3( 0, 0, -10 );
			camera.AddComponent<Camera>();
			var config = new GameObject( "ConfigManager" ).AddComponent<ConfigManagerSample.ConfigManager>();
			config.xmlFilename = "Assets/StreamingAssets/ConfigManagerSample.xml";
			config.resourceLocation = Resources.Location.StreamingAssets;
			var prefabs = new GameObject( "Prefabs" );
			// Inactive, so the Planet template below it runs no scripts.
			prefabs.SetActive( false );
			var planet = GameObject.CreatePrimitive( PrimitiveType.Sphere );
			planet.name = "Planet";
			planet.transform.parent = prefabs.transform;
			planet.AddComponent<Planet>();
			var main = new GameObject( "Main" );
			// Added while inactive, so planetPrefab is set before Main's Awake and OnEnable run.
			main.SetActive( false );
			main.AddComponent<ConfigManagerSample.Main>().planetPrefab = planet;
			main.SetActive( true );
		}
	}
}
