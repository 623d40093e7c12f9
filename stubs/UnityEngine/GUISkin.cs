// Stand-in for UnityEngine.GUISkin (Unity 4 IMGUI): the default skin's styles, found by name.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class GUISkin
    {
        readonly Dictionary<string, GUIStyle> _styles = new Dictionary<string, GUIStyle>(StringComparer.OrdinalIgnoreCase);

        public GUISkin()
        {
            // Only these nine styles exist, all blank apart from the scrollbar sizes; Unity's
            // default skin holds more, such as horizontalslider.
            foreach (string styleName in new[] { "box", "button", "toggle", "label", "textfield", "textarea", "window", "horizontalscrollbar", "verticalscrollbar" })
            {
                _styles[styleName] = new GUIStyle();
            }
            horizontalScrollbar.fixedHeight = 15;
            verticalScrollbar.fixedWidth = 15;
        }

        public GUIStyle horizontalScrollbar { get { return _styles["horizontalscrollbar"]; } }
        public GUIStyle verticalScrollbar { get { return _styles["verticalscrollbar"]; } }

        public GUIStyle GetStyle(string styleName)
        {
            GUIStyle style;
            if (_styles.TryGetValue(styleName, out style))
            {
                return style;
            }
            Debug.LogWarning("Unable to find style '" + styleName + "' in skin");
            return new GUIStyle();
        }
    }
}
