// Stands in for the Unity engine's GUISkin: the styles of the immediate-mode GUI.
namespace UnityEngine
{
	public class GUISkin : Object
	{
		internal GUISkin()
		{
			box = new GUIStyle();
		}

		public GUIStyle box { get; set; }
	}
}
