// Stand-in for the Unity engine's immediate-mode GUI: it draws nothing, keeps each control's text
// for the frame so the host can show the screen, and answers the frame's click.
using System;

namespace UnityEngine {
    public struct Rect {
        public float x, y, width, height;

        public Rect(float x, float y, float width, float height) {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }
    }

    public class GUIStyleState {
        public Color textColor;
    }

    public class GUIStyle {
        public int fontSize;
        public GUIStyleState normal = new GUIStyleState();
    }

    public class GUISkin : Object {
        public GUIStyle label = new GUIStyle();
    }

    public class GUIText : Component {}

    public static class GUI {
        public delegate void WindowFunction(int id);

        public static readonly GUISkin defaultSkin = new GUISkin();
        public static GUISkin skin = defaultSkin;
        // the top left corner that rects are relative to: the screen's, or a window's
        private static float originX, originY;

        // where the frame's click falls inside the rect, from 0 to 1 across it; null when it misses
        private static float? Hit(Rect rect) {
            if (Engine.click is Vector3 click) {
                float x = click.x - originX - rect.x, y = click.y - originY - rect.y;
                if (x >= 0 && x < rect.width && y >= 0 && y < rect.height) {
                    return x / rect.width;
                }
            }
            return null;
        }

        public static void Label(Rect position, string text) {
            Engine.texts.Add(text);
        }

        /// <summary>
        /// The style is ignored here, while Unity draws the text in it.
        /// </summary>
        public static void Label(Rect position, string text, GUIStyle style) {
            Label(position, text);
        }

        public static float HorizontalSlider(Rect position, float value, float leftValue, float rightValue) {
            if (Hit(position) is float across) {
                value = leftValue + (rightValue - leftValue) * across;
            }
            Engine.texts.Add("<" + Math.Round(value, 2) + ">");
            return value;
        }

        public static bool Button(Rect position, string text) {
            Engine.texts.Add("[" + text + "]");
            return Hit(position) != null;
        }

        public static Rect Window(int id, Rect clientRect, WindowFunction func, string text) {
            Label(clientRect, text);
            (originX, originY) = (clientRect.x, clientRect.y);
            func(id);
            (originX, originY) = (0, 0);
            return clientRect;
        }
    }
}
