// Stands in for the Unity engine's Input. Nothing touches this screen: no touches (fingers are fed to
// FingerGestures instead); the pointer is where the last fed finger was.
using System;

namespace UnityEngine
{
	public static class Input
	{
		public static int touchCount
		{
			get { return 0; }
		}

		/// <summary>
		/// Where the pointer last was, as a device reports the last touch: the point a finger was fed
		/// at last (FingerGestures.FeedFinger), the screen's centre before any.
		/// </summary>
		public static Vector3 mousePosition
		{
			get { return s_pointer ?? new Vector3(Screen.width / 2f, Screen.height / 2f, 0f); }
		}

		internal static Vector3? s_pointer;

		public static Touch GetTouch(int index)
		{
			throw new ArgumentException("Index out of bounds.", "index");
		}
	}
}
