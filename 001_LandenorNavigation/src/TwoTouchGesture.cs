using System.Collections.Generic;
using UnityEngine;
using TouchScript;
using TouchScript.Gestures;

namespace Landenor.Navigation
{
	/// <summary>
	/// Base of the two touches gestures: each move gives a signed delta between the touches' previous and new positions.
	/// Begins once the deltas add up to the threshold, ends when a touch is lifted.
	/// </summary>
	public abstract class TwoTouchGesture : Gesture
	{
		protected float _delta;
		private float _total;
		
		protected abstract float threshold { get; }
		
		protected abstract float GetDelta(Vector2 previousFirst, Vector2 previousSecond, Vector2 first, Vector2 second);
		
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
			
			_delta = GetDelta(previousFirst, previousSecond, first.Position, second.Position);
			
			if (State == GestureState.Possible)
			{
				_total += _delta;
				if (Mathf.Abs(_total) >= threshold)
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
			
			_delta = 0f;
			_total = 0f;
		}
	}
}
