// Stand-in for TouchScript.Gestures.TapGesture (TouchScript 3.x): recognized when the touches are lifted within TimeLimit seconds, having moved less than DistanceLimit centimeters.
using System.Collections.Generic;
using UnityEngine;

namespace TouchScript.Gestures
{
    public class TapGesture : Gesture
    {
        public float TimeLimit = float.PositiveInfinity;
        public float DistanceLimit = float.PositiveInfinity;

        private float startTime;
        private Vector2 totalMovement;

        protected override void touchesBegan(IList<TouchPoint> touches)
        {
            if (activeTouches.Count == touches.Count)
            {
                startTime = Time.time;
                totalMovement = Vector2.zero;
            }
        }

        protected override void touchesMoved(IList<TouchPoint> touches)
        {
            foreach (TouchPoint touch in touches)
            {
                totalMovement += (touch.Position - touch.PreviousPosition) / activeTouches.Count;
            }
            if (totalMovement.magnitude / TouchManager.Instance.DotsPerCentimeter >= DistanceLimit)
            {
                setState(GestureState.Failed);
            }
        }

        protected override void touchesEnded(IList<TouchPoint> touches)
        {
            if (activeTouches.Count == 0)
            {
                setState(Time.time - startTime > TimeLimit ? GestureState.Failed : GestureState.Recognized);
            }
        }
    }
}
