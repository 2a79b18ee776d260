namespace Wellezo.Core.Platform
{
	/// <summary>
	/// The base for all providers of device information
	/// </summary>
	public abstract class DeviceInfoBase
	{
		/// <summary>
		/// The path where sandboxed files are stored
		/// </summary>
		public abstract string PersistentDataPath { get; }

		/// <summary>
		/// Indicates if the user has allowed the application to use remote notifications
		/// </summary>
		public abstract TriState AreRemoteNotificationsEnabled { get; }

		/// <summary>
		/// Returns precise information about allowed notification modes on Android.
		/// </summary>
		public abstract TriState AreNotificationsDisplayed { get; }

		/// <summary>
		/// The provider of connectivity in this location.
		/// </summary>
		public abstract string CarrierName { get; }

		/// <summary>
		/// The connection type reported by the OS.
		/// </summary>
		public abstract string ConnectionType { get; }

		/// <summary>
		/// The user's preference for ad tracking on this device.
		/// </summary>
		public abstract TriState IsAdTrackingEnabled { get; }

		/// <summary>
		/// The locale code in the form of "language[-country]"
		/// </summary>
		public abstract string LocaleCode { get; }

		/// <summary>
		/// Indicates if the device is a phone or a tablet
		/// </summary>
		public abstract FormFactor FormFactor { get; }

		/// <summary>
		/// Variable determined in the same way as CSGameApplication.isAmazonDevice
		/// </summary>
		public abstract ClientId ClientId { get; }

		/// <summary>
		/// Name and version of the operating system.
		/// </summary>
		public abstract string OperatingSystem { get; }

		/// <summary>
		/// Indicates if this is a mobile, Facebook, or PC client
		/// </summary>
		public abstract Platform Platform { get; }

		/// <summary>
		/// The device manufacturer
		/// </summary>
		public abstract string Manufacturer { get; }

		/// <summary>
		/// The device model and brand (if applicable).
		/// </summary>
		public abstract string DeviceModel { get; }

		/// <summary>
		/// Unique ID for the device.  May not have a meaningful value on platforms with popular modifications like jailbreaking
		/// </summary>
		public abstract string DeviceUniqueIdentifier { get; }

		/// <summary>
		/// The user assigned name for the device
		/// </summary>
		public abstract string DeviceName { get; }

		/// <summary>
		/// The total memory on the device in megabytes (for Android and Windows)
		/// </summary>
		public abstract double DeviceMemoryMB { get; }

		/// <summary>
		/// The amount of memory currently consumed by the application in megabytes (for Android and Windows)
		/// </summary>
		public abstract double CurrentMemoryMB { get; }

		/// <summary>
		/// The Android ID of the device (on Android devices).
		/// </summary>
		public abstract string AndroidId { get; }

		/// <summary>
		/// The Google Advertising ID of the device (on Android devices).
		/// </summary>
		public abstract string GoogleAdvertisingId { get; }
	}
}
