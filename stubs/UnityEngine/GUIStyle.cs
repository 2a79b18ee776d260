// Stands in for the Unity engine's GUIStyle: how immediate-mode GUI text looks (held, not drawn).
namespace UnityEngine
{
	public class GUIStyle
	{
		internal GUIStyle()
		{
			normal = new GUIStyleState();
		}

		public GUIStyle(GUIStyle other)
		{
			normal = new GUIStyleState();
			normal.textColor = other.normal.textColor;
			fontSize = other.fontSize;
		}

		public GUIStyleState normal { get; set; }

		public int fontSize { get; set; }
	}
}
