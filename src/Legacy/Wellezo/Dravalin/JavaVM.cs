using UnityEngine;

namespace Legacy.Wellezo.Dravalin
{
	/// <summary>
	/// The Java VM that Android calls go through.
	/// </summary>
	public static class JavaVM
	{
		/// <summary>
		/// Attaches the calling thread to the VM so it may make Java calls.
		/// </summary>
		public static void AttachCurrentThread()
		{
			AndroidJNI.AttachCurrentThread();
		}
	}
}
