// Stand-in for TouchScript.Gestures.ReleaseGesture (TouchScript 3.x): recognized when the last touch is lifted; neither prevents nor is prevented by other gestures.
using System.Collections.Generic;

namespace TouchScript.Gestures
{
    public class ReleaseGesture : Gesture
    {
        protected override void touchesEnded(IList<TouchPoint> touches)
        {
            if (activeTouches.Count == 0)
            {
                setState(GestureState.Recognized);
            }
        }

        internal override bool CanPreventGesture(Gesture gesture) { return false; }
        internal override bool CanBePreventedByGesture(Gesture gesture) { return false; }
    }
}
