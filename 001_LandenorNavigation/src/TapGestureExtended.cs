using System.Collections.Generic;
using UnityEngine;
using TouchScript;
using TouchScript.Gestures;

namespace Landenor.Navigation
{
	/// <summary>
	/// Tap gesture that keeps the screen position of the tap once its touches are lifted (read when the gesture is recognized).
	/// </summary>
	public class TapGestureExtended : TapGesture
	{
		private Vector2 _tapPosition;
		
		public override Vector2 ScreenPosition
		{
			get { return (activeTouches.Count != 0) ? base.ScreenPosition : _tapPosition; }
		}
		
		protected override void touchesEnded(IList<TouchPoint> touches)
		{
			if (activeTouches.Count == 0)
			{
				_tapPosition = touches[0].Position;
			}
			
			base.touchesEnded(touches);
		}
	}
}
