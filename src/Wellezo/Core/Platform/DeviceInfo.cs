using System;
using UnityEngine;
using Wellezo.Core;

namespace Wellezo.Core.Platform
{
	/// <summary>
	/// API for getting information about the device
	/// </summary>
	public static class DeviceInfo
	{
		#region Public API

		/// <summary>
		/// The path where sandboxed files are stored on device.
		/// </summary>
		public static string PersistentDataPath
		{
			get
			{
				try
				{
					// A null from the provider is not cached, so the next read asks the provider
					// again; only non-null answers stick until ClearCache.
					if (cache.PersistentDataPath == null)
						cache.PersistentDataPath = BaseInstance.PersistentDataPath;
					return cache.PersistentDataPath;
				}
				catch (Exception e)
				{
					// BaseInstance is read again here, so creating the default provider may run
					// inside the catch.
					ZLogger.Log<DeviceInfoLog>.Error(e, "{0}.PersistentDataPath failed.", BaseInstance.GetType().FullName);
					return string.Empty;
				}
			}
		}

		/// <summary>
		/// Indicates if the user has allowed the application to use notifications.
		/// </summary>
		public static TriState AreRemoteNotificationsEnabled
		{
			get
			{
				try
				{
					// Not cached, since the user can change notification permission while the app
					// runs.
					return BaseInstance.AreRemoteNotificationsEnabled;
				}
				catch (Exception e)
				{
					ZLogger.Log<DeviceInfoLog>.Error(e, "{0}.AreRemoteNotificationsEnabled failed.", BaseInstance.GetType().FullName);
					return TriState.Unknown;
				}
			}
		}

		/// <summary>
		/// Returns precise information about allowed notification modes on Android.
		/// </summary>
		public static TriState AreNotificationsDisplayed
		{
			get
			{
				try
				{
					return BaseInstance.AreNotificationsDisplayed;
				}
				catch (Exception e)
				{
					ZLogger.Log<DeviceInfoLog>.Error(e, "{0}.AreNotificationsDisplayed failed.", BaseInstance.GetType().FullName);
					return TriState.Unknown;
				}
			}
		}

		/// <summary>
		/// The provider of connectivity in this location.
		/// </summary>
		public static string CarrierName
		{
			get
			{
				try
				{
					if (cache.CarrierName == null)
						cache.CarrierName = BaseInstance.CarrierName;
					return cache.CarrierName;
				}
				catch (Exception e)
				{
					ZLogger.Log<DeviceInfoLog>.Error(e, "{0}.CarrierName failed.", BaseInstance.GetType().FullName);
					return UnknownValue;
				}
			}
		}

		/// <summary>
		/// The connection type reported by the OS.
		/// </summary>
		public static string ConnectionType
		{
			get
			{
				try
				{
					// Read fresh on every call because the network can change between calls.
					return BaseInstance.ConnectionType;
				}
				catch (Exception e)
				{
					ZLogger.Log<DeviceInfoLog>.Error(e, "{0}.ConnectionType failed.", BaseInstance.GetType().FullName);
					return UnknownValue;
				}
			}
		}

		/// <summary>
		/// The user's preference for ad tracking on this device.
		/// </summary>
		public static TriState IsAdTrackingEnabled
		{
			get
			{
				try
				{
					// Not cached, so a change in the user's ad-tracking choice is seen on the next
					// read.
					return BaseInstance.IsAdTrackingEnabled;
				}
				catch (Exception e)
				{
					ZLogger.Log<DeviceInfoLog>.Error(e, "{0}.IsAdTrackingEnabled failed.", BaseInstance.GetType().FullName);
					return TriState.Unknown;
				}
			}
		}

		/// <summary>
		/// The Android ID of this device.
		/// </summary>
		public static string AndroidId
		{
			get
			{
				try
				{
					if (cache.AndroidId == null)
						cache.AndroidId = BaseInstance.AndroidId;
					return cache.AndroidId;
				}
				catch (Exception e)
				{
					ZLogger.Log<DeviceInfoLog>.Error(e, "{0}.AndroidId failed.", BaseInstance.GetType().FullName);
					return UnknownValue;
				}
			}
		}

		/// <summary>
		/// The Google Advertising ID of this device.
		/// </summary>
		public static string GoogleAdvertisingId
		{
			get
			{
				try
				{
					return BaseInstance.GoogleAdvertisingId;
				}
				catch (Exception e)
				{
					ZLogger.Log<DeviceInfoLog>.Error(e, "{0}.GoogleAdvertisingId failed.", BaseInstance.GetType().FullName);
					return UnknownValue;
				}
			}
		}

