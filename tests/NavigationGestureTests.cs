/*
 * Feeds two-finger touches through Host into the Navigation scene and checks how each camera mode
 * reacts. A pinch in switches first person to third person, orbit zoom waits for a threshold, held
 * fingers stop any zoom or twist, and cancelled touches release the control priority.
 */
using Landenor.Navigation;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The navigation's own pinch rules, through the touches of the Navigation scene.
	/// </summary>
	public class NavigationGestureTests
	{
		/// <summary>
		/// Sets the mode directly on the manager, then runs 60 frames so the change has settled
		/// before any touch arrives.
		/// </summary>
		static NavigationManager Scene( NavigationManager.CameraMode mode )
		{
			Play.Load( "Navigation", "frames 5" );
			NavigationManager manager = NavigationManager.Instance;
			manager.CurrentCameraMode = mode;
			Host.Frames( 60 );
			return manager;
		}

		/// <summary>
		/// from and to are offsets from x 500, and only finger 2 moves. For example, Pinch(100,
		/// 200) starts the fingers at 400 and 600 (200 apart) and ends at 400 and 700 (300 apart),
		/// which is a spread. Pinch(200, 100) goes from 400 apart to 300 apart, which is a pinch
		/// in.
		/// </summary>
		static void Pinch( float from, float to )
		{
			Host.Touch( TouchPhase.Began, 1, new Vector2( 500 - from, 400 ) );
			Host.Touch( TouchPhase.Began, 2, new Vector2( 500 + from, 400 ) );
			Host.Frame();
			Host.Touch( TouchPhase.Moved, 2, new Vector2( 500 + to, 400 ) );
			Host.Frames( 2 );
		}

		[Fact]
		public void PinchIn_ZoomsFirstPersonOutToThirdPerson_SpreadDoesNot()
		{
			NavigationManager manager = Scene( NavigationManager.CameraMode.FIRST_PERSON );
			Pinch( 100, 200 );
			Assert.Equal( NavigationManager.CameraMode.FIRST_PERSON, manager.CurrentCameraMode );
			// Both fingers are lifted where the spread left them before the next gesture starts.
			Host.Touch( TouchPhase.Ended, 1, new Vector2( 400, 400 ) );
			Host.Touch( TouchPhase.Ended, 2, new Vector2( 700, 400 ) );
			Host.Frame();
			Pinch( 200, 100 );
			Assert.Equal( NavigationManager.CameraMode.THIRD_PERSON, manager.CurrentCameraMode );
		}

		[Fact]
		public void OrbitZoom_WaitsForTheScalingThreshold()
		{
			NavigationManager manager = Scene( NavigationManager.CameraMode.ORBIT );
			float distance = manager.CameraDistance;
			// A gap growing from 200 to 210 is below the scaling threshold, so the distance is
			// unchanged. The loop then moves finger 2 out to 650, making the gap 250, and the
			// distance drops by more than 0.4.
			Pinch( 100, 110 );
			Assert.Equal( distance, manager.CameraDistance );
			for( int x = 620; x <= 650; x += 10 )
			{
				Host.Touch( TouchPhase.Moved, 2, new Vector2( x, 400 ) );
				Host.Frame();
			}
			Host.Frames( 30 );
			Assert.True( manager.CameraDistance < distance - 0.4f );
		}

		[Fact]
		public void OrbitPinch_HeldStill_ZoomsOnlyAsFarAsTheFingersMoved()
		{
			NavigationManager manager = Scene( NavigationManager.CameraMode.ORBIT );
			// The gap goes from 200 to 230 and the fingers are then held still for 60 frames; the
			// distance ends within 3.4 to 3.55, so holding adds no further zoom.
			Pinch( 100, 130 );
			Host.Frames( 60 );
			Assert.InRange( manager.CameraDistance, 3.4f, 3.55f );
		}

		[Fact]
		public void RtsPinchAndTwist_HeldStill_StopWithTheFingers()
		{
			// The same pinch in RTS leaves the distance at 14.5 to 15. A new pair of fingers then
			// twists as finger 4 rises 25 units, turning the yaw to 120 to 170. Angles and
			// distance are sampled, and 30 more held frames must change neither.
			NavigationManager manager = Scene( NavigationManager.CameraMode.HELICO_RTS );
			Pinch( 100, 130 );
			Host.Frames( 60 );
			Assert.InRange( manager.CameraDistance, 14.5f, 15f );
			Host.Touch( TouchPhase.Ended, 1, new Vector2( 400, 400 ) );
			Host.Touch( TouchPhase.Ended, 2, new Vector2( 630, 400 ) );
			Host.Touch( TouchPhase.Began, 3, new Vector2( 400, 400 ) );
			Host.Touch( TouchPhase.Began, 4, new Vector2( 600, 400 ) );
			Host.Frame();
			Host.Touch( TouchPhase.Moved, 4, new Vector2( 600, 425 ) );
			Host.Frames( 60 );
			Vector3 angles = Host.Find( "Main Camera" ).transform.eulerAngles;
			float distance = manager.CameraDistance;
			Host.Frames( 30 );
			Assert.True( ( angles - Host.Find( "Main Camera" ).transform.eulerAngles ).magnitude < 0.01f );
			Assert.InRange( angles.y, 120f, 170f );
			Assert.Equal( distance, manager.CameraDistance, 3 );
		}

		[Fact]
		public void CancelledTouches_EndThePinchAndThePan()
		{
			NavigationManager manager = Scene( NavigationManager.CameraMode.FIRST_PERSON );
			Pinch( 100, 200 );
			// ControlGUIPriority reports true during the spread. Cancelling both fingers makes it
			// false. A one-finger 60-unit drag makes it true again, and cancelling that drag makes
			// it false. The mode stays first person, so the cancelled pinch never counts as a
			// pinch in.
			Assert.True( manager.ControlGUIPriority.CanBeUse() );
			Host.Touch( TouchPhase.Canceled, 1, new Vector2( 400, 400 ) );
			Host.Touch( TouchPhase.Canceled, 2, new Vector2( 700, 400 ) );
			Host.Frame();
			Assert.False( manager.ControlGUIPriority.CanBeUse() );
			Host.Touch( TouchPhase.Began, 3, new Vector2( 500, 300 ) );
			Host.Frames( 2 );
			Host.Touch( TouchPhase.Moved, 3, new Vector2( 560, 300 ) );
			Host.Frame();
			Assert.True( manager.ControlGUIPriority.CanBeUse() );
			Host.Touch( TouchPhase.Canceled, 3, new Vector2( 560, 300 ) );
			Host.Frame();
			Assert.False( manager.ControlGUIPriority.CanBeUse() );
			Assert.Equal( NavigationManager.CameraMode.FIRST_PERSON, manager.CurrentCameraMode );
		}
	}
}
