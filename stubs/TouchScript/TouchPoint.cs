// Stand-in for TouchScript.TouchPoint (TouchScript 3.x): one finger on the screen, in pixels from the bottom-left corner.
using System.Collections.Generic;
using TouchScript.Gestures;
using UnityEngine;

namespace TouchScript
{
    public class TouchPoint
    {
        public int Id { get; private set; }
        public Vector2 Position { get; internal set; }
        public Vector2 PreviousPosition { get; internal set; }

        internal readonly List<Gesture> gestures = new List<Gesture>();

        internal TouchPoint(int id, Vector2 position)
        {
            Id = id;
            Position = PreviousPosition = position;
        }
    }
}