		/// <summary>
		/// The locale code in the form of "language[-country]".
		/// </summary>
		public static string LocaleCode
		{
			get
			{
				try
				{
					// Not cached; each call asks the provider for the current locale.
					return BaseInstance.LocaleCode;
				}
				catch (Exception e)
				{
					ZLogger.Log<DeviceInfoLog>.Error(e, "{0}.LocaleCode failed.", BaseInstance.GetType().FullName);
					return UnknownValue;
				}
			}
		}

		/// <summary>
		/// Indicates if the device is a phone or a tablet.
		/// </summary>
		public static FormFactor FormFactor
		{
			get
			{
				try
				{
					if (cache.FormFactor == null)
					{
						// The override is only consulted when the cache is empty; setting
						// OverrideIsTablet after the first read has no effect until ClearCache
						// runs.
						if (OverrideIsTablet != null)
							cache.FormFactor = OverrideIsTablet.Value ? FormFactor.Tablet : FormFactor.Phone;
						else
							cache.FormFactor = BaseInstance.FormFactor;
					}
					// A provider that throws leaves the cache empty, so every later read retries
					// and logs again.
					return cache.FormFactor.Value;
				}
				catch (Exception e)
				{
					ZLogger.Log<DeviceInfoLog>.Error(e, "{0}.FormFactor failed.", BaseInstance.GetType().FullName);
					return FormFactor.Unknown;
				}
			}
		}

		/// <summary>
		/// Variable determined in the same way as CSGameApplication.isAmazonDevice
		/// </summary>
		public static ClientId ClientId
		{
			get
			{
				try
				{
					// Providers may read DeviceInfo.FormFactor to work this out, so
					// OverrideIsTablet can change the cached ClientId too.
					if (cache.ClientId == null)
						cache.ClientId = BaseInstance.ClientId;
					return cache.ClientId.Value;
				}
				catch (Exception e)
				{
					ZLogger.Log<DeviceInfoLog>.Error(e, "{0}.ClientId failed.", BaseInstance.GetType().FullName);
					return ClientId.Unknown;
				}
			}
		}

		/// <summary>
		/// Name and version of the operating system.
		/// </summary>
		public static string OperatingSystem
		{
			get
			{
				try
				{
					if (cache.OperatingSystem == null)
						cache.OperatingSystem = BaseInstance.OperatingSystem;
					return cache.OperatingSystem;
				}
				catch (Exception e)
				{
					ZLogger.Log<DeviceInfoLog>.Error(e, "{0}.OperatingSystem failed.", BaseInstance.GetType().FullName);
					return UnknownValue;
				}
			}
		}

		/// <summary>
		/// Indicates if this is a mobile, Facebook, or PC client.
		/// </summary>
		public static Platform Platform
		{
			get
			{
				try
				{
					if (cache.Platform == null)
						cache.Platform = BaseInstance.Platform;
					return cache.Platform.Value;
				}
				catch (Exception e)
				{
					ZLogger.Log<DeviceInfoLog>.Error(e, "{0}.Platform failed.", BaseInstance.GetType().FullName);
					return Platform.Unknown;
				}
			}
		}

		/// <summary>
		/// The device manufacturer.
		/// </summary>
		public static string Manufacturer
		{
			get
			{
				try
				{
					if (cache.Manufacturer == null)
						cache.Manufacturer = BaseInstance.Manufacturer;
					return cache.Manufacturer;
				}
				catch (Exception e)
				{
					ZLogger.Log<DeviceInfoLog>.Error(e, "{0}.Manufacturer failed.", BaseInstance.GetType().FullName);
					return UnknownValue;
				}
			}
		}

		/// <summary>
		/// The device model and brand (if applicable).
		/// </summary>
		public static string DeviceModel
		{
			get
			{
				try
				{
					if (cache.DeviceModel == null)
						cache.DeviceModel = BaseInstance.DeviceModel;
					return cache.DeviceModel;
				}
				catch (Exception e)
				{
					ZLogger.Log<DeviceInfoLog>.Error(e, "{0}.DeviceModel failed.", BaseInstance.GetType().FullName);
					return UnknownValue;
				}
			}
		}

		/// <summary>
		/// Unique ID for the device.
		/// </summary>
		public static string DeviceUniqueIdentifier
		{
			get
			{
				try
				{
					if (cache.DeviceUniqueIdentifier == null)
						cache.DeviceUniqueIdentifier = BaseInstance.DeviceUniqueIdentifier;
					return cache.DeviceUniqueIdentifier;
				}
				catch (Exception e)
				{
					ZLogger.Log<DeviceInfoLog>.Error(e, "{0}.DeviceUniqueIdentifier failed.", BaseInstance.GetType().FullName);
					return UnknownValue;
				}
			}
		}

