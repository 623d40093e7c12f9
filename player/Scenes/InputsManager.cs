/*
 * Recreates the InputsManager sample scene: traces, an InputsManager reading the sample XML from
 * StreamingAssets, a Main, and a Cube carrying TranslateCubeOnInputs.
 */
using InputsManagerSample;
using Landenor.Helpers;
using UnityEngine;

namespace Player.Scenes
{
	public static class InputsManagerScene
	{
		public static void Build()
		{
			new GameObject( "TracesManager" ).AddComponent<TracesManager>();
			var inputs = new GameObject( "InputsManager" ).AddComponent<InputsManagerSample.InputsManager>();
			inputs.xmlFilename = "Assets/StreamingAssets/InputsManagerSample.xml";
			inputs.resourceLocation = Resources.Location.StreamingAssets;
			new GameObject( "Main" ).AddComponent<InputsManagerSample.Main>();
			var cube = GameObject.CreatePrimitive( PrimitiveType.Cube );
			cube.name = "Cube";
			cube.AddComponent<TranslateCubeOnInputs>();
		}
	}
}
