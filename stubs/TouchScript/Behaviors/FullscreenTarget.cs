// Stand-in for TouchScript.Behaviors.FullscreenTarget (TouchScript 3.x): makes its camera's layer take every touch, before (Foreground) or after (Background) the objects its ray hits.
using UnityEngine;

namespace TouchScript.Behaviors
{
    public class FullscreenTarget : MonoBehaviour
    {
        public enum TargetType
        {
            Foreground,
            Background
        }

        public TargetType Type = TargetType.Background;
    }
}
