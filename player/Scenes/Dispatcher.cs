/*
 * Recreates the Dispatcher sample scene: traces, a Main given an inactive ColoredCube template,
 * and two SideArrangers at x = -3 and x = 3, the second set to green.
 */
using DispatcherSample;
using Landenor.Helpers;
using UnityEngine;

namespace Player.Scenes
{
	public static class DispatcherScene
	{
		public static void Build()
		{
			new GameObject( "TracesManager" ).AddComponent<TracesManager>();
			var prefabs = new GameObject( "Prefabs" );
			prefabs.SetActive( false );
			var cube = GameObject.CreatePrimitive( PrimitiveType.Cube );
			cube.name = "ColoredCube";
			cube.transform.parent = prefabs.transform;
			new GameObject( "Main" ).AddComponent<DispatcherSample.Main>().coloredCubePrefab = cube;
			var red = new GameObject( "RedSideArranger" );
			red.transform.position = new Vector3( -3, 0, 0 );
			red.AddComponent<SideArranger>();
			var green = new GameObject( "GreenSideArranger" );
			green.transform.position = new Vector3( 3, 0, 0 );
			// Inactive while redOrGreenColor is set, so this SideArranger's Awake and OnEnable
			// already see green; the red one keeps its field's initial value.
			green.SetActive( false );
			green.AddComponent<SideArranger>().redOrGreenColor = DispatcherSample.Main.RedOrGreen.green;
			green.SetActive( true );
		}
	}
}
