using System.Collections.Generic;
using UnityEngine;
using TouchScript;
using TouchScript.Gestures;

namespace Landenor.Navigation
{
	/// <summary>
	/// Two touches twist gesture: DeltaRotation is the signed turn of the line between the touches, in degrees
	/// (positive counterclockwise on screen). Begins once the line has turned by RotationThreshold degrees.
	/// </summary>
	public class Rotate2DGesture : Gesture
	{
		public float RotationThreshold = 3f;
		
		private float _deltaRotation;
		private float _rotation;
		
		public float DeltaRotation { get { return _deltaRotation; } }
		
		protected override void touchesMoved(IList<TouchPoint> touches)
		{
			base.touchesMoved(touches);
			
			if (activeTouches.Count < 2)
			{
				return;
			}
			
			TouchPoint first = activeTouches[0];
			TouchPoint second = activeTouches[1];
			Vector2 previousFirst = touches.Contains(first) ? first.PreviousPosition : first.Position;
			Vector2 previousSecond = touches.Contains(second) ? second.PreviousPosition : second.Position;
			Vector2 oldLine = previousSecond - previousFirst;
			Vector2 newLine = second.Position - first.Position;
			
			_deltaRotation = Mathf.DeltaAngle(Mathf.Atan2(oldLine.y, oldLine.x) * Mathf.Rad2Deg, Mathf.Atan2(newLine.y, newLine.x) * Mathf.Rad2Deg);
			
			if (State == GestureState.Possible)
			{
				_rotation += _deltaRotation;
				if (Mathf.Abs(_rotation) >= RotationThreshold)
				{
					setState(GestureState.Began);
				}
			}
			else
			{
				setState(GestureState.Changed);
			}
		}
		
		protected override void touchesEnded(IList<TouchPoint> touches)
		{
			base.touchesEnded(touches);
			
			if ((State == GestureState.Began) || (State == GestureState.Changed))
			{
				if (activeTouches.Count < 2)
				{
					setState(GestureState.Ended);
				}
			}
			else if (activeTouches.Count == 0)
			{
				setState(GestureState.Failed);
			}
		}
		
		protected override void reset()
		{
			base.reset();
			
			_deltaRotation = 0f;
			_rotation = 0f;
		}
	}
}
