using UnityEngine;
using TouchScript;

namespace Landenor.Navigation
{
	/// <summary>
	/// Two touches pinch gesture: DeltaScale is the signed change of the distance between the touches, in centimeters on screen
	/// (positive when they spread apart). Begins once the distance has changed by ScalingThreshold centimeters.
	/// </summary>
	public class Scale2DGesture : TwoTouchGesture
	{
		public float ScalingThreshold = 0.5f;
		
		public float DeltaScale { get { return _delta; } }
		
		protected override float threshold { get { return ScalingThreshold; } }
		
		protected override float GetDelta(Vector2 previousFirst, Vector2 previousSecond, Vector2 first, Vector2 second)
		{
			return ((first - second).magnitude - (previousFirst - previousSecond).magnitude) / TouchManager.Instance.DotsPerCentimeter;
		}
	}
}
