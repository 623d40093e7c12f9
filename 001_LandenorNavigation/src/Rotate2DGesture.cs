using UnityEngine;

namespace Landenor.Navigation
{
	/// <summary>
	/// Two touches twist gesture: DeltaRotation is the signed turn of the line between the touches, in degrees
	/// (positive counterclockwise on screen). Begins once the line has turned by RotationThreshold degrees.
	/// </summary>
	public class Rotate2DGesture : TwoTouchGesture
	{
		public float RotationThreshold = 3f;
		
		public float DeltaRotation { get { return _delta; } }
		
		protected override float threshold { get { return RotationThreshold; } }
		
		protected override float GetDelta(Vector2 previousFirst, Vector2 previousSecond, Vector2 first, Vector2 second)
		{
			Vector2 oldLine = previousSecond - previousFirst;
			Vector2 newLine = second - first;
			return Mathf.DeltaAngle(Mathf.Atan2(oldLine.y, oldLine.x) * Mathf.Rad2Deg, Mathf.Atan2(newLine.y, newLine.x) * Mathf.Rad2Deg);
		}
	}
}
