// Stand-in for the Unity engine's immediate-mode GUI (GUI, GUILayout, GUIStyle, GUIContent): nothing is drawn and nothing is clicked, for running the game's code outside Unity.
namespace UnityEngine
{
    public static class GUI
    {
        public static bool Button(Rect position, string text)
        {
            return false;
        }

        public static void Label(Rect position, string text)
        {
        }
    }

    public static class GUILayout
    {
        public static void Label(string text)
        {
        }
    }

    public class GUIContent
    {
        public GUIContent(string text)
        {
            this.text = text;
        }

        public string text { get; set; }
    }

    public class GUIStyle
    {
        public Font font { get; set; }
        public int fontSize { get; set; }
        public FontStyle fontStyle { get; set; }

        // No font is loaded: a character is taken as 0.6 of the font size wide and a line as 1.2 high
        // (size 0 is the default size, 13).
        public Vector2 CalcSize(GUIContent content)
        {
            float size = fontSize > 0 ? fontSize : 13f;
            string text = content.text ?? string.Empty;
            return new Vector2(text.Length * size * 0.6f, size * 1.2f);
        }
    }
}
