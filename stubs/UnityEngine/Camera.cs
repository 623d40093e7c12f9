// Stand-in for UnityEngine.Camera, CameraClearFlags, GUILayer and FlareLayer (Unity 4): real projection math, nothing rendered.
namespace UnityEngine
{
    public enum CameraClearFlags
    {
        Skybox = 1,
        Color = 2,
        SolidColor = 2,
        Depth = 3,
        Nothing = 4
    }

    public sealed class Camera : Behaviour
    {
        bool _customAspect;
        float _aspect;
        bool _customProjection;
        Matrix4x4 _projection;

        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public float depth { get; set; }
        public int cullingMask { get; set; } = -1;
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);

        public float fov
        {
            get { return fieldOfView; }
            set { fieldOfView = value; }
        }

        public Rect pixelRect
        {
            get { return new Rect(rect.x * Screen.width, rect.y * Screen.height, rect.width * Screen.width, rect.height * Screen.height); }
        }

        public float aspect
        {
            get { return _customAspect ? _aspect : pixelRect.height > 0f ? pixelRect.width / pixelRect.height : 1f; }
            set { _aspect = value; _customAspect = true; }
        }

        public Matrix4x4 projectionMatrix
        {
            get
            {
                if (_customProjection)
                {
                    return _projection;
                }
                if (orthographic)
                {
                    return Matrix4x4.Ortho(-orthographicSize * aspect, orthographicSize * aspect, -orthographicSize, orthographicSize, nearClipPlane, farClipPlane);
                }
                return Matrix4x4.Perspective(fieldOfView, aspect, nearClipPlane, farClipPlane);
            }
            set
            {
                _projection = value;
                _customProjection = true;
            }
        }

        public Matrix4x4 worldToCameraMatrix
        {
            get
            {
                Matrix4x4 m = Matrix4x4.TRS(transform.position, transform.rotation, Vector3.one).inverse;
                m.m20 = -m.m20;
                m.m21 = -m.m21;
                m.m22 = -m.m22;
                m.m23 = -m.m23;
                return m;
            }
        }

        public static Camera main
        {
            get
            {
                Camera first = null;
                foreach (Behaviour b in Engine.behaviours)
                {
                    Camera c = b as Camera;
                    if (c != null && !c._destroyed && c._enabledState)
                    {
                        if (c.gameObject.tag == "MainCamera")
                        {
                            return c;
                        }
                        // When no enabled camera is tagged MainCamera, this stub falls back to the
                        // first enabled camera of any tag, whereas Unity's Camera.main then gives
                        // null.
                        first = first ?? c;
                    }
                }
                return first;
            }
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 view = worldToCameraMatrix.MultiplyPoint3x4(position);
            Vector3 ndc = projectionMatrix.MultiplyPoint(view);
            return new Vector3((ndc.x + 1f) * 0.5f, (ndc.y + 1f) * 0.5f, -view.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = WorldToViewportPoint(position);
            Rect r = pixelRect;
            return new Vector3(r.x + v.x * r.width, r.y + v.y * r.height, v.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            Matrix4x4 inverse = projectionMatrix.inverse;
            Vector3 near = inverse.MultiplyPoint(new Vector3(position.x * 2f - 1f, position.y * 2f - 1f, -1f));
            Vector3 far = inverse.MultiplyPoint(new Vector3(position.x * 2f - 1f, position.y * 2f - 1f, 1f));
            float t = far.z == near.z ? 0f : (-position.z - near.z) / (far.z - near.z);
            return worldToCameraMatrix.inverse.MultiplyPoint3x4(near + (far - near) * t);
        }

        public Ray ViewportPointToRay(Vector3 position)
        {
            Vector3 near = ViewportToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
            Vector3 far = ViewportToWorldPoint(new Vector3(position.x, position.y, farClipPlane));
            return new Ray(near, far - near);
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            return ViewportPointToRay(ScreenToViewport(position));
        }

        Vector3 ScreenToViewport(Vector3 position)
        {
            Rect r = pixelRect;
            return new Vector3((position.x - r.x) / r.width, (position.y - r.y) / r.height, position.z);
        }
    }

    public sealed class GUILayer : Behaviour
    {
    }

    public sealed class FlareLayer : Behaviour
    {
    }
}