		/// <summary>
		/// The user assigned name for the device.
		/// </summary>
		public static string DeviceName
		{
			get
			{
				try
				{
					return BaseInstance.DeviceName;
				}
				catch (Exception e)
				{
					ZLogger.Log<DeviceInfoLog>.Error(e, "{0}.DeviceName failed.", BaseInstance.GetType().FullName);
					return UnknownValue;
				}
			}
		}

		/// <summary>
		/// The total memory on the device in megabytes for Android and Windows Phone 8.1.
		/// </summary>
		public static double DeviceMemoryMB
		{
			get
			{
				try
				{
					if (cache.DeviceMemoryMB == null)
						cache.DeviceMemoryMB = BaseInstance.DeviceMemoryMB;
					// Zero is cached like any other value, so a provider that reports 0 is not
					// asked again.
					return cache.DeviceMemoryMB.Value;
				}
				catch (Exception e)
				{
					ZLogger.Log<DeviceInfoLog>.Error(e, "{0}.DeviceMemoryMB failed.", BaseInstance.GetType().FullName);
					return 0;
				}
			}
		}

		/// <summary>
		/// The amount of memory currently consumed by the application in megabytes for Android and Windows Phone 8.1.
		/// </summary>
		public static double CurrentMemoryMB
		{
			get
			{
				try
				{
					// Read fresh on every call because usage changes as the app runs.
					return BaseInstance.CurrentMemoryMB;
				}
				catch (Exception e)
				{
					ZLogger.Log<DeviceInfoLog>.Error(e, "{0}.CurrentMemoryMB failed.", BaseInstance.GetType().FullName);
					return 0;
				}
			}
		}

		/// <summary>
		/// The string value representation of TriState.Unknown.
		/// </summary>
		public static readonly string UnknownValue = TriState.Unknown.ToString();

		/// <summary>
		/// An all-zero advertising identifier.
		/// </summary>
		public const string ZeroedIDFA = "00000000-0000-0000-0000-000000000000";

		#endregion

		#region IP

		/// <summary>
		/// If someone wants to create their own implementation of DeviceInfoBase, they can override the default implementation here.
		/// </summary>
		public static void InitializeWithCustomImplementation(DeviceInfoBase newValue)
		{
			// Swapping the provider without clearing would keep serving answers cached from the
			// old one.
			instance = newValue;
			ClearCache();
		}

		/// <summary>
		/// Used to ensure that the cache doesn't contain stale data.
		/// </summary>
		public static void ClearCache()
		{
			// Assigning a fresh struct empties every field at once, so no cached field can survive
			// a reset.
			cache = new DeviceInfoCache();
		}

		/// <summary>
		/// True forces Tablet and false forces Phone; null defers to the provider. It is read only
		/// while FormFactor is not yet cached.
		/// </summary>
		public static bool? OverrideIsTablet { get; set; } 

		#endregion

		#region Private

		private static DeviceInfoBase CreateDefault()
		{
			return new DeviceInfoUnityAndroid();
		}

		private static DeviceInfoBase BaseInstance
		{
			get
			{
				// Lazy creation is not locked; two threads reading at the same time may each build
				// a provider, and the last one written is kept.
				if (instance == null)
				{
					instance = CreateDefault();
					// Only true if CreateDefault returns the default provider; the warning is
					// logged once, when the instance is created.
					if (instance is DeviceInfoDefault)
					{
						ZLogger.Log<DeviceInfoLog>.Error("Running on an unrecognized platform for DeviceInfo.  Using the default implementation; some values returned by DeviceInfo will be inaccurate.");
					}
				}
				return instance;
			}
		}

		private static DeviceInfoBase instance;
		private static DeviceInfoCache cache = new DeviceInfoCache();

		/// <summary>
		/// Nullable fields tell "not yet read" apart from a real value such as 0 or Phone; a null
		/// string means not yet read.
		/// </summary>
		private struct DeviceInfoCache
		{
			public string PersistentDataPath;
			public string CarrierName;
			public string AndroidId;
			public FormFactor? FormFactor;
			public ClientId? ClientId;
			public string OperatingSystem;
			public Platform? Platform;
			public string Manufacturer;
			public string DeviceModel;
			public string DeviceUniqueIdentifier;
			public double? DeviceMemoryMB;
		}

		#endregion
	}
}
