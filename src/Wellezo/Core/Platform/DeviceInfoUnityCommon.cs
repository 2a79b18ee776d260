using System;
using UnityEngine;

namespace Wellezo.Core.Platform
{
	/// <summary>
	/// Common elements for mobile devices.
	/// </summary>
	public abstract class DeviceInfoUnityCommon : DeviceInfoBase
	{
		/// <summary>
		/// The path where sandboxed files are stored
		/// </summary>
		public override string PersistentDataPath { get { return UnityEngine.Application.persistentDataPath; } }

		#region Device Unique Identifier

		/// <summary>
		/// The UUID key for storing the device identifier locally.
		/// </summary>
		protected const string deviceIdKey = "Wellezo_Core_Platform_DeviceUniqueIdentifier";

		/// <summary>
		/// Unique ID for the device.  A new GUID is generated on first use and stored locally for later calls.
		/// </summary>
		public override string DeviceUniqueIdentifier
		{
			get
			{
				// Once stored, the ID lasts across launches until the PlayerPrefs are cleared.
				if (PlayerPrefs.HasKey(deviceIdKey))
					return PlayerPrefs.GetString(deviceIdKey);

				var deviceId = Guid.NewGuid().ToString();
				PlayerPrefs.SetString(deviceIdKey, deviceId);
				// Saved straight away so the ID survives a crash before Unity's own save would
				// run.
				PlayerPrefs.Save();
				return deviceId;
			}
		}

		#endregion
	}
}
