// Stand-in for UnityEngine.Input, Touch and TouchPhase (Unity 4): keys, axes, buttons, mouse and touches as the host sets them.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase
    {
        Began = 0,
        Moved = 1,
        Stationary = 2,
        Ended = 3,
        Canceled = 4
    }

    public struct Touch
    {
        internal int _fingerId;
        internal Vector2 _position;
        internal float _deltaTime;
        internal TouchPhase _phase;

        public int fingerId { get { return _fingerId; } }
        public Vector2 position { get { return _position; } }
        public float deltaTime { get { return _deltaTime; } }
        /// <summary>
        /// Always 1 in this stub, while Unity counts repeated taps at the same spot.
        /// </summary>
        public int tapCount { get { return 1; } }
        public TouchPhase phase { get { return _phase; } }
    }

    public static class Input
    {
        static readonly string[] _projectInputs = { "Horizontal", "Vertical", "Fire1", "Fire2", "Fire3", "Jump", "Mouse X", "Mouse Y", "Mouse ScrollWheel", "Submit", "Cancel", "Horizontal2", "Vertical2" };
        static readonly HashSet<string> _known = new HashSet<string>(_projectInputs);
        static readonly HashSet<KeyCode> _keys = new HashSet<KeyCode>(), _keysDown = new HashSet<KeyCode>(), _keysUp = new HashSet<KeyCode>();
        static readonly HashSet<string> _buttons = new HashSet<string>(), _buttonsDown = new HashSet<string>(), _buttonsUp = new HashSet<string>();
        static readonly Dictionary<string, float> _axes = new Dictionary<string, float>();
        static readonly List<Touch> _touches = new List<Touch>();
        static Vector3 _mousePosition;

        public static bool multiTouchEnabled { get; set; } = true;
        public static Vector3 mousePosition { get { return _mousePosition; } }

        public static bool GetKey(KeyCode key) { return _keys.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return _keysDown.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return _keysUp.Contains(key); }

        public static bool GetMouseButton(int button) { return GetKey(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonUp(int button) { return GetKeyUp(KeyCode.Mouse0 + button); }

        public static float GetAxis(string axisName)
        {
            float value;
            if (_axes.TryGetValue(axisName, out value))
            {
                return value;
            }
            if (!_known.Contains(axisName))
            {
                throw new UnityException("Input Axis " + axisName + " is not setup.\n To change the input settings use: Edit -> Project Settings -> Input");
            }
            return 0f;
        }

        public static bool GetButton(string buttonName) { return Button(buttonName, _buttons); }
        public static bool GetButtonDown(string buttonName) { return Button(buttonName, _buttonsDown); }
        public static bool GetButtonUp(string buttonName) { return Button(buttonName, _buttonsUp); }

        static bool Button(string buttonName, HashSet<string> set)
        {
            if (!_known.Contains(buttonName))
            {
                throw new UnityException("Input Button " + buttonName + " is not setup.\n To change the input settings use: Edit -> Project Settings -> Input");
            }
            return set.Contains(buttonName);
        }

        public static Touch[] touches { get { return _touches.ToArray(); } }
        public static int touchCount { get { return _touches.Count; } }
        public static Touch GetTouch(int index) { return _touches[index]; }

        internal static void SetKey(KeyCode key, bool down)
        {
            if (down && _keys.Add(key))
            {
                _keysDown.Add(key);
            }
            else if (!down && _keys.Remove(key))
            {
                _keysUp.Add(key);
            }
        }

        internal static void SetAxis(string name, float value)
        {
            _known.Add(name);
            _axes[name] = value;
        }

        internal static void SetButton(string name, bool down)
        {
            _known.Add(name);
            if (down && _buttons.Add(name))
            {
                _buttonsDown.Add(name);
            }
            else if (!down && _buttons.Remove(name))
            {
                _buttonsUp.Add(name);
            }
        }

        internal static void SetMouse(Vector3 position)
        {
            _mousePosition = position;
        }

        internal static void AddTouch(TouchPhase phase, int fingerId, Vector2 position)
        {
            // deltaTime is the frame's Time.deltaTime, whereas Unity gives the time since the
            // touch's position last changed.
            Touch touch = new Touch { _fingerId = fingerId, _position = position, _phase = phase, _deltaTime = Time.deltaTime };
            _touches.RemoveAll(t => t._fingerId == fingerId);
            _touches.Add(touch);
        }

        internal static void EndFrame()
        {
            _keysDown.Clear();
            _keysUp.Clear();
            _buttonsDown.Clear();
            _buttonsUp.Clear();
            // Touches are cleared at every frame end, so a held finger must be added again each
            // frame; Unity keeps reporting it as Moved or Stationary until it ends.
            _touches.Clear();
        }

        internal static void Reset()
        {
            EndFrame();
            _keys.Clear();
            _buttons.Clear();
            _axes.Clear();
            _known.Clear();
            _known.UnionWith(_projectInputs);
            _mousePosition = Vector3.zero;
            multiTouchEnabled = true;
        }
    }
}
