// Stands in for the Unity engine's Screen: a landscape phone screen of fixed size and density,
// resized only by SetResolution.
namespace UnityEngine
{
	public static class Screen
	{
		static int s_width = 1136;
		static int s_height = 640;
		static bool s_fullScreen;

		public static int width
		{
			get { return s_width; }
		}

		public static int height
		{
			get { return s_height; }
		}

		public static float dpi
		{
			get { return 326f; }
		}

		public static void SetResolution(int width, int height, bool fullscreen)
		{
			s_width = width;
			s_height = height;
			s_fullScreen = fullscreen;
		}
	}
}
