using System.Collections.Generic;
using System;
using System.IO;
using UnityEngine;
using Wellezo.Core;

namespace Wellezo.Core.Platform
{
	public class DeviceInfoUnityAndroid : DeviceInfoUnityCommon
	{
		private static readonly Dictionary<Type, string> resultNames = new Dictionary<Type, string>
		{
			{ typeof(bool), "boolResult" }, 
			{ typeof(double), "doubleResult" }, 
			{ typeof(string), "stringResult" },
		};

		private const string deviceInfoJavaClassName = "com.wellezo.core.platform.DeviceInfo";

		/// <summary>
		/// The Java side returns a result object. A non-empty exceptionString is logged, but the
		/// result field is still read and returned.
		/// </summary>
		private T GetJavaValue<T>(string method)
		{
			using (var plugin = new AndroidJavaObject(deviceInfoJavaClassName))
			{
				using (var results = plugin.CallStatic<AndroidJavaObject>(method))
				{
					var error = results.Get<string>("exceptionString");
					if (!string.IsNullOrEmpty(error))
					{
						ZLogger.Log<DeviceInfoUnityAndroid>.Error("Exception in Java method {0}\n{1}", method, error);
					}
					// T must be bool, double or string; any other type throws
					// KeyNotFoundException, which DeviceInfo catches and logs.
					return results.Get<T>(resultNames[typeof(T)]);
				}
			}
		}

		/// <summary>
		/// For Java methods that return the value directly, with no result object, so a Java
		/// exception reaches the caller as an exception.
		/// </summary>
		private T GetJavaValueNoException<T>(string method)
		{
			using (var plugin = new AndroidJavaObject(deviceInfoJavaClassName))
			{
				return plugin.CallStatic<T>(method);
			}
		}

