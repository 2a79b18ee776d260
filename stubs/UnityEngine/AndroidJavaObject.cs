// Stands in for the Unity engine's AndroidJavaObject: the bridge to a Java object on an Android
// device. There is no Java side here, so every call does nothing and answers the default value;
// the exceptions are java.util.Locale.getDefault(), which answers this machine's locale (en_US when
// it has none), and UnityPlayer.currentActivity, which answers an activity object, as a device
// always has both.
using System;
using System.Globalization;

namespace UnityEngine
{
	public class AndroidJavaObject : IDisposable
	{
		const string kLocaleClass = "java/util/Locale";

		string className;
		object[] args;

		public AndroidJavaObject(string className, params object[] args)
		{
			this.className = className;
			this.args = args;
		}

		public void Call(string methodName, params object[] args)
		{
		}

		public T Call<T>(string methodName, params object[] args)
		{
			if (className == kLocaleClass && methodName == "toString" && typeof(T) == typeof(string))
			{
				return (T)this.args[0];
			}
			return default(T);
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
			return default(T);
		}

		public T Get<T>(string fieldName)
		{
			return default(T);
		}

		public T GetStatic<T>(string fieldName)
		{
			if (className == "com.unity3d.player.UnityPlayer" && fieldName == "currentActivity" && typeof(T) == typeof(AndroidJavaObject))
			{
				return (T)(object)new AndroidJavaObject("android.app.Activity");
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
