/*
 * Builds a navigation test scene: a floor, a statue, a camera, marker transforms, a square Tour
 * path, a vase with Zoom, and a Player. The Player carries a CharacterController, a
 * NavigationManager and a set of navigation controllers and camera modes, each configured before
 * activation. Place makes the markers and Button makes the direction pad's button styles.
 */
using Landenor.Navigation;
using UnityEngine;

namespace Player.Scenes
{
	public static class NavigationScene
	{
		public static void Build()
		{
			var floor = GameObject.CreatePrimitive( PrimitiveType.Cube );
			floor.name = "Floor";
			// A cube of height 1 centred at y = -0.5 puts the floor's top at y = 0, the height
			// where the path nodes and markers lie.
			floor.transform.position = new Vector3( 0, -0.5f, 0 );
			floor.transform.localScale = new Vector3( 100, 1, 100 );
			var statue = GameObject.CreatePrimitive( PrimitiveType.Cube );
			statue.name = "Statue";
			statue.transform.position = new Vector3( -6, 1, 8 );
			statue.transform.localScale = new Vector3( 1, 2, 1 );
			new GameObject( "Main Camera" ).AddComponent<Camera>().transform.position = new Vector3( 0, 5, -10 );
			Place( "TransitionTarget", new Vector3( 5, 0, -5 ), 180 );
			var path = new GameObject( "Path" ).AddComponent<NavigationPath>();
			path.pathName = "Tour";
			path.nodes = new[] { new Vector3( 0, 0, 2 ), new Vector3( 0, 0, 6 ), new Vector3( 4, 0, 6 ), new Vector3( 4, 0, 2 ) };
			path.speed = 2;

			var player = new GameObject( "Player" );
			// Kept inactive so no component added below starts up before its fields are assigned.
			player.SetActive( false );
			player.transform.position = new Vector3( 0, 1.5f, 0 );
			var root = new GameObject( "PlayerRoot" ).transform;
			root.parent = player.transform;
			foreach( var child in new[] { "Model0", "Model1", "HeadPos" } )
				new GameObject( child ).transform.parent = root;
			player.AddComponent<CharacterController>();
			player.AddComponent<NavigationManager>().InitOnGround = true;
			player.AddComponent<NavigationController_Walk>().KeyboardRotationSpeed = 90;
			player.AddComponent<NavigationController_Look>().KeyboardRotationSpeed = 90;
			// The four 80 by 80 buttons form a cross in the 256 by 256 pad. The right button at x
			// = 176 ends at 176 + 80 = 256, and the down button at y = 176 ends at the bottom edge
			// in the same way.
			player.AddComponent<NavigationController_DirPad>().GuiParams = new NavigationController_DirPad.GUIParams
			{
				BackgroundTexture = new Texture2D( 256, 256 ), ResizeBaseScreenWidth = 1024, ResizeBaseScreenHeight = 768,
				UpButtonStyle = Button(), DownButtonStyle = Button(), LeftButtonStyle = Button(), RightButtonStyle = Button(),
				UpButtonRelativePosition = new Vector2( 88, 0 ), DownButtonRelativePosition = new Vector2( 88, 176 ),
				LeftButtonRelativePosition = new Vector2( 0, 88 ), RightButtonRelativePosition = new Vector2( 176, 88 ),
			};
			var touchPad = player.AddComponent<NavigationController_TouchPad>();
			touchPad.GuiParams = new NavigationController_TouchPad.GUIParams { MoveJoystickTexture = new Texture2D( 80, 80 ), RotateJoystickTexture = new Texture2D( 80, 80 ) };
			touchPad.JoystickParams = new NavigationController_TouchPad.JoysticksParams();
			var clickToGo = player.AddComponent<NavigationController_ClickToGo>();
			clickToGo.MarkerTexture = clickToGo.MarkerTargetTexture = new Texture2D( 64, 64 );
			player.AddComponent<NavigationController_Path>();
			player.AddComponent<NavigationController_Transition>();
			player.AddComponent<NavigationCamera_FirstPerson>();
			player.AddComponent<NavigationCamera_ThirdPerson>();
			player.AddComponent<NavigationCamera_Orbit>().Parameters = new NavigationCamera_Orbit.Params { Target = statue.transform, KeyboardRotationSpeed = 90 };
			// The start and both move bounds are new markers from Place. The bounds span -20 to 20
			// on x and z, and zoom starts at 20 within the 5 to 40 range.
			player.AddComponent<NavigationCamera_RTS>().Parameters = new NavigationCamera_RTS.Params
			{
				StartPosition = Place( "RTSStart", Vector3.zero, 0 ), MoveFirstBound = Place( "RTSBoundA", new Vector3( -20, 0, -20 ), 0 ),
				MoveSecondBound = Place( "RTSBoundB", new Vector3( 20, 0, 20 ), 0 ), StartZoom = 20, ZoomMinimumDistance = 5, ZoomMaximumDistance = 40,
				KeyboardMoveSpeed = 10, RotationSpeed = 90,
			};
			var fixedCamera = player.AddComponent<NavigationCamera_FixedTransform>();
			fixedCamera.CustomDistanceToTarget = 3;
			fixedCamera.FollowIfMobile = true;
			player.AddComponent<NavigationCamera_None>();
			// Activation runs the deferred Awake and OnEnable of the components added above, with
			// their fields already set.
			player.SetActive( true );

			// A vase a click brings into view (Zoom)
			var vase = GameObject.CreatePrimitive( PrimitiveType.Cylinder );
			vase.name = "Vase";
			vase.transform.position = new Vector3( 2, 0.5f, 4 );
			vase.AddComponent<Zoom>();
		}

		/// <summary>
		/// Makes an empty named transform at the position, turned yaw degrees about the y axis. For
		/// example, the transition target with yaw 180 faces toward -z.
		/// </summary>
		static Transform Place( string name, Vector3 position, float yaw )
		{
			var t = new GameObject( name ).transform;
			t.position = position;
			t.rotation = Quaternion.Euler( 0, yaw, 0 );
			return t;
		}

		/// <summary>
		/// Each call creates a fresh pair of blank 80 by 80 textures for the normal and pressed
		/// states, so the four buttons share none.
		/// </summary>
		static GUIStyle Button()
		{
			var style = new GUIStyle();
			style.normal.background = new Texture2D( 80, 80 );
			style.active.background = new Texture2D( 80, 80 );
			return style;
		}
	}
}
