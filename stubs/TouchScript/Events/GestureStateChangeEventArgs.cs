// Stand-in for TouchScript.Events.GestureStateChangeEventArgs (TouchScript 3.x): a gesture's new and previous state.
using System;
using TouchScript.Gestures;

namespace TouchScript.Events
{
    public class GestureStateChangeEventArgs : EventArgs
    {
        public Gesture.GestureState State { get; private set; }
        public Gesture.GestureState PreviousState { get; private set; }

        public GestureStateChangeEventArgs(Gesture.GestureState state, Gesture.GestureState previousState)
        {
            State = state;
            PreviousState = previousState;
        }
    }
}
