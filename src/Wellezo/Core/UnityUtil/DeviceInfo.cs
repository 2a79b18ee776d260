using System;
using Wellezo.Core;
using Wellezo.Core.Platform;
using Wellezo.Core.Util;

namespace Wellezo.Core.UnityUtil {
	internal class DeviceInfoLog{}
	
	/// <summary>
	/// Forwards to Wellezo.Core.Platform.DeviceInfo, and lets each value be replaced by a non-null
	/// Override property, for example in tests.
	/// </summary>
	public static class DeviceInfo 
	{
		/// <summary>
		/// This is "Unknown", the name of TriState.Unknown, so callers can compare it with TriState
		/// values turned into strings.
		/// </summary>
		public static readonly string UnknownValue = TriState.Unknown.ToString();
		[Obsolete("Use 'UnknownValue' instead.")]
		public const string ErrorValue = "#ERROR#";
		public const string ZeroedIDFA = "00000000-0000-0000-0000-000000000000";
		
		/// <summary>
		/// The numbers match the values cast from the platform layer in the getters below, so keep
		/// them in step with that enum.
		/// </summary>
		public enum TriState
		{
			False = 0,
			True = 1,
			Unknown = 2,
		}
		
		/// <summary>
		/// Reads and writes the platform layer's own override, so setting it here also affects code
		/// that uses Wellezo.Core.Platform.DeviceInfo directly.
		/// </summary>
		[Obsolete("Consider using custom Core.Platform.DeviceInfo implementation.")]
		public static bool? OverrideIsTablet
		{
			get { return Wellezo.Core.Platform.DeviceInfo.OverrideIsTablet; }
  			set { Wellezo.Core.Platform.DeviceInfo.OverrideIsTablet = value; }
		}
		
		/// <summary>
		/// If this value is not null, then 'AreRemoteNotificationsEnabled' will just
		/// return this value.
		/// </summary>
		public static TriState? OverrideAreRemoteNotificationsEnabled { get; set; }
		
		/// <summary>
		/// If this value is not null, then 'AreNotificationsDisplayed' will just
		/// return this value.
		/// </summary>
		public static TriState? OverrideAreNotificationsDisplayed { get; set; }
		
		/// <summary>
		/// If this value is not null, then 'CarrierName' will just
		/// return this value.
		/// </summary>
		public static string OverrideCarrierName { get; set; }
		
		/// <summary>
		/// If this value is not null, then 'ConnectionType' will just
		/// return this value.
		/// </summary>
		public static string OverrideConnectionType { get; set; }
		
		/// <summary>
		/// If this value is not null, then 'IsAdTrackingEnabled' will just
		/// return this value.
		/// </summary>
		public static TriState? OverrideIsAdTrackingEnabled { get; set; }
				
		public static string OverrideIDFA { get; set; }
		
		public static string OverrideIDFV { get; set; }
		
		/// <summary>
		/// If this value is not null, then 'AndroidId' will just
		/// return this value.
		/// </summary>
		public static string OverrideAndroidId { get; set; }
		
		/// <summary>
		/// If this value is not null, then 'GoogleAdvertisingId' will just
		/// return this value.
		/// </summary>
		public static string OverrideGoogleAdvertisingId { get; set; }
		
		/// <summary>
		/// If this value is not null, then 'LocaleCode' will just
		/// return this value.
		/// </summary>
		public static string OverrideLocaleCode { get; set; }
	
		/// <summary>
		/// If this value is not null, then 'ClientId' will just
		/// return this value.
		/// </summary>
		public static Wellezo.Core.Util.ClientId? OverrideClientId { get; set; }
		
		/// <summary>
		/// If this value is not null, then 'OperatingSystem' will just 
		/// return this value
		/// </summary>
		public static string OverrideOperatingSystem { get; set; }

		public static string OverridePlatform { get; set; }
		
		public static string OverrideManufacturer { get; set; }
		
		/// <summary>
		/// If this value is not null, then 'DeviceModel' will just 
		/// return this value.
		/// </summary>
		public static string OverrideDeviceModel { get; set; }

		/// <summary>
		/// If this value is not null, then 'DeviceUniqueIdentifier' will just
		/// return this value.
		/// </summary>
		public static string OverrideDeviceUniqueIdentifier { get; set; }	

		/// <summary>
		/// If this value is not null, then 'DeviceName' will just return
		/// this value.
		/// </summary>
		public static string OverrideDeviceName { get; set; }
		
		/// <summary>
		/// If this value is not null, then 'DeviceMemoryMB' will just return
		/// this value.
		/// </summary>
		public static double? OverrideDeviceMemoryMB { get; set; }
		
		/// <summary>
		/// If this value is not null, then 'CurrentMemoryMB' will just return
		/// this value.
		/// </summary>
		public static double? OverrideCurrentMemoryMB { get; set; }
		
