// Stands in for the Unity engine's AndroidJNI: raw calls into the Java VM of an Android device.
// There is no VM here: attaching succeeds (0) and every lookup or call answers null.
using System;

namespace UnityEngine
{
	public static class AndroidJNI
	{
		public static int AttachCurrentThread()
		{
			return 0;
		}

		public static int DetachCurrentThread()
		{
			return 0;
		}

		public static IntPtr FindClass(string name)
		{
			return IntPtr.Zero;
		}

		public static IntPtr CallObjectMethod(IntPtr obj, IntPtr methodID, jvalue[] args)
		{
			return IntPtr.Zero;
		}

		public static string CallStringMethod(IntPtr obj, IntPtr methodID, jvalue[] args)
		{
			return null;
		}
	}
}
