/*
 * Holds the navigation jobs' tests and the helpers that NavigationRulesTests imports. Scene loads
 * the Navigation scene, runs three frames, then runs the given Play commands and returns
 * NavigationManager.Instance. T finds a transform by path, Pos and Cam read the player's and main
 * camera's world positions, and Near checks that two vectors are within a distance. Movement is
 * damped over frames, so positions and angles are checked within tolerances after enough frames to
 * settle.
 */
using Landenor.Navigation;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The navigation jobs, each started in the player's Navigation scene with the player's commands.
	/// </summary>
	public class NavigationTests
	{
		internal static NavigationManager Scene( params string[] commands )
		{
			Play.Load( "Navigation", "frames 3" );
			// The commands run only after the three load frames.
			Play.Execute( commands );
			return NavigationManager.Instance;
		}

		internal static Transform T( string path ) { return Host.Find( path ).transform; }

		internal static Vector3 Pos { get { return T( "Player" ).position; } }

		internal static Vector3 Cam { get { return T( "Main Camera" ).position; } }

		/// <summary>
		/// Compares the length of the difference rather than each axis. For example, 0,1,1 against
		/// 0.03,1,1.04 gives a length of exactly 0.05, which passes the default. The message prints
		/// both vectors.
		/// </summary>
		internal static void Near( Vector3 expected, Vector3 actual, float within = 0.05f )
		{
			Assert.True( ( expected - actual ).magnitude <= within, "expected " + expected + ", got " + actual );
		}

		[Fact]
		public void Motor_MovesJumpsWhenGroundedAndFalls()
		{
			Host.Reset();
			var nav = Scene();
			// Move with forward 1 is called once a frame for 50 frames, and the player ends near z
			// 1, resting at height 1 and grounded.
			for( int i = 0; i < 50; i++ )
			{
				nav.Move( new Vector3( 0, 0, 1 ) );
				Host.Frame();
			}
			Near( new Vector3( 0, 1, 1 ), Pos, 0.1f );
			Assert.True( nav.IsGrounded );
			// The first Jump(4) lifts the player above 1.2 within 5 frames and off the ground. The
			// second one is made in the air, and the player must still land back at 1, grounded,
			// after 60 frames.
			nav.Jump( 4 );
			Host.Frames( 5 );
			Assert.True( Pos.y > 1.2f );
			Assert.False( nav.IsGrounded );
			nav.Jump( 4 );
			Host.Frames( 60 );
			Assert.InRange( Pos.y, 0.99f, 1.01f );
			Assert.True( nav.IsGrounded );
		}

		[Fact]
		public void DisableFreezesAllNavigation_EnableBringsItBack()
		{
			Host.Reset();
			// Disable clears NavigationPriority, so the held vertical axis moves nothing for 20
			// frames. The axis is still held when Enable runs, and 12 frames later the player has
			// walked about 1.
			var nav = Scene( "call Player/NavigationManager.Disable", "axis Vertical 1", "frames 20" );
			Assert.False( nav.NavigationPriority.CanBeUse() );
			Assert.Equal( 0f, Pos.z );
			Play.Execute( "call Player/NavigationManager.Enable", "frames 12" );
			Assert.True( nav.NavigationPriority.CanBeUse() );
			Assert.InRange( Pos.z, 0.9f, 1.1f );
		}

		[Fact]
		public void PlayerMesh_ShowHideAndModelId()
		{
			Host.Reset();
			Scene();
			Assert.False( Host.Find( "Player/PlayerRoot/Model0" ).activeSelf );
			Assert.True( Host.Find( "Player/PlayerRoot/HeadPos" ).activeSelf );
			// ChangeModelID 1 shows Model1 and keeps Model0 hidden.
			Play.Execute( "call Player/NavigationManager.SetPlayerShowState true", "call Player/NavigationManager.ChangeModelID 1" );
			Assert.False( Host.Find( "Player/PlayerRoot/Model0" ).activeSelf );
			Assert.True( Host.Find( "Player/PlayerRoot/Model1" ).activeSelf );
			// Rotate 30 20 ends at yaw 30 but pitch 0, so the player root turns only around y.
			Play.Execute( "call Player/NavigationManager.Rotate 30 20", "frames 100" );
			Assert.InRange( T( "Player/PlayerRoot" ).eulerAngles.y, 29.5f, 30.5f );
			Assert.InRange( T( "Player/PlayerRoot" ).eulerAngles.x, -0.1f, 0.1f );
		}

		[Fact]
		public void Manager_SetsUpAtStartAndSwitchesModesFromItsFields()
		{
			Host.Reset();
			var nav = Scene();
			Assert.Equal( "Main Camera", nav.CameraObject.name );
			Assert.NotNull( Host.Find( "NavigTouchCamera" ).GetComponent<TouchScript.Layers.CameraLayer>() );
			Assert.InRange( Pos.y, 0.99f, 1.11f );
			Assert.IsType<NavigationController_Walk>( nav.MainController );
			Assert.IsType<NavigationCamera_FirstPerson>( nav.MainCamera );
			// Setting these fields takes effect within three frames. SmoothLevelMove 50 yields a
			// MoveDamping of 13, the directional pad sets LockMovement, and HELICO_RTS installs
			// the RTS camera and logs the switch.
			Play.Execute( "set Player/NavigationManager.CurrentControlMode LOOK", "set Player/NavigationManager.CurrentCameraMode HELICO_RTS",
				"set Player/NavigationManager.UseDirectionalPad true", "set Player/NavigationManager.SmoothLevelMove 50", "frames 3" );
			Assert.True( nav.GetController<NavigationController_Look>().enabled );
			Assert.False( nav.GetController<NavigationController_Walk>().enabled );
			Assert.True( nav.LockMovement && nav.DirPadController.enabled && nav.SmoothMove );
			Assert.Equal( 13f, nav.MoveDamping );
			Assert.IsType<NavigationCamera_RTS>( nav.MainCamera );
			Assert.False( nav.GetCamera<NavigationCamera_FirstPerson>().enabled );
			Assert.Contains( "[Log] [Navigation] [NavigationManager] SetCameraMode(): Set Helico-style/RTS camera.", Host.log );
		}

		[Fact]
		public void Walk_KeysLongPressAndPan()
		{
			Host.Reset();
			// Twenty frames forward bring z to about 1.95. Fifty frames of horizontal turn the
			// player to about 90, so later forward motion runs along x.
			Scene( "axis Vertical 1", "frames 20", "axis Vertical 0", "axis Horizontal 1", "frames 50", "axis Horizontal 0", "frames 30" );
			Near( new Vector3( 0, 1, 1.95f ), Pos, 0.1f );
			Assert.InRange( T( "Player" ).eulerAngles.y, 85f, 91f );
			// A touch held for 90 frames at the screen centre walks the player to x 3 to 4. The
			// one-finger 60-unit drag that follows turns the player to 120 to 140 without moving
			// x.
			Play.Execute( "touch begin 1 512 384", "frames 90", "touch end 1 512 384", "frames 3" );
			Assert.InRange( Pos.x, 3f, 4f );
			var x = Pos.x;
			Play.Execute( "frames 10", "touch begin 2 500 300", "frames 2", "touch move 2 560 300", "frames 1", "touch end 2 560 300", "frames 30" );
			Assert.Equal( x, Pos.x );
			Assert.InRange( T( "Player" ).eulerAngles.y, 120f, 140f );
		}

		[Fact]
		public void Look_TurnsAndPitchesWithoutMoving()
		{
			Host.Reset();
			// After 10 frames RotationY is 10 to 20. Once both axes are released, yaw is near 90
			// and RotationY holds at 60, while x and z stay at 0.
			var nav = Scene( "set Player/NavigationManager.CurrentControlMode LOOK", "frames 2", "axis Horizontal 1", "axis Vertical 1", "frames 10" );
			Assert.InRange( nav.RotationY, 10f, 20f );
			Play.Execute( "frames 40", "axis Horizontal 0", "axis Vertical 0", "frames 40" );
			Assert.InRange( T( "Player" ).eulerAngles.y, 85f, 91f );
			Assert.Equal( 60f, nav.RotationY );
			Assert.Equal( Vector3.zero, new Vector3( Pos.x, 0, Pos.z ) );
		}

		[Fact]
		public void DirPad_ItsButtonsWalkAndTurn()
		{
			Host.Reset();
			Scene( "set Player/NavigationManager.UseDirectionalPad true", "frames 2" );
			// The pad draws five textures in the last GUI pass. Holding 512,216 for 50 frames
			// walks the player to z 4.5 to 5, and holding 600,128 for 45 frames turns the player
			// to 45.
			Assert.Equal( 5, Host.lastGUI.FindAll( d => d.kind == "DrawTexture" ).Count );
			Play.Execute( "touch begin 1 512 216", "frames 50", "touch end 1 512 216", "touch begin 2 600 128", "frames 45", "touch end 2 600 128", "frames 30" );
			Assert.InRange( Pos.z, 4.5f, 5f );
			Assert.InRange( T( "Player" ).eulerAngles.y, 44f, 46f );
		}

		[Fact]
		public void TouchPad_JoysticksMoveTurnAndDoubleTapJumps()
		{
			Host.Reset();
			Scene( "set Player/NavigationManager.UseTouchPad true", "frames 2" );
			Assert.True( Host.Find( "NavigControl_TouchPad" ).activeSelf );
			// The left stick, dragged from 40,20 up to 40,60 and held, walks the player to z 4.5
			// to 5.
			Play.Execute( "touch begin 1 40 20", "frames 3", "touch move 1 40 60", "frames 50", "touch end 1 40 60", "frames 2" );
			Assert.InRange( Pos.z, 4.5f, 5f );
			// The right stick, dragged 40 to the right, turns the yaw to 60 with no pitch. Two
			// quick taps at the same spot then make the player jump.
			Play.Execute( "touch begin 2 980 40", "frames 3", "touch move 2 1020 40", "frames 50", "touch end 2 1020 40", "frames 30" );
			Assert.InRange( T( "Player" ).eulerAngles.y, 59f, 61f );
			Assert.InRange( T( "Player" ).eulerAngles.x, -0.1f, 0.1f );
			Play.Execute( "touch begin 3 980 40", "frames 1", "touch end 3 980 40", "frames 2", "touch begin 4 980 40", "frames 1", "touch end 4 980 40", "frames 5" );
			Assert.True( Pos.y > 1.2f );
		}

		[Fact]
		public void ClickToGo_TapWalksToTheGround_StraightAndWithPathfinding()
		{
			Host.Reset();
			var nav = Scene( "set Player/NavigationManager.UseClicToGo true", "frames 2" );
			var clickToGo = nav.GetController<NavigationController_ClickToGo>();
			int ends = 0;
			clickToGo.OnEndMove += () => ends++;
			// The tap puts NavPoint on the ground at y 0.01, ahead and to the right. OnEndMove
			// does not fire until the player arrives, which leaves the player within 1 of NavPoint
			// horizontally with the marker hidden.
			Play.Execute( "touch begin 1 612 200", "frames 2", "touch end 1 612 200", "frames 2" );
			Assert.True( clickToGo.IsGoingToTarget );
			var point = T( "NavPoint" ).position;
			Assert.True( point.y == 0.01f && point.x > 1f && point.z > 6f && point.z < 9f, point.ToString() );
			Assert.Equal( 0, ends );
			Play.Execute( "frames 100" );
			Assert.False( clickToGo.IsGoingToTarget || Host.Find( "NavPoint" ).activeSelf );
			Assert.Equal( 1, ends );
			Assert.InRange( new Vector3( point.x - Pos.x, 0, point.z - Pos.z ).magnitude, 0f, 1f );
			// With UsePathfinding, the second tap creates a NavMeshAgent object, and that walk
			// ends as the second event, past z 11.
			Play.Execute( "set Player/NavigationController_ClickToGo.UsePathfinding true", "frames 2", "touch begin 1 412 200", "frames 2", "touch end 1 412 200", "frames 2" );
			Assert.True( clickToGo.IsGoingToTarget && Host.Find( "NavMeshAgent" ) != null );
			Play.Execute( "frames 150" );
			Assert.Equal( 2, ends );
			Assert.True( Pos.z > 11f );
		}

		[Fact]
		public void Path_ThePlayerFollowsItsPointsThenWalksAgain()
		{
			Host.Reset();
			// While on the path the walk controller cannot take control and the player moves along
			// z only. When the path ends at 4,1,2, Path is null, the Bezier controller is off, and
			// walking and gravity are back.
			var nav = Scene( "set Player/NavigationManager.Path @Path", "frames 100" );
			Assert.False( nav.GetController<NavigationController_Walk>().CanControl.CanBeUse() );
			Assert.True( Pos.z > 3f && Pos.x == 0f );
			Play.Execute( "frames 300" );
			Near( new Vector3( 4, 1, 2 ), Pos );
			Assert.Null( nav.Path );
			Assert.False( nav.BezierPathController.enabled );
			Assert.True( nav.GetController<NavigationController_Walk>().CanControl.CanBeUse() && nav.ApplyGravity );
		}

		[Fact]
		public void Transition_CutAndTweenedToTheTarget()
		{
			Host.Reset();
			// TransitionTime 0 is a cut: within 4 frames the player is at 5,1,-5 facing 180, with
			// one end event and the target cleared.
			var nav = Scene( "set Player/NavigationController_Transition.TransitionTime 0" );
			int ends = 0;
			nav.GetController<NavigationController_Transition>().OnEndTransition += () => ends++;
			Play.Execute( "set Player/NavigationManager.TransitionTarget @TransitionTarget", "frames 4" );
			Near( new Vector3( 5, 1, -5 ), Pos, 0.1f );
			Assert.InRange( T( "Player" ).eulerAngles.y, 179.9f, 180.1f );
			Assert.True( ends == 1 && nav.TransitionTarget == null );
			// With TransitionTime 1 from the origin, the player is partway (x 1 to 4) after 30
			// frames with gravity off. Forty frames later the player is at the target with gravity
			// restored and a second end event.
			Play.Execute( "set Player/Transform.position 0,1,0", "set Player/NavigationController_Transition.TransitionTime 1",
				"set Player/NavigationManager.TransitionTarget @TransitionTarget", "frames 30" );
			Assert.InRange( Pos.x, 1f, 4f );
			Assert.False( nav.ApplyGravity );
			Play.Execute( "frames 40" );
			Near( new Vector3( 5, 1, -5 ), Pos );
			Assert.True( ends == 2 && nav.TransitionTarget == null && nav.ApplyGravity );
		}

		[Fact]
		public void FirstPerson_BobsAndZoomsOutToAThirdPersonThatFollows()
		{
			Host.Reset();
			// Walking 33 frames bobs the camera off 1.8 by less than 0.3 while it stays on the
			// player's z. A scroll of -1 then gives third person with Model0 shown, and the camera
			// follows 0.8 above and CameraDistance behind the player.
			var nav = Scene( "axis Vertical 1", "frames 33", "axis Vertical 0" );
			Assert.True( Cam.y != 1.8f && Mathf.Abs( Cam.y - 1.8f ) < 0.3f );
			Assert.Equal( Pos.z, Cam.z, 3 );
			Play.Execute( "axis \"Mouse ScrollWheel\" -1", "frames 1", "axis \"Mouse ScrollWheel\" 0", "frames 3" );
			Assert.Equal( NavigationManager.CameraMode.THIRD_PERSON, nav.CurrentCameraMode );
			Assert.IsType<NavigationCamera_ThirdPerson>( nav.MainCamera );
			Assert.True( Host.Find( "Player/PlayerRoot/Model0" ).activeSelf );
			Play.Execute( "axis Vertical 1", "frames 25", "axis Vertical 0" );
			Near( Pos + new Vector3( 0, 0.8f, -nav.CameraDistance ), Cam );
		}

		[Fact]
		public void FirstPerson_APausedFrameLeavesTheBobAsItWas()
		{
			Host.Reset();
			Scene( "axis Vertical 1", "frames 33" );
			Vector3 cam = Cam;
			// frameTime 0 makes frames in which no time passes, so the bob must not move the
			// camera even by 0.001. The finally block restores 0.02 even when Near fails. The
			// vertical axis is still held, so the camera then moves forward again.
			Host.frameTime = 0f;
			try
			{
				Host.Frames( 3 );
				Near( cam, Cam, 0.001f );
			}
			finally
			{
				Host.frameTime = 0.02f;
			}
			Play.Execute( "frames 10" );
			Assert.True( Cam.z > cam.z && Mathf.Abs( Cam.y - 1.8f ) < 0.3f, Cam.ToString() );
		}

		[Fact]
		public void Orbit_RotatesZoomsAutoRotatesAndFits()
		{
			Host.Reset();
			// Orbit starts at -6,1,12. Horizontal input turns the yaw to 90 with the camera at
			// -10,1,8, scrolling zooms to distance 2, and auto-rotate at 30 reaches 100 to 110.
			// With Statue as the bounding object the distance grows past 2.05.
			var nav = Scene( "set Player/NavigationManager.CurrentCameraMode ORBIT", "frames 2" );
			Near( new Vector3( -6, 1, 12 ), Cam );
			Play.Execute( "axis Horizontal 1", "frames 50", "axis Horizontal 0", "frames 30" );
			Assert.InRange( T( "Main Camera" ).eulerAngles.y, 89f, 91f );
			Near( new Vector3( -10, 1, 8 ), Cam );
			Play.Execute( "axis \"Mouse ScrollWheel\" 1", "frames 20", "axis \"Mouse ScrollWheel\" 0", "frames 40" );
			Assert.Equal( 2f, nav.CameraDistance, 2 );
			Play.Execute( "set Player/NavigationCamera_Orbit.Parameters.AutoRotate true", "set Player/NavigationCamera_Orbit.Parameters.AutoRotateSpeedX 30", "frames 150" );
			Assert.InRange( T( "Main Camera" ).eulerAngles.y, 100f, 110f );
			Play.Execute( "set Player/NavigationCamera_Orbit.Parameters.AutoRotate false", "set Player/NavigationCamera_Orbit.Parameters.BoundingGameObject @Statue", "frames 100" );
			Assert.True( nav.CameraDistance > 2.05f );
		}

		[Fact]
		public void Rts_PansRotatesAndZoomsWithinItsBounds()
		{
			Host.Reset();
			var nav = Scene( "set Player/NavigationManager.CurrentCameraMode HELICO_RTS", "frames 2" );
			// The RTS camera starts 45 degrees down at 0,14.14,-14.14, which is 20 from the
			// origin, since 20 × sin 45° ≈ 14.14.
			Near( new Vector3( 0, 14.14f, -14.14f ), Cam );
			Assert.InRange( T( "Main Camera" ).eulerAngles.x, 44.9f, 45.1f );
			Play.Execute( "axis Vertical 1", "frames 200", "axis Vertical 0", "frames 30", "axis Horizontal2 1", "frames 50", "axis Horizontal2 0",
				"axis \"Mouse ScrollWheel\" 1", "frames 100", "axis \"Mouse ScrollWheel\" 0", "frames 50" );
			// The vertical axis pans the target to 0,0,20 while the player stays put, Horizontal2
			// turns the yaw to 90, and scrolling stops at distance 5. The middle button with Mouse
			// Y -1 stops at a pitch of 80.
			Near( new Vector3( 0, 0, 20 ), T( "RTSCamTarget" ).position );
			Assert.Equal( Vector3.zero, new Vector3( Pos.x, 0, Pos.z ) );
			Assert.InRange( T( "Main Camera" ).eulerAngles.y, 89f, 91f );
			Assert.Equal( 5f, nav.CameraDistance, 2 );
			Host.SetMouseButton( 2, true );
			Host.SetAxis( "Mouse Y", -1 );
			Host.Frames( 100 );
			Assert.InRange( T( "Main Camera" ).eulerAngles.x, 79.9f, 80.1f );
		}

		[Fact]
		public void FixedTransform_LooksAtTheForcedTargetAndFollowsIt()
		{
			Host.Reset();
			var nav = Scene( "set Player/NavigationManager.ForcedTarget @Statue", "frames 2" );
			Assert.IsType<NavigationCamera_FixedTransform>( nav.MainCamera );
			// With Statue forced, the camera sits at -6,1,5, and it follows the statue to -6,1,9
			// when the statue moves to z 12.
			Near( new Vector3( -6, 1, 5 ), Cam );
			Play.Execute( "set Statue/Transform.position -6,1,12", "frames 2" );
			Near( new Vector3( -6, 1, 9 ), Cam );
			Play.Execute( "set Player/NavigationManager.ForcedViewPos @TransitionTarget", "frames 2" );
			// From TransitionTarget at 5,0,-5, the direction -11,1,17 leads to -6,1,12, the
			// statue's position. Clearing both brings first person back.
			Near( new Vector3( 5, 0, -5 ), Cam );
			Assert.InRange( Vector3.Angle( T( "Main Camera" ).forward, new Vector3( -11, 1, 17 ) ), 0f, 0.5f );
			Play.Execute( "set Player/NavigationManager.ForcedTarget null", "set Player/NavigationManager.ForcedViewPos null", "frames 2" );
			Assert.IsType<NavigationCamera_FirstPerson>( nav.MainCamera );
		}

		[Fact]
		public void CameraEnterTransition_CutOrTweened()
		{
			Host.Reset();
			var nav = Scene( "set Player/NavigationManager.CurrentCameraMode ORBIT", "frames 2" );
			Near( new Vector3( -6, 1, 12 ), Cam );
			var firstPerson = nav.GetCamera<NavigationCamera_FirstPerson>();
			int ends = 0;
			firstPerson.OnEndTransition += () => ends++;
			// With a one-second camera transition, after 25 frames the camera is midway, z 3 to 9,
			// between orbit's 12 and first person's 0. Thirty frames later it is at 0,1.8,0 with
			// one end event, and first person holds control.
			Play.Execute( "set Player/NavigationManager.CameraTransitionTime 1", "set Player/NavigationManager.CurrentCameraMode FIRST_PERSON", "frames 25" );
			Assert.True( firstPerson.IsInTransition );
			Assert.InRange( Cam.z, 3f, 9f );
			Play.Execute( "frames 30" );
			Assert.False( firstPerson.IsInTransition );
			Assert.Equal( 1, ends );
			Near( new Vector3( 0, 1.8f, 0 ), Cam, 0.15f );
			Assert.True( firstPerson.CanControl.CanBeUse() );
		}
	}
}
