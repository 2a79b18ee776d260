// Stands in for the Unity engine's jvalue: one argument of a raw Java call (see AndroidJNI).
using System;

namespace UnityEngine
{
	public struct jvalue
	{
		public IntPtr l;
	}
}