		public static string PersistentDataPath { get { return Wellezo.Core.Platform.DeviceInfo.PersistentDataPath; } }
		/// <summary>
		/// A non-null override always wins; otherwise the platform value is cast by number into
		/// TriState.
		/// </summary>
		public static TriState AreRemoteNotificationsEnabled { get { 
				if (OverrideAreRemoteNotificationsEnabled.HasValue) { return OverrideAreRemoteNotificationsEnabled.Value; }
				return (TriState) Wellezo.Core.Platform.DeviceInfo.AreRemoteNotificationsEnabled; 
			} 
		}
		
		public static TriState AreNotificationsDisplayed { get { 
				if (OverrideAreNotificationsDisplayed.HasValue) { return OverrideAreNotificationsDisplayed.Value; }
				return (TriState) Wellezo.Core.Platform.DeviceInfo.AreNotificationsDisplayed; 
			} 
		}
        /// <summary>
        /// Only null counts as "no override", so an empty string still replaces the platform value.
        /// </summary>
        public static string CarrierName { get { 
				if (OverrideCarrierName != null) { return OverrideCarrierName; }
				return Wellezo.Core.Platform.DeviceInfo.CarrierName; 
			} 
		}
		public static string ConnectionType { get { 
				if (OverrideConnectionType != null) { return OverrideConnectionType; }
				return Wellezo.Core.Platform.DeviceInfo.ConnectionType; 
			} 
		}
		public static string AndroidId { get { 
				if (OverrideAndroidId != null) { return OverrideAndroidId; }
				return Wellezo.Core.Platform.DeviceInfo.AndroidId; 
			} 
		}
		public static string GoogleAdvertisingId { get { 
				if (OverrideGoogleAdvertisingId != null) { return OverrideGoogleAdvertisingId; }
				return Wellezo.Core.Platform.DeviceInfo.GoogleAdvertisingId; 
			} 
		}
		public static TriState IsAdTrackingEnabled { get { 
				if (OverrideIsAdTrackingEnabled.HasValue) { return OverrideIsAdTrackingEnabled.Value; }
				return (TriState) Wellezo.Core.Platform.DeviceInfo.IsAdTrackingEnabled; 
			} 
		}
		public static string LocaleCode { get { 
			if (OverrideLocaleCode != null) { return OverrideLocaleCode; }
				return  Wellezo.Core.Platform.DeviceInfo.LocaleCode; 
			} 
		}
		/// <summary>
		/// Phone maps to 1 and every other platform form factor maps to 0, by casting into the
		/// local FormFactor enum.
		/// </summary>
		public static FormFactor FormFactor { get { return (FormFactor) (Wellezo.Core.Platform.DeviceInfo.FormFactor == Wellezo.Core.Platform.FormFactor.Phone ? 1 : 0); } }
		public static Wellezo.Core.Util.ClientId ClientId { get { 
				if (OverrideClientId.HasValue) { return OverrideClientId.Value; }
				return (Wellezo.Core.Util.ClientId) Wellezo.Core.Platform.DeviceInfo.ClientId; 
			} 
		}
		public static string OperatingSystem { get { 
				if (OverrideOperatingSystem != null) { return OverrideOperatingSystem; }
				return Wellezo.Core.Platform.DeviceInfo.OperatingSystem; 
			} 
		}
		/// <summary>
		/// Neither OverridePlatform nor OverrideManufacturer is checked here, so these two always
		/// come from the platform layer.
		/// </summary>
		public static Platform Platform { get { return (Platform) Wellezo.Core.Platform.DeviceInfo.Platform; } }
		public static string Manufacturer { get { return Wellezo.Core.Platform.DeviceInfo.Manufacturer; } }
		public static string DeviceModel { get { 
				if (OverrideDeviceModel != null) { return OverrideDeviceModel; }
				return Wellezo.Core.Platform.DeviceInfo.DeviceModel; 
			} 
		}
		public static string DeviceUniqueIdentifier { get { 
				if (OverrideDeviceUniqueIdentifier != null) { return OverrideDeviceUniqueIdentifier; }
				return Wellezo.Core.Platform.DeviceInfo.DeviceUniqueIdentifier; 
			} 
		}
		public static string DeviceName { get { 
				if (OverrideDeviceName != null) { return OverrideDeviceName; }
				return Wellezo.Core.Platform.DeviceInfo.DeviceName; 
			} 
		}
		/// <summary>
		/// An override of 0 is still used, because only HasValue is tested.
		/// </summary>
		public static double DeviceMemoryMB { get { 
				if (OverrideDeviceMemoryMB.HasValue) { return OverrideDeviceMemoryMB.Value; }
				return Wellezo.Core.Platform.DeviceInfo.DeviceMemoryMB; 
			} 
		}
		public static double CurrentMemoryMB { get { 
				if (OverrideCurrentMemoryMB.HasValue) { return OverrideCurrentMemoryMB.Value; }
				return Wellezo.Core.Platform.DeviceInfo.CurrentMemoryMB; 
			} 
		}
	}
}
