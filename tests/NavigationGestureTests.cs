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
		static NavigationManager Scene( NavigationManager.CameraMode mode )
		{
			Play.Load( "Navigation", "frames 5" );
			NavigationManager manager = NavigationManager.Instance;
			manager.CurrentCameraMode = mode;
			Host.Frames( 60 );
			return manager;
		}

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
			Pinch( 100, 110 );
			Assert.Equal( distance, manager.CameraDistance );
			Host.Touch( TouchPhase.Moved, 2, new Vector2( 630, 400 ) );
			Host.Frames( 30 );
			Assert.True( manager.CameraDistance < distance - 0.4f );
		}
	}
}
