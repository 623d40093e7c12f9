// Stand-in for TouchScript.Layers.CameraLayer (TouchScript 3.x): casts a ray from its camera through the touch; a FullscreenTarget on the camera takes the touch otherwise.
using TouchScript.Behaviors;
using UnityEngine;

namespace TouchScript.Layers
{
    public class CameraLayer : TouchLayer
    {
        internal override Transform Hit(Vector2 position)
        {
            FullscreenTarget fullscreen = GetComponent<FullscreenTarget>();
            if (fullscreen != null && fullscreen.enabled && fullscreen.Type == FullscreenTarget.TargetType.Foreground)
            {
                return transform;
            }

            Camera cam = GetComponent<Camera>();
            RaycastHit hit;
            if (cam != null && Physics.Raycast(cam.ScreenPointToRay(position), out hit, float.PositiveInfinity, -1))
            {
                return hit.collider.transform;
            }

            return (fullscreen != null && fullscreen.enabled) ? transform : null;
        }
    }
}
