using System;
using System.Globalization;

namespace Wellezo.Core.Platform
{
	/// <summary>
	/// A default implementation of DeviceInfo API
	/// </summary>
	public sealed class DeviceInfoDefault : DeviceInfoBase
	{
		/// <summary>
		/// Created once per instance and never stored, so a new instance or restart gives a
		/// different ID.
		/// </summary>
		private string deviceUniqueIdentifier;

		/// <summary>
		/// The path where sandboxed files are stored
		/// </summary>
		public override string PersistentDataPath { get { return string.Empty; } }

		/// <summary>
		/// Indicates if the user has allowed the application to use remote notifications
		/// </summary>
		public override TriState AreRemoteNotificationsEnabled
		{
			get { return TriState.Unknown; }
		}

		/// <summary>
		/// Returns precise information about allowed notification modes on Android.
		/// </summary>
		public override TriState AreNotificationsDisplayed
		{
			get { return TriState.Unknown; }
		}

		/// <summary>
		/// The provider of connectivity in this location.
		/// </summary>
		public override string CarrierName { get { return DeviceInfo.UnknownValue; } }

		/// <summary>
		/// The connection type reported by the OS.
		/// </summary>
		public override string ConnectionType { get { return DeviceInfo.UnknownValue; } }

		/// <summary>
		/// The user's preference for ad tracking on this device.
		/// </summary>
		public override TriState IsAdTrackingEnabled { get { return TriState.Unknown; } }

		public override string AndroidId { get { return DeviceInfo.UnknownValue; } }

		public override string GoogleAdvertisingId { get { return DeviceInfo.UnknownValue; } }

		/// <summary>
		/// The locale code in the form of "language[-country]"
		/// </summary>
		public override string LocaleCode
		{
			get
			{
				var cultureName = CultureInfo.CurrentCulture.Name;
				// The invariant culture has an empty Name, and in that case "en-US" is returned.
				return string.IsNullOrEmpty(cultureName) ? "en-US" : cultureName;
			}
		}

		
		/// <summary>
		/// Indicates if the device is a phone or a tablet
		/// </summary>
		public override FormFactor FormFactor
		{
			get { return FormFactor.Unknown; }
		}
		
		/// <summary>
		/// Variable determined in the same way as CSGameApplication.isAmazonDevice
		/// </summary>
		public override ClientId ClientId
		{
			// This goes through DeviceInfo, so OverrideIsTablet and the cache apply; with this
			// provider alone FormFactor is Unknown, which maps to AndroidPhone.
			get { return DeviceInfo.FormFactor == FormFactor.Tablet ? ClientId.AndroidTablet : ClientId.AndroidPhone; }
		}
		
		/// <summary>
		/// Name and version of the operating system.
		/// </summary>
		public override string OperatingSystem
		{
			get { return DeviceInfo.UnknownValue; }
		}

		/// <summary>
		/// Indicates if this is a mobile, Facebook, or PC client
		/// </summary>
		public override Platform Platform
		{
			// Always Android here, even on Amazon hardware, since this provider knows no
			// manufacturer.
			get { return Platform.Android; }
		}

		/// <summary>
		/// The device manufacturer
		/// </summary>
		public override string Manufacturer
		{
			get { return DeviceInfo.UnknownValue; }
		}
		
		/// <summary>
		/// The device model and brand (if applicable).
		/// </summary>
		public override string DeviceModel
		{
			get { return DeviceInfo.UnknownValue; }
		}

		/// <summary>
		/// Unique ID for the device.  May not have a meaningful value on platforms with popular modifications like jailbreaking
		/// </summary>
		public override string DeviceUniqueIdentifier
		{
			get
			{
				if (deviceUniqueIdentifier == null)
					deviceUniqueIdentifier = Guid.NewGuid().ToString();
				return deviceUniqueIdentifier;
			}
		}

		/// <summary>
		/// The user assigned name for the device
		/// </summary>
		public override string DeviceName
		{
			get { return DeviceInfo.UnknownValue; }
		}

		/// <summary>
		/// The total memory on the device in megabytes (for Android and Windows)
		/// </summary>
		public override double DeviceMemoryMB { get { return 0.0; } }

		/// <summary>
		/// The amount of memory currently consumed by the application in megabytes (for Android and Windows)
		/// </summary>
		public override double CurrentMemoryMB { get { return 0.0; } }
	}
}
