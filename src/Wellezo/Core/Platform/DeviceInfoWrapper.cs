namespace Wellezo.Core.Platform
{
	/// <summary>
	/// A base for decorators: each member forwards to the wrapped provider, so a subclass overrides
	/// only the members it wants to change.
	/// </summary>
	public abstract class DeviceInfoWrapper : DeviceInfoBase
	{
		private readonly DeviceInfoBase wrappedInstance;

		public DeviceInfoWrapper(DeviceInfoBase wrappedInstance)
		{
			// Not checked for null; a null instance fails only when a member is first read.
			this.wrappedInstance = wrappedInstance;
		}

		/// <summary>
		/// The path where sandboxed files are stored
		/// </summary>
		public override string PersistentDataPath
		{
			get { return wrappedInstance.PersistentDataPath; }
		}

		/// <summary>
		/// Indicates if the user has allowed the application to use remote notifications
		/// </summary>
		public override TriState AreRemoteNotificationsEnabled
		{
			get { return wrappedInstance.AreRemoteNotificationsEnabled; }
		}

		/// <summary>
		/// Returns precise information about allowed notification modes on Android.
		/// </summary>
		public override TriState AreNotificationsDisplayed
		{
			get { return wrappedInstance.AreNotificationsDisplayed; }
		}

		/// <summary>
		/// The provider of connectivity in this location.
		/// </summary>
		public override string CarrierName
		{
			get { return wrappedInstance.CarrierName; }
		}

		/// <summary>
		/// The connection type reported by the OS.
		/// </summary>
		public override string ConnectionType
		{
			get { return wrappedInstance.ConnectionType; }
		}

		/// <summary>
		/// The user's preference for ad tracking on this device.
		/// </summary>
		public override TriState IsAdTrackingEnabled
		{
			get { return wrappedInstance.IsAdTrackingEnabled; }
		}

		/// <summary>
		/// The locale code in the form of "language[-country]"
		/// </summary>
		public override string LocaleCode
		{
			get { return wrappedInstance.LocaleCode; }
		}
		
		/// <summary>
		/// Indicates if the device is a phone or a tablet
		/// </summary>
		public override FormFactor FormFactor
		{
			get { return wrappedInstance.FormFactor; }
		}
		
		/// <summary>
		/// Variable determined in the same way as CSGameApplication.isAmazonDevice
		/// </summary>
		public override ClientId ClientId
		{
			// Forwarded without change, so the wrapped provider works out ClientId by its own
			// rules, which may read DeviceInfo.FormFactor.
			get { return wrappedInstance.ClientId; }
		}
		
		/// <summary>
		/// Name and version of the operating system.
		/// </summary>
		public override string OperatingSystem
		{
			get { return wrappedInstance.OperatingSystem; }
		}

		/// <summary>
		/// Indicates if this is a mobile, Facebook, or PC client
		/// </summary>
		public override Platform Platform
		{
			get { return wrappedInstance.Platform; }
		}

		/// <summary>
		/// The device manufacturer
		/// </summary>
		public override string Manufacturer
		{
			get { return wrappedInstance.Manufacturer; }
		}
		
		/// <summary>
		/// The device model and brand (if applicable).
		/// </summary>
		public override string DeviceModel
		{
			get { return wrappedInstance.DeviceModel; }
		}

		/// <summary>
		/// Unique ID for the device.  May not have a meaningful value on platforms with popular modifications like jailbreaking
		/// </summary>
		public override string DeviceUniqueIdentifier
		{
			// The ID comes from the wrapped provider, and so does how long it lasts.
			get { return wrappedInstance.DeviceUniqueIdentifier; }
		}

		/// <summary>
		/// The user assigned name for the device
		/// </summary>
		public override string DeviceName
		{
			get { return wrappedInstance.DeviceName; }
		}

		/// <summary>
		/// The total memory on the device in megabytes (for Android and Windows)
		/// </summary>
		public override double DeviceMemoryMB { get { return wrappedInstance.DeviceMemoryMB; } }

		/// <summary>
		/// The amount of memory currently consumed by the application in megabytes (for Android and Windows)
		/// </summary>
		public override double CurrentMemoryMB { get { return wrappedInstance.CurrentMemoryMB; } }

		/// <summary>
		/// The Android ID of the device (on Android devices).
		/// </summary>
		public override string AndroidId
		{
			get { return wrappedInstance.AndroidId; }
		}

		/// <summary>
		/// The Google Advertising ID of the device (on Android devices.)
		/// </summary>
		public override string GoogleAdvertisingId
		{
			get { return wrappedInstance.GoogleAdvertisingId; }
		}
	}
}
