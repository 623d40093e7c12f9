// Stand-in for TouchScript.Gestures.Gesture (TouchScript 3.x): base of the gestures; holds the touches given by the TouchManager, runs the state machine, and lets a gesture that begins fail the unfriendly ones sharing its touches.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using TouchScript.Events;
using UnityEngine;

namespace TouchScript.Gestures
{
    public abstract class Gesture : MonoBehaviour
    {
        public enum GestureState
        {
            Possible,
            Began,
            Changed,
            Ended,
            Cancelled,
            Failed,
            Recognized = Ended
        }

        public event EventHandler<GestureStateChangeEventArgs> StateChanged;

        public GestureState State { get { return state; } }
        public ReadOnlyCollection<TouchPoint> ActiveTouches { get { return activeTouches.AsReadOnly(); } }

        public virtual Vector2 ScreenPosition
        {
            get
            {
                if (activeTouches.Count == 0)
                {
                    return new Vector2(float.NaN, float.NaN);
                }
                Vector2 sum = Vector2.zero;
                foreach (TouchPoint touch in activeTouches)
                {
                    sum += touch.Position;
                }
                return sum / activeTouches.Count;
            }
        }

        protected List<TouchPoint> activeTouches = new List<TouchPoint>();

        private GestureState state = GestureState.Possible;
        private GestureState previousState = GestureState.Possible;
        private readonly List<Gesture> friendlyGestures = new List<Gesture>();
        private readonly List<TouchPoint> touchesSeen = new List<TouchPoint>();

        public void AddFriendlyGesture(Gesture gesture)
        {
            if (gesture == null || gesture == this || friendlyGestures.Contains(gesture))
            {
                return;
            }
            friendlyGestures.Add(gesture);
            gesture.AddFriendlyGesture(this);
        }

        protected virtual void touchesBegan(IList<TouchPoint> touches) { }
        protected virtual void touchesMoved(IList<TouchPoint> touches) { }
        protected virtual void touchesEnded(IList<TouchPoint> touches) { }

        protected virtual void touchesCancelled(IList<TouchPoint> touches)
        {
            if (activeTouches.Count == 0)
            {
                setState(state == GestureState.Possible ? GestureState.Failed : GestureState.Cancelled);
            }
        }

        protected virtual void reset() { }

        protected virtual void OnDisable()
        {
            if (state == GestureState.Began || state == GestureState.Changed)
            {
                setState(GestureState.Cancelled);
            }
            activeTouches.Clear();
            resetIfDone();
        }

        protected bool setState(GestureState value)
        {
            bool allowed;
            switch (value)
            {
                case GestureState.Possible:
                    allowed = state == GestureState.Ended || state == GestureState.Failed || state == GestureState.Cancelled;
                    break;
                case GestureState.Began:
                case GestureState.Failed:
                    allowed = state == GestureState.Possible;
                    break;
                case GestureState.Changed:
                    allowed = state == GestureState.Began || state == GestureState.Changed;
                    break;
                case GestureState.Ended:
                    allowed = state != GestureState.Ended && state != GestureState.Failed && state != GestureState.Cancelled;
                    break;
                default:
                    allowed = state == GestureState.Began || state == GestureState.Changed;
                    break;
            }
            if (!allowed)
            {
                return false;
            }

            if (state == GestureState.Possible && (value == GestureState.Began || value == GestureState.Ended))
            {
                List<Gesture> others = sharingGestures();
                foreach (Gesture other in others)
                {
                    if ((other.state == GestureState.Began || other.state == GestureState.Changed) && other.canPrevent(this))
                    {
                        value = GestureState.Failed;
                        break;
                    }
                }
                if (value != GestureState.Failed)
                {
                    foreach (Gesture other in others)
                    {
                        if (other.state == GestureState.Possible && canPrevent(other))
                        {
                            other.setState(GestureState.Failed);
                        }
                    }
                }
            }

            previousState = state;
            state = value;
            if (StateChanged != null)
            {
                StateChanged(this, new GestureStateChangeEventArgs(state, previousState));
            }
            return value != GestureState.Failed;
        }

        internal virtual bool CanPreventGesture(Gesture gesture) { return true; }
        internal virtual bool CanBePreventedByGesture(Gesture gesture) { return true; }

        internal void touchBegan(TouchPoint touch)
        {
            activeTouches.Add(touch);
            touchesSeen.Add(touch);
            if (isLive())
            {
                touchesBegan(new List<TouchPoint> { touch });
            }
        }

        internal void touchMoved(TouchPoint touch)
        {
            if (enabled && activeTouches.Contains(touch) && isLive())
            {
                touchesMoved(new List<TouchPoint> { touch });
            }
        }

        internal void touchEnded(TouchPoint touch, bool cancelled)
        {
            if (!activeTouches.Remove(touch))
            {
                return;
            }
            if (isLive())
            {
                if (cancelled)
                {
                    touchesCancelled(new List<TouchPoint> { touch });
                }
                else
                {
                    touchesEnded(new List<TouchPoint> { touch });
                }
            }
            if (activeTouches.Count == 0)
            {
                resetIfDone();
            }
        }

        private bool isLive()
        {
            return state == GestureState.Possible || state == GestureState.Began || state == GestureState.Changed;
        }

        private void resetIfDone()
        {
            if (state == GestureState.Began || state == GestureState.Changed)
            {
                return;
            }
            reset();
            touchesSeen.Clear();
            setState(GestureState.Possible);
        }

        private bool canPrevent(Gesture other)
        {
            return !friendlyGestures.Contains(other) && CanPreventGesture(other) && other.CanBePreventedByGesture(this);
        }

        private List<Gesture> sharingGestures()
        {
            List<Gesture> others = new List<Gesture>();
            foreach (TouchPoint touch in touchesSeen)
            {
                foreach (Gesture gesture in touch.gestures)
                {
                    if (gesture != null && gesture != this && gesture.activeTouches.Contains(touch) && !others.Contains(gesture))
                    {
                        others.Add(gesture);
                    }
                }
            }
            return others;
        }
    }
}
