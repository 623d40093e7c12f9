// Stand-in for UnityEngine.GUI (Unity 4 IMGUI): nothing is drawn; each control is recorded through Host.Draw in screen coordinates.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class GUI
    {
        public delegate void WindowFunction(int id);

        static GUISkin _skin;
        static GUISkin _defaultSkin;
        static readonly Stack<Vector2> _origins = new Stack<Vector2>();
        static Vector2 _origin;
        static int _frame;

        public static Color color { get; set; } = Color.white;

        public static GUISkin skin
        {
            get { return _skin ?? (_defaultSkin ?? (_defaultSkin = new GUISkin())); }
            set { _skin = value; }
        }

        static Rect Place(Rect position)
        {
            if (_frame != Time.frameCount)
            {
                _frame = Time.frameCount;
                _origins.Clear();
                _origin = Vector2.zero;
            }
            return new Rect(_origin.x + position.x, _origin.y + position.y, position.width, position.height);
        }

        static void Push(Vector2 origin)
        {
            _origins.Push(_origin);
            _origin = origin;
        }

        static void Pop()
        {
            if (_origins.Count > 0)
            {
                _origin = _origins.Pop();
            }
        }

        public static void Label(Rect position, string text)
        {
            Host.Draw("Label", Place(position), text);
        }

        /// <summary>
        /// The style argument is ignored, so a styled label is recorded like a plain one; Unity
        /// draws it with the given style.
        /// </summary>
        public static void Label(Rect position, string text, GUIStyle style)
        {
            Host.Draw("Label", Place(position), text);
        }

        public static void Box(Rect position, string text)
        {
            Host.Draw("Box", Place(position), text);
        }

        public static bool Button(Rect position, string text)
        {
            return Host.Draw("Button", Place(position), text);
        }

        public static bool Toggle(Rect position, bool value, string text)
        {
            return Host.Draw("Toggle", Place(position), text) ? !value : value;
        }

        /// <summary>
        /// The style is ignored and the text comes back exactly as passed, whereas Unity returns
        /// the text after the user's edits.
        /// </summary>
        public static string TextArea(Rect position, string text, GUIStyle style)
        {
            Host.Draw("TextArea", Place(position), text);
            return text;
        }

        public static void DrawTexture(Rect position, Texture image)
        {
            if (image == null)
            {
                Debug.LogWarning("null texture passed to GUI.DrawTexture");
                return;
            }
            Host.Draw("DrawTexture", Place(position), image.name);
        }

        public static void BeginGroup(Rect position)
        {
            Rect placed = Place(position);
            Push(new Vector2(placed.x, placed.y));
        }

        public static void EndGroup()
        {
            Pop();
        }

        public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect)
        {
            Rect placed = Place(position);
            scrollPosition.x = Mathf.Clamp(scrollPosition.x, 0, Mathf.Max(0, viewRect.width - position.width));
            scrollPosition.y = Mathf.Clamp(scrollPosition.y, 0, Mathf.Max(0, viewRect.height - position.height));
            Push(new Vector2(placed.x - scrollPosition.x, placed.y - scrollPosition.y));
            return scrollPosition;
        }

        public static void EndScrollView()
        {
            Pop();
        }

        public static Rect Window(int id, Rect clientRect, WindowFunction func, string text)
        {
            Place(clientRect);
            Host.Draw("Window", clientRect, text);
            Push(new Vector2(clientRect.x, clientRect.y));
            // The window function runs at once, inside this call, while Unity queues window
            // functions and runs them later in the OnGUI pass.
            func(id);
            Pop();
            return clientRect;
        }
    }
}
