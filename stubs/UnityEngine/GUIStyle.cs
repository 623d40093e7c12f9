// Stand-in for UnityEngine.GUIStyle, GUIStyleState and GUIContent (Unity 4 IMGUI): style values kept, text size estimated with a fixed-width font.
using System;

namespace UnityEngine
{
    [Serializable]
    public class GUIStyleState
    {
        public Texture2D background { get; set; }
        public Color textColor { get; set; } = Color.black;
    }

    [Serializable]
    public class GUIStyle
    {
        const float charWidth = 7;
        const float lineHeight = 16;

        public GUIStyleState normal { get; set; } = new GUIStyleState();
        public GUIStyleState hover { get; set; } = new GUIStyleState();
        public GUIStyleState active { get; set; } = new GUIStyleState();
        public float fixedWidth { get; set; }
        public float fixedHeight { get; set; }

        public GUIStyle()
        {
        }

        public GUIStyle(GUIStyle other)
        {
            normal = Copy(other.normal);
            hover = Copy(other.hover);
            active = Copy(other.active);
            fixedWidth = other.fixedWidth;
            fixedHeight = other.fixedHeight;
        }

        static GUIStyleState Copy(GUIStyleState state)
        {
            return new GUIStyleState { background = state.background, textColor = state.textColor };
        }

        /// <summary>
        /// Size comes from a fixed-width estimate, 7 per character of the longest line and 16 per
        /// line, so "ab\ncde" gives 21 by 32; Unity measures with the style's font, padding and
        /// margins.
        /// </summary>
        public Vector2 CalcSize(GUIContent content)
        {
            string[] lines = (content.text ?? "").Split('\n');
            int longest = 0;
            foreach (string line in lines)
            {
                longest = Math.Max(longest, line.Length);
            }
            return new Vector2(fixedWidth != 0 ? fixedWidth : longest * charWidth, fixedHeight != 0 ? fixedHeight : lines.Length * lineHeight);
        }
    }

    public class GUIContent
    {
        public string text { get; set; }

        public GUIContent(string text)
        {
            this.text = text;
        }
    }
}
