using System.Collections.Generic;
using UnityEngine;
using TouchScript;
using TouchScript.Gestures;

namespace Landenor.Navigation
{
	/// <summary>
	/// Two touches pinch gesture: DeltaScale is the signed change of the distance between the touches, in centimeters on screen
	/// (positive when they spread apart). Begins once the distance has changed by ScalingThreshold centimeters.
	/// </summary>
	public class Scale2DGesture : Gesture
	{
		public float ScalingThreshold = 0.5f;
		
		private float _deltaScale;
		private float _scaling;
		
		public float DeltaScale { get { return _deltaScale; } }
		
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
			
			_deltaScale = ((first.Position - second.Position).magnitude - (previousFirst - previousSecond).magnitude) / TouchManager.Instance.DotsPerCentimeter;
			
			if (State == GestureState.Possible)
			{
				_scaling += _deltaScale;
				if (Mathf.Abs(_scaling) >= ScalingThreshold)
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
			
			_deltaScale = 0f;
			_scaling = 0f;
		}
	}
}
