/*
 * Resolves one advertising identifier for the device on first access and caches it with a tag
 * naming its source. It tries the Google Play advertising ID through the Android Java bridge, then
 * the Android secure-settings android_id, then the engine-side deviceUniqueIdentifier wrapper,
 * tagged "gpsadid", "aid" and "duid". Each Android lookup catches any exception and returns null
 * so the next source is tried.
 */
using UnityEngine;

public class DeviceAdvertisingID 
{ 
	private static DeviceAdvertisingID singleton = null;
	public static DeviceAdvertisingID Singleton
	{
		get 
		{ 
			if(singleton == null)
			{
				// The lookup runs only on first access, and later calls return the cached instance
				// without querying again.
				singleton = deviceAdvertisingID;
			}
			return singleton; 
		}
	}
	
	private DeviceAdvertisingID ()
	{
	}
	
	private DeviceAdvertisingID (string id, string type)
	{
		ID = id;
		Type = type;
	}
	
	public string ID { get; private set; }
	public string Type { get; private set; }
	
	private static DeviceAdvertisingID deviceAdvertisingID
	{
		get
		{
			//This is the advertising ID provided by Google Play 
			string id = googlePlayAdID;
			if (id != null)
			{
				return new DeviceAdvertisingID(googlePlayAdID, "gpsadid");
			}
			
			//Android issued identifier
			//From: http://developer.android.com/reference/android/provider/Settings.Secure.html#ANDROID_ID
			id = androidDeviceID;
			if (id != null)
			{
				return new DeviceAdvertisingID(androidDeviceID, "aid");
			}
			
			//In theory, we should never get here since deviceUniqueIdentifier is used as a fallback
			return new DeviceAdvertisingID(SVSystemInfo.deviceUniqueIdentifier, "duid");
		}
	}

	private static string googlePlayAdID
	{
		get
		{
			try
			{
				AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
				AndroidJavaObject currentActivity = jc.GetStatic<AndroidJavaObject>("currentActivity");
				AndroidJavaClass client = new AndroidJavaClass("com.google.android.gms.ads.identifier.AdvertisingIdClient");
				AndroidJavaObject adInfo = client.CallStatic<AndroidJavaObject>("getAdvertisingIdInfo", currentActivity);
				// If getId yields null, ToString throws, and the catch turns that into a null
				// result.
				return adInfo.Call<string>("getId").ToString();
			}
			catch
			{
				return null;
			}
		}		
	}
	
	private static string androidDeviceID
	{
		get
		{
			try
			{
				//http://answers.unity3d.com/questions/430630/how-to-get-android-id-.html
				AndroidJavaClass up = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
				AndroidJavaObject currentActivity = up.GetStatic<AndroidJavaObject>("currentActivity");
				AndroidJavaObject contentResolver = currentActivity.Call<AndroidJavaObject>("getContentResolver");
				AndroidJavaClass secureSettings = new AndroidJavaClass("android.provider.Settings$Secure");
				// Reads the "android_id" secure setting through the activity's content resolver.
				return secureSettings.CallStatic<string>("getString", contentResolver, "android_id");
			}
			catch
			{
				return null;
			}
		}
	}
}
