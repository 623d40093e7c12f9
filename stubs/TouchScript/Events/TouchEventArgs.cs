// Stand-in for TouchScript.Events.TouchEventArgs (TouchScript 3.x): the touches of a TouchManager event.
using System;
using System.Collections.Generic;

namespace TouchScript.Events
{
    public class TouchEventArgs : EventArgs
    {
        public List<TouchPoint> TouchPoints { get; private set; }

        public TouchEventArgs(List<TouchPoint> touchPoints)
        {
            TouchPoints = touchPoints;
        }
    }
}
