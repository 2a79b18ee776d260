// Stands in for the Unity engine's Input. Nothing touches this screen: no touches, and the mouse
// rests at the bottom left corner.
using System;

namespace UnityEngine
{
	public static class Input
	{
		public static int touchCount
		{
			get { return 0; }
		}

		public static Vector3 mousePosition
		{
			get { return Vector3.zero; }
		}

		public static Touch GetTouch(int index)
		{
			throw new ArgumentException("Index out of bounds.", "index");
		}
	}
}
