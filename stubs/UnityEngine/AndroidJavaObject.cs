// Stands in for the Unity engine's AndroidJavaObject: the bridge to a Java object on an Android
// device. There is no Java side here, so every call does nothing and answers the default value;
// the one exception is java.util.Locale.getDefault(), which answers this machine's locale (en_US when
// it has none), as a device always has one, and android.os.Build.SERIAL, which answers this
// machine's id (SystemInfo.deviceUniqueIdentifier), as a device has a serial number, and the device
// info plugin's manufacturer, model and system strings, which answer what a device's Build names
// (SystemInfo's fixed device and this machine's system). A call or field whose answer is a Java object answers
// such an object (the current activity, its context, ...), whose own calls answer defaults in turn,
// as on a device those objects are there. The payments SDK's billing bridge is its stand-in
// (stubs/GooglePlayBilling).
using System;
using System.Globalization;

namespace UnityEngine
{
	public class AndroidJavaObject : IDisposable
	{
		const string kLocaleClass = "java/util/Locale";
		const string kBuildClass = "android.os.Build";
		const string kDeviceInfoClass = "com.wellezo.core.platform.DeviceInfo";

		string className;
		object[] args;
		GooglePlayBilling.GooglePlayBillingService billing;

		public AndroidJavaObject(string className, params object[] args)
		{
			this.className = className;
			this.args = args;
			if (className == GooglePlayBilling.GooglePlayBillingService.ClassName)
			{
				billing = new GooglePlayBilling.GooglePlayBillingService();
			}
		}

		public void Call(string methodName, params object[] args)
		{
			if (billing != null)
			{
				billing.Call(methodName, args);
			}
		}

		public T Call<T>(string methodName, params object[] args)
		{
			if (className == kLocaleClass && methodName == "toString" && typeof(T) == typeof(string))
			{
				return (T)this.args[0];
			}
			if (billing != null && typeof(T) == typeof(bool))
			{
				return (T)(object)billing.Call(methodName, args);
			}
			return Default<T>();
		}

		public void CallStatic(string methodName, params object[] args)
		{
		}

		public T CallStatic<T>(string methodName, params object[] args)
		{
			if (className == kLocaleClass && methodName == "getDefault" && typeof(T) == typeof(AndroidJavaObject))
			{
				string name = CultureInfo.CurrentCulture.Name;
				return (T)(object)new AndroidJavaObject(kLocaleClass, string.IsNullOrEmpty(name) ? "en_US" : name.Replace('-', '_'));
			}
			if (className == kDeviceInfoClass && typeof(T) == typeof(string))
			{
				return (T)(object)DeviceString(methodName);
			}
			return Default<T>();
		}

		public T Get<T>(string fieldName)
		{
			return Default<T>();
		}

		public T GetStatic<T>(string fieldName)
		{
			if (className == kBuildClass && fieldName == "SERIAL" && typeof(T) == typeof(string))
			{
				return (T)(object)SystemInfo.deviceUniqueIdentifier;
			}
			return Default<T>();
		}

		/// <summary>
		/// The device info plugin's strings, as a device's Build gives them; null for any other.
		/// </summary>
		static string DeviceString(string methodName)
		{
			switch (methodName)
			{
			case "Wellezo_Core_Platform_Manufacturer":
				return "Stand-in";
			case "Wellezo_Core_Platform_DeviceModel":
				return SystemInfo.deviceModel;
			case "Wellezo_Core_Platform_OperatingSystem":
				return SystemInfo.operatingSystem;
			default:
				return null;
			}
		}

		/// <summary>
		/// The answer of a call with no Java side: a plain Java object where an object is asked
		/// for, else the default value.
		/// </summary>
		static T Default<T>()
		{
			if (typeof(T) == typeof(AndroidJavaObject))
			{
				return (T)(object)new AndroidJavaObject("java/lang/Object");
			}
			return default(T);
		}

		public IntPtr GetRawObject()
		{
			return IntPtr.Zero;
		}

		public void Dispose()
		{
		}
	}
}