		/// <summary>
		/// The path where sandboxed files are stored
		/// </summary>
		public override string PersistentDataPath
		{
			get
			{
				var result = UnityEngine.Application.persistentDataPath;
				// The path is checked by writing a file, not just for being empty, so an unusable
				// directory also triggers the fallback.
				if (!IsWritable(result))
				{
					// Work around: https://issuetracker.unity3d.com/issues/android-applicationdotpersistentdatapath-returns-empty-string-on-android-5dot0-2-x
					string backup = null;
					try
					{
						var contextWrapperClass = AndroidJNI.FindClass("android/content/ContextWrapper");
						var getFilesDirMethodId = AndroidJNIHelper.GetMethodID(contextWrapperClass, "getFilesDir", "()Ljava/io/File;");
						using (var unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
						{
							using (var activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity"))
							{
								var filesDir = AndroidJNI.CallObjectMethod(activity.GetRawObject(), getFilesDirMethodId, new jvalue[0]);
								var fileClass = AndroidJNI.FindClass("java/io/File");
								var getAbsolutePathMethodId = AndroidJNIHelper.GetMethodID(fileClass, "getAbsolutePath", "()Ljava/lang/String;");
								backup = AndroidJNI.CallStringMethod(filesDir, getAbsolutePathMethodId, new jvalue[0]);
							}
						}
					}
					catch (Exception)
					{
					}

					// The JNI path replaces Unity's only when it is itself writable; otherwise the
					// original value is returned even if it fails the check.
					if (!string.IsNullOrEmpty(backup) && IsWritable(backup))
						result = backup;
				}
				return result;
			}
		}

		private bool IsWritable(string directory)
		{
			try
			{
				// A fixed file name, so repeated checks overwrite the same file and then remove
				// it.
				var file = Path.Combine(directory, "ec4b297d59178d25616a06de5d8aa5ed.txt");
				File.WriteAllText(file, "test");
				File.Delete(file);
				return true;
			}
			catch (Exception)
			{
			}
			return false;
		}

		/// <summary>
		/// Indicates if the user has allowed the application to use remote notifications
		/// </summary>
		public override TriState AreRemoteNotificationsEnabled
		{
			get { return GetJavaValue<bool>("Wellezo_Core_Platform_AreRemoteNotificationsEnabled") ? TriState.True : TriState.False; }
		}

		/// <summary>
		/// Returns precise information about allowed notification modes on Android.
		/// </summary>
		public override TriState AreNotificationsDisplayed
		{
			get { return GetJavaValue<bool>("Wellezo_Core_Platform_AreNotificationsDisplayed") ? TriState.True : TriState.False; }
		}


		/// <summary>
		/// The provider of connectivity in this location.
		/// </summary>
		public override string CarrierName
		{
			get { return GetJavaValue<string>("Wellezo_Core_Platform_CarrierName"); }
		}

		/// <summary>
		/// The connection type reported by the OS.
		/// </summary>
		public override string ConnectionType
		{
			get { return GetJavaValue<string>("Wellezo_Core_Platform_ConnectionType"); }
		}

		/// <summary>
		/// The user's preference for ad tracking on this device.
		/// </summary>
		public override TriState IsAdTrackingEnabled
		{
			get { return GetJavaValue<bool>("Wellezo_Core_Platform_IsAdTrackingEnabled") ? TriState.True : TriState.False; }
		}

		/// <summary>
		/// The Android ID of the device.
		/// </summary>
		public override string AndroidId
		{
			get { return GetJavaValue<string>("Wellezo_Core_Platform_AndroidId"); }
		}

		/// <summary>
		/// The Google Advertising ID of the device.
		/// </summary>
		public override string GoogleAdvertisingId
		{
			get { return GetJavaValue<string>("Wellezo_Core_Platform_GoogleAdvertisingId"); }
		}

		/// <summary>
		/// The locale code in the form of "language[-country]"
		/// </summary>
		public override string LocaleCode
		{
			get { return GetJavaValueNoException<string>("Wellezo_Core_Platform_LocaleCode"); }
		}
		
		/// <summary>
		/// Indicates if the device is a phone or a tablet
		/// </summary>
		public override FormFactor FormFactor
		{
			get { return GetJavaValue<bool>("Wellezo_Core_Platform_IsTablet") ? FormFactor.Tablet : FormFactor.Phone; }
		}
		
		/// <summary>
		/// Variable determined in the same way as CSGameApplication.isAmazonDevice
		/// </summary>
		public override ClientId ClientId
		{
			get
			{
				// Amazon hardware is classed as Kindle whatever its form factor; the match ignores
				// case and can fall anywhere in the name.
				if (Manufacturer.IndexOf("amazon", StringComparison.OrdinalIgnoreCase) >= 0)
					return ClientId.Kindle;
				// Uses DeviceInfo.FormFactor so that OverrideIsTablet applies; Unknown falls
				// through to the default case, giving AndroidPhone.
				switch (DeviceInfo.FormFactor)
				{
				default:
				case FormFactor.Phone:
					return ClientId.AndroidPhone;
				case FormFactor.Tablet:
					return ClientId.AndroidTablet;
				}
			}
		}
		
		/// <summary>
		/// Name and version of the operating system.
		/// </summary>
		public override string OperatingSystem
		{
			get { return GetJavaValueNoException<string>("Wellezo_Core_Platform_OperatingSystem"); }
		}

		/// <summary>
		/// Indicates if this is a mobile, Facebook, or PC client
		/// </summary>
		public override Platform Platform
		{
			// The same Amazon test as ClientId, so Platform and ClientId stay consistent.
			get { return Manufacturer.IndexOf("amazon", StringComparison.OrdinalIgnoreCase) >= 0 ? Platform.Amazon : Platform.Android; }
		}

		/// <summary>
		/// The device manufacturer
		/// </summary>
		public override string Manufacturer
		{
			get { return GetJavaValueNoException<string>("Wellezo_Core_Platform_Manufacturer"); }
		}
		
		/// <summary>
		/// The device model and brand (if applicable).
		/// </summary>
		public override string DeviceModel
		{
			get { return GetJavaValueNoException<string>("Wellezo_Core_Platform_DeviceModel"); }
		}

		/// <summary>
		/// The user assigned name for the device
		/// </summary>
		public override string DeviceName
		{
			get { return GetJavaValue<string>("Wellezo_Core_Platform_DeviceName"); }
		}

		/// <summary>
		/// The total memory on the device in megabytes for Android and Windows Phone 8.1.
		/// </summary>
		public override double DeviceMemoryMB { get { return GetJavaValue<double>("Wellezo_Core_Platform_DeviceMemoryMB"); } }

		/// <summary>
		/// The amount of memory currently consumed by the application in megabytes for Android and Windows Phone 8.1.
		/// </summary>
		public override double CurrentMemoryMB { get { return GetJavaValue<double>("Wellezo_Core_Platform_CurrentMemoryMB"); } }
	}
}
