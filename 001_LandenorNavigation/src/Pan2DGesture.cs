using System.Collections.Generic;
using UnityEngine;
using TouchScript;
using TouchScript.Gestures;

namespace Landenor.Navigation
{
	/// <summary>
	/// One finger pan gesture: DeltaPosition is the move of the finger since the last change, in centimeters on screen.
	/// Begins once the finger has moved MovementThreshold centimeters; two fingers are left to the scale and rotate gestures.
	/// </summary>
	public class Pan2DGesture : Gesture
	{
		private const float MovementThreshold = 0.5f;
		
		private Vector2 _deltaPosition;
		private Vector2 _movement;
		
		public Vector2 DeltaPosition { get { return _deltaPosition; } }
		
		protected override void touchesMoved(IList<TouchPoint> touches)
		{
			base.touchesMoved(touches);
			
			if (activeTouches.Count != 1)
			{
				return;
			}
			
			_deltaPosition = (activeTouches[0].Position - activeTouches[0].PreviousPosition) / TouchManager.Instance.DotsPerCentimeter;
			
			if (State == GestureState.Possible)
			{
				_movement += _deltaPosition;
				if (_movement.magnitude >= MovementThreshold)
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
			
			if (activeTouches.Count == 0)
			{
				setState((State == GestureState.Possible) ? GestureState.Failed : GestureState.Ended);
			}
		}
		
		protected override void reset()
		{
			base.reset();
			
			_deltaPosition = Vector2.zero;
			_movement = Vector2.zero;
		}
	}
}
