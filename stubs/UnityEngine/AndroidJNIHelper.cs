// Stands in for the Unity engine's AndroidJNIHelper. There is no Java VM here: no method is found.
using System;

namespace UnityEngine
{
	public static class AndroidJNIHelper
	{
		public static IntPtr GetMethodID(IntPtr javaClass, string methodName, string signature)
		{
			return IntPtr.Zero;
		}
	}
}
