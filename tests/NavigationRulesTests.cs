/*
 * Checks the rules the navigation jobs rest on, using NavigationTests' Scene, Pos, Cam, T and Near
 * through the static using. Each test resets Host, loads the scene with commands, and then checks
 * which controller or camera holds control and where the player and camera end up.
 */
using Landenor.Navigation;
using UnityEngine;
using Xunit;
using static Tests.NavigationTests;

namespace Tests
{
	/// <summary>
	/// The rules the navigation jobs rest on: which priority state blocks which, Disable/Enable, mode switching.
	/// </summary>
	public class NavigationRulesTests
	{
		[Fact]
		public void TheFirstCameraEver_GetsControlFocus()
		{
			Host.Reset();
			// Two frames after the load, first person already holds control, and a scroll of -1
			// zooms out to third person.
			var nav = Scene( "frames 2" );
			Assert.True( nav.MainCamera.CanControl.CanBeUse() );
			Play.Execute( "axis \"Mouse ScrollWheel\" -1", "frames 3" );
			Assert.Equal( NavigationManager.CameraMode.THIRD_PERSON, nav.CurrentCameraMode );
		}

		[Fact]
		public void CamerasDrivenByTheKeysBlockWalking_AForcedViewDoesNot()
		{
			Host.Reset();
			// In ORBIT the vertical axis goes to the camera: the player stays at z 0 and neither
			// the key priority nor the walk controller can be used.
			var nav = Scene( "set Player/NavigationManager.CurrentCameraMode ORBIT", "frames 2", "axis Vertical 1", "frames 10" );
			Assert.Equal( 0f, Pos.z );
			Assert.False( nav.KeyControlPriority.CanBeUse() || nav.MainController.CanControl.CanBeUse() );
			// A forced target in first person still lets the player walk: the player passes z 0.5
			// and the camera trails 3 behind on z.
			Play.Execute( "axis Vertical 0", "set Player/NavigationManager.CurrentCameraMode FIRST_PERSON", "set Player/NavigationManager.ForcedTarget @Player",
				"frames 2", "axis Vertical 1", "frames 10" );
			Assert.True( Pos.z > 0.5f );
			Assert.True( nav.KeyControlPriority.CanBeUse() && nav.MainController.CanControl.CanBeUse() );
			Near( Pos + new Vector3( 0, 0, -3 ), Cam, 0.15f );
		}

		[Fact]
		public void DisableStopsCamerasToo_EnableGivesTheOrbitItsControlBack()
		{
			Host.Reset();
			// After Disable in ORBIT the horizontal axis leaves the yaw at 180. After Enable the
			// same input turns it to 140 to 170.
			var nav = Scene( "set Player/NavigationManager.CurrentCameraMode ORBIT", "frames 2", "call Player/NavigationManager.Disable", "frames 2",
				"axis Horizontal 1", "frames 20" );
			Assert.InRange( T( "Main Camera" ).eulerAngles.y, 179.9f, 180.1f );
			Play.Execute( "axis Horizontal 0", "call Player/NavigationManager.Enable", "frames 2", "axis Horizontal 1", "frames 20" );
			Assert.True( nav.MainCamera.CanControl.CanBeUse() );
			Assert.InRange( T( "Main Camera" ).eulerAngles.y, 140f, 170f );
		}

		[Fact]
		public void SwitchingTheControlModeAtRuntime_GivesTheNewControllerFocus()
		{
			Host.Reset();
			// Each runtime switch of the control mode leaves the new controller as MainController
			// with control, and the camera keeps control as well.
			var nav = Scene( "set Player/NavigationManager.CurrentControlMode LOOK", "frames 2" );
			Assert.True( nav.MainController is NavigationController_Look && nav.MainController.CanControl.CanBeUse() );
			Play.Execute( "set Player/NavigationManager.CurrentControlMode WALK", "frames 2" );
			Assert.True( nav.MainController is NavigationController_Walk && nav.MainController.CanControl.CanBeUse() );
			Assert.True( nav.MainCamera.CanControl.CanBeUse() );
		}

