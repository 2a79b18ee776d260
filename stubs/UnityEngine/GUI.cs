// Stands in for the Unity engine's immediate-mode GUI. Nothing is drawn here: the calls hold
// their settings and draw nothing.
namespace UnityEngine
{
	public static class GUI
	{
		static readonly GUISkin s_skin = new GUISkin();

		public static int depth { get; set; }

		public static GUISkin skin
		{
			get { return s_skin; }
		}

		public static void Label(Rect position, GUIContent content, GUIStyle style)
		{
		}

		public static void Box(Rect position, string text, GUIStyle style)
		{
		}

		public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode)
		{
		}
	}
}
