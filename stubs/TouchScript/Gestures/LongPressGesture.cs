// Stand-in for TouchScript.Gestures.LongPressGesture (TouchScript 3.x): recognized when the touches stay TimeToPress seconds, moving less than DistanceLimit centimeters.
using System.Collections.Generic;
using UnityEngine;

namespace TouchScript.Gestures
{
    public class LongPressGesture : Gesture
    {
        public float TimeToPress = 1f;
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
                setState(GestureState.Failed);
            }
        }

        private void Update()
        {
            if (State == GestureState.Possible && activeTouches.Count > 0 && Time.time - startTime >= TimeToPress)
            {
                setState(GestureState.Recognized);
            }
        }
    }
}