		[Fact]
		public void ClickToGoRunsBesideWalk_AndAKeyStopsItOnce()
		{
			Host.Reset();
			// The tap at 512,200 starts a walk while the walk controller keeps control. The
			// counter is attached after the tap, so it counts only the one stop caused by the
			// horizontal key.
			var nav = Scene( "set Player/NavigationManager.UseClicToGo true", "frames 2", "touch begin 1 512 200", "frames 2", "touch end 1 512 200", "frames 5" );
			var clickToGo = nav.GetController<NavigationController_ClickToGo>();
			int ends = 0;
			clickToGo.OnEndMove += () => ends++;
			Assert.True( clickToGo.IsGoingToTarget && nav.MainController.CanControl.CanBeUse() );
			Play.Execute( "axis Horizontal 1", "frames 5" );
			Assert.False( clickToGo.IsGoingToTarget );
			Assert.Equal( 1, ends );
		}

		[Fact]
		public void ClickToGoThatKeysDoNotStop_StillWalksToATap()
		{
			Host.Reset();
			// With StopOnUserControl false, the tap still starts a walk, which carries the player
			// past z 6 within 100 frames.
			var nav = Scene( "set Player/NavigationManager.UseClicToGo true", "set Player/NavigationController_ClickToGo.StopOnUserControl false", "frames 2",
				"touch begin 1 612 200", "frames 2", "touch end 1 612 200", "frames 2" );
			Assert.True( nav.GetController<NavigationController_ClickToGo>().IsGoingToTarget );
			Play.Execute( "frames 100" );
			Assert.True( Pos.z > 6f );
		}

		[Fact]
		public void SwitchingTheControlMode_LetsAPathOrATransitionFinish()
		{
			Host.Reset();
			// LOOK is chosen in the middle of the path, yet the player still ends at 4,1,2 with
			// Path cleared. The one-second transition set 20 frames before WALK likewise reaches
			// 5,1,-5 and clears its target, after which Walk holds control.
			var nav = Scene( "set Player/NavigationManager.Path @Path", "frames 60", "set Player/NavigationManager.CurrentControlMode LOOK", "frames 400" );
			Near( new Vector3( 4, 1, 2 ), Pos );
			Assert.Null( nav.Path );
			Play.Execute( "set Player/NavigationController_Transition.TransitionTime 1", "set Player/NavigationManager.TransitionTarget @TransitionTarget",
				"frames 20", "set Player/NavigationManager.CurrentControlMode WALK", "frames 80" );
			Near( new Vector3( 5, 1, -5 ), Pos );
			Assert.Null( nav.TransitionTarget );
			Assert.True( nav.MainController is NavigationController_Walk && nav.MainController.CanControl.CanBeUse() );
		}

		[Fact]
		public void NoneCameraMode_ComesBackWhenAForcedTargetIsCleared()
		{
			Host.Reset();
			// In NONE, a forced target swaps in the fixed-transform camera, and clearing the
			// target brings NONE's own camera back, enabled.
			var nav = Scene( "set Player/NavigationManager.CurrentCameraMode NONE", "frames 2", "set Player/NavigationManager.ForcedTarget @Statue", "frames 2" );
			Assert.IsType<NavigationCamera_FixedTransform>( nav.MainCamera );
			Play.Execute( "set Player/NavigationManager.ForcedTarget null", "frames 2" );
			Assert.IsType<NavigationCamera_None>( nav.MainCamera );
			Assert.True( nav.MainCamera.enabled );
		}

		[Fact]
		public void OrbitWithoutTarget_FallsBackToThePreviousMode()
		{
			Host.Reset();
			// The orbit target is cleared before ORBIT is asked for, so the mode falls back to
			// first person, the mode the scene was in.
			var nav = Scene( "set Player/NavigationCamera_Orbit.Parameters.Target null", "set Player/NavigationManager.CurrentCameraMode ORBIT", "frames 2" );
			Assert.Equal( NavigationManager.CameraMode.FIRST_PERSON, nav.CurrentCameraMode );
			Assert.IsType<NavigationCamera_FirstPerson>( nav.MainCamera );
		}

		[Fact]
		public void IslandMode_LeavesTheCameraToItsCaller()
		{
			Host.Reset();
			// In ISLAND the manager holds no main camera and leaves first person disabled, while
			// the orbit camera enabled by the command runs and sits at -6,1,12.
			var nav = Scene( "set Player/NavigationManager.CurrentCameraMode ISLAND", "set Player/NavigationCamera_Orbit.enabled true", "frames 60" );
			Assert.Null( nav.MainCamera );
			Assert.False( nav.GetCamera<NavigationCamera_FirstPerson>().enabled );
			Assert.True( nav.GetCamera<NavigationCamera_Orbit>().enabled );
			Near( new Vector3( -6, 1, 12 ), Cam );
		}
	}
}
