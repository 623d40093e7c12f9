/*
 * Recreates the ObserverSubject sample: traces, a tagged main camera, a Main holding one observer
 * subject for each value kind it exposes (bool, integers, float, string, color, vectors, camera,
 * layer mask, state, rect), and an Observer object.
 */
using Landenor.Helpers;
using Landenor.Helpers.DesignPatterns;
using ObserverSubjectSample;
using UnityEngine;

namespace Player.Scenes
{
	public static class ObserverSubjectScene
	{
		public static void Build()
		{
			new GameObject( "TracesManager" ).AddComponent<TracesManager>();
			var camera = new GameObject( "Main Camera" );
			camera.tag = "MainCamera";
			camera.AddComponent<Camera>();
			var go = new GameObject( "Main" );
			// Inactive while the subjects are assigned, so Main's Awake and OnEnable see them all
			// set.
			go.SetActive( false );
			var main = go.AddComponent<ObserverSubjectSample.Main>();
			main.observedBool = new ObserverSubjectBool( false );
			main.observedInteger = new ObserverSubjectInteger( 0 );
			main.observedIntegers = new[] { new ObserverSubjectInteger( 10 ), new ObserverSubjectInteger( 20 ) };
			main.observedFloat = new ObserverSubjectFloat( 0 );
			main.observedString = new ObserverSubjectString( "value" );
			main.observedColor = new ObserverSubjectColor( Color.black );
			main.observedVector2 = new ObserverSubjectVector2( Vector2.zero );
			main.observedVector3 = new ObserverSubjectVector3( Vector3.zero );
			// Casting null to Camera fixes which constructor overload receives it; this subject
			// starts with no camera.
			main.observedCamera = new ObserverSubjectSample.Main.ObserverSubjectCamera( (Camera)null );
			main.observedLayerMask = new ObserverSubjectLayerMask( 0 );
			main.observedState = new ObserverSubjectSample.Main.ObserverSubjectState( ObserverSubjectSample.Main.State.None );
			main.observedRect = new ObserverSubjectRect( new Rect( 0, 0, 1, 1 ) );
			go.SetActive( true );
			new GameObject( "Observer" ).AddComponent<Observer>();
		}
	}
}
