// Stands in for the Unity engine's SystemInfo: fixed values describing the device.
namespace UnityEngine
{
	public static class SystemInfo
	{
		public static bool supportsImageEffects
		{
			get { return true; }
		}

		public static string graphicsDeviceName
		{
			get { return "Stand-in graphics device"; }
		}

		public static int systemMemorySize
		{
			get { return 2048; }
		}

		public static string operatingSystem
		{
			get { return System.Environment.OSVersion.ToString(); }
		}

		/// <summary>This machine's own identifier: a hash of its name, the same on every run.</summary>
		public static string deviceUniqueIdentifier
		{
			get
			{
				byte[] hash = System.Security.Cryptography.SHA1.HashData(System.Text.Encoding.UTF8.GetBytes(System.Environment.MachineName));
				return System.Convert.ToHexString(hash).ToLowerInvariant();
			}
		}

		public static string deviceModel
		{
			get { return "Stand-in device"; }
		}
	}
}
