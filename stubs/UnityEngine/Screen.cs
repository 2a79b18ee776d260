// Stands in for the Unity engine's Screen: fixed values of a landscape phone screen.
namespace UnityEngine
{
	public static class Screen
	{
		public static int width
		{
			get { return 1136; }
		}

		public static int height
		{
			get { return 640; }
		}

		public static float dpi
		{
			get { return 326f; }
		}
	}
}
