// Stand-in for the Unity engine: the immediate-mode GUI. Nothing is drawn; each call of a frame is
// recorded as a GuiLine in Engine.Gui, and a button is pressed by that frame's tap. GUI
// coordinates have their origin at the top left, y down.
using System;

namespace UnityEngine
{
    public class GUIStyle
    {
        public string name = "";
        public int fontSize;
        public float fixedHeight;
    }

    public class GUISkin
    {
        public GUIStyle horizontalScrollbar = new GUIStyle { name = "horizontalscrollbar" };
        public GUIStyle horizontalScrollbarThumb = new GUIStyle { name = "horizontalscrollbarthumb" };
    }

    /// <summary>
    /// One GUI call of a frame, with its rect on the screen.
    /// </summary>
    public class GuiLine
    {
        public string Kind;
        public Texture Texture;
        public string Text;
        public GUIStyle Style;
        public Rect Rect;

        public override string ToString()
        {
            return Kind + (Texture == null ? "" : " " + Texture.name) + (string.IsNullOrEmpty(Text) ? "" : " \"" + Text + "\"")
                + (Style == null ? "" : " (" + Style.name + ")")
                + string.Format(" at {0:0},{1:0} {2:0}x{3:0}", Rect.x, Rect.y, Rect.width, Rect.height);
        }
    }

    public static class GUI
    {
        public static GUISkin skin = new GUISkin();
        static Rect? visible;
        static Vector2 offset;

        public static void DrawTexture(Rect position, Texture image)
        {
            Record("DrawTexture", position, image, null, null);
        }

        public static void Label(Rect position, string text, GUIStyle style)
        {
            Record("Label", position, null, text, style);
        }

        public static bool Button(Rect position, string text, GUIStyle style)
        {
            return Record("Button", position, null, text, style);
        }

        public static bool Button(Rect position, Texture image, GUIStyle style)
        {
            return Record("Button", position, image, null, style);
        }

        /// <summary>
        /// Shows viewRect through position, scrolled by scrollPosition; a drag inside it scrolls
        /// it, kept within the content. Until EndScrollView, rects are in the content's space.
        /// </summary>
        public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect)
        {
            Record("BeginScrollView", position, null, null, null);
            if (Engine.touch.HasValue && Engine.touch.Value.phase == TouchPhase.Moved && position.Contains(TapPoint()))
            {
                float end = Math.Max(0, viewRect.width - position.width);
                scrollPosition.x = Math.Clamp(scrollPosition.x - Engine.touch.Value.deltaPosition.x, 0, end);
            }
            visible = position;
            offset = new Vector2(position.x - viewRect.x - scrollPosition.x, position.y - viewRect.y - scrollPosition.y);
            return scrollPosition;
        }

        public static void EndScrollView()
        {
            visible = null;
            offset = new Vector2(0, 0);
        }

        static Vector2 TapPoint()
        {
            Vector2 point = Engine.touch.Value.position;
            return new Vector2(point.x, Screen.height - point.y);
        }

        /// <summary>
        /// Records the call and tells whether this frame's tap fell in its rect on the screen.
        /// </summary>
        static bool Record(string kind, Rect rect, Texture texture, string text, GUIStyle style)
        {
            Rect onScreen = new Rect(rect.x + offset.x, rect.y + offset.y, rect.width, rect.height);
            Engine.Gui.Add(new GuiLine { Kind = kind, Texture = texture, Text = text, Style = style, Rect = onScreen });
            return Engine.touch.HasValue && Engine.touch.Value.phase == TouchPhase.Began && onScreen.Contains(TapPoint())
                && (visible == null || visible.Value.Contains(TapPoint()));
        }
    }
}
