/*
 * Static bridge to Android for the game. It reads app and device details through AndroidJavaClass
 * and AndroidJavaObject calls, starts intents for the home screen and SMS, and queries contacts
 * into JSON that it delivers with SendMessage. It also calls the native tormevex library, reads
 * /proc for memory use, and limits how often garbage collection and asset unloading run, based on
 * time and database settings.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using UnityEngine;
using Wellezo;
using Wellezo.Core.Util;
using Legacy.Wellezo.Dravalin.ZMiniJSON;

/// <summary>
/// Android helpers over JNI and the native tormevex library. Most methods attach the calling thread
/// to the JVM before making Java calls.
/// </summary>
public class SVPlugin
{
    [Conditional("DIAG")]
    private static void Diag(string formatStr, params object[] args)
    {
    }

    [DllImport("tormevex")]
    private static extern void SV_ForceCrash();
    [DllImport("tormevex")]
    private static extern void SV_BenchmarkTimeout();
    [DllImport("tormevex")]
    private static extern void SV_MakeSymLink(string from, string to);

	/// <summary>
	/// Minimum seconds between runs of GC.Collect and of Resources.UnloadUnusedAssets in
	/// AttemptToFreeMemory.
	/// </summary>
	private static float _GCDelayDuration = 2f;
	private static float _assetUnloadDelayDuration = 60f;
	
	/// <summary>
	/// Compared with Time.time, so the first call made after time 0 runs each step at once if its
	/// setting is on.
	/// </summary>
	private static float _nextGCTime = 0f;
	private static float _nextAssetUnloadTime = 0f;

	public static string GetBundleVersion()
	{
        UnityEngine.AndroidJNI.AttachCurrentThread();
        AndroidJavaClass player = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject activity = player.GetStatic<AndroidJavaObject>("currentActivity");
        AndroidJavaObject context = activity.Call<AndroidJavaObject>("getApplicationContext");
        AndroidJavaObject packageManager = context.Call<AndroidJavaObject>("getPackageManager");
        string appName = context.Call<string>("getPackageName");
        // Reads versionName from the PackageInfo of this app's own package.
        AndroidJavaObject packageInfo = packageManager.Call<AndroidJavaObject>("getPackageInfo", appName, 0);
        string versionName = packageInfo.Get<string>("versionName");
        return versionName;
	}
	
	public static string GetIDFA()
	{
		return "NA";
	}

	public static string GetDeviceConstant(string key)
	{
        UnityEngine.AndroidJNI.AttachCurrentThread();
        AndroidJavaClass build = new AndroidJavaClass("android.os.Build");
        // key names a static string field of android.os.Build, such as "MODEL"; a null value
        // becomes "NA".
        string val = build.GetStatic<string>(key);
        if (val == null)
            return "NA";
        return val;
	}

	public static uint GetMemoryResidentBytes()
	{
        uint bytes = 0;
        // The file is read outside the try, so a read failure throws. Only the token at index 23,
        // times 4096, is inside the try; a missing or non-numeric token leaves 0.
        string memStats = File.ReadAllText("/proc/self/stat");
        string[] split = memStats.Split(' ');
        try
        {
            bytes = (uint)(Convert.ToInt32(split[23]) * 4096);
        }
        catch (Exception) { }
        return bytes;
	}

	public static string GetModel()
	{
        UnityEngine.AndroidJNI.AttachCurrentThread();
        AndroidJavaClass build = new AndroidJavaClass("android.os.Build");
        string model = build.GetStatic<string>("MODEL");
        if (model == null)
            return "NA";
        return model;
	}

	public static string GetManufacturer()
	{
        UnityEngine.AndroidJNI.AttachCurrentThread();
        AndroidJavaClass build = new AndroidJavaClass("android.os.Build");
        string manufacturer = build.GetStatic<string>("MANUFACTURER");
        if (manufacturer == null)
            return "NA";
        return manufacturer;
	}

	public static void ReturnToHomescreen()
	{
        // A negative result from attaching means no JNI call is attempted, and each null check
        // after it also returns silently.
        int getEnvError = UnityEngine.AndroidJNI.AttachCurrentThread();
        if (getEnvError < 0)
            return;

        AndroidJavaClass unityClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        if (unityClass == null) return;
        AndroidJavaObject activity = unityClass.GetStatic<AndroidJavaObject>("currentActivity");
        if (activity == null) return;
        AndroidJavaClass intentObj = new AndroidJavaClass("android.content.Intent");
        if (intentObj == null) return;
        
        string ACTION_MAIN = intentObj.GetStatic<string>("ACTION_MAIN");
        string CATEGORY_HOME = intentObj.GetStatic<string>("CATEGORY_HOME");
        int FLAG_ACTIVITY_NEW_TASK = intentObj.GetStatic<int>("FLAG_ACTIVITY_NEW_TASK");
        
        // An ACTION_MAIN intent with CATEGORY_HOME and FLAG_ACTIVITY_NEW_TASK opens the launcher
        // and leaves the game in the background.
        AndroidJavaObject intent = new AndroidJavaObject("android.content.Intent", new object[]{ACTION_MAIN});
        intent.Call<AndroidJavaObject>("addCategory", new object[]{CATEGORY_HOME});
        intent.Call<AndroidJavaObject>("setFlags", new object[]{FLAG_ACTIVITY_NEW_TASK});
        activity.Call("startActivity", new object[]{intent});
	}
	
	public static bool IsSpecifiedAppInstalled(string packageName)
	{
		UnityEngine.AndroidJNI.AttachCurrentThread();
        AndroidJavaClass player = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject activity = player.GetStatic<AndroidJavaObject>("currentActivity");
        AndroidJavaObject context = activity.Call<AndroidJavaObject>("getApplicationContext");
		AndroidJavaObject packageManager = context.Call<AndroidJavaObject>("getPackageManager");
		
		bool foundInstall = false;
		try{
			// getPackageInfo throws when the package is absent; the Java exception surfaces here
			// as a managed one and is caught.
			AndroidJavaObject appInfo = packageManager.Call<AndroidJavaObject>("getPackageInfo", packageName, 1);
			foundInstall = true;
		}catch{
			foundInstall = false;
			
		}
		if(!foundInstall)
			return false;
		
		bool isEnabled = false;
		
		// An installed package still returns false unless its ApplicationInfo reports enabled.
		AndroidJavaObject appInfoObject = packageManager.Call<AndroidJavaObject>("getApplicationInfo", packageName, 0);
        if (appInfoObject != null)
		{
			isEnabled = appInfoObject.Get<bool>("enabled");
		}
				
        return foundInstall && isEnabled;
	}
	
	public static void ForceCrash()
	{	
		SV_ForceCrash();
	}
	
	public static void ScreenTap(int x, int y, int tapCount)
	{
	}

    public static void BenchmarkTimeout()
    {
        SV_ForceCrash();
    }
	
	public static void OpenWebView(string url, bool fullscreen)
	{
		// The url is handed to Application.OpenURL.
		Application.OpenURL(url);
	}
	
	public static void MakeSymLink(string from, string to)
	{
		SV_MakeSymLink(from, to);
	}

	public static void ComposeMail(string to, string subject, string message)
	{
		
	}
	
	public static void ComposeMailHtml(string to, string subject, string message)
	{
		
	}

	public static void ComposeSMS(string to, string message)
	{
        // Each comma-separated recipient loses parentheses, dashes, spaces and '+', and the
        // results are joined with ';'. For example, "(12) 3-4, +5 6" becomes "1234;56".
        string[] multipleRecipients = to.Split(',');
        string newRecipients = string.Empty;
        foreach (string recipient in multipleRecipients)
        {
            string recipientTrim = recipient.Trim();
            recipientTrim = recipient.Replace("(", string.Empty).Replace(")", string.Empty).Replace("-", string.Empty).Replace(" ", string.Empty).Replace("+", string.Empty);
            newRecipients += recipientTrim + ";";
        }
        // Every recipient adds a trailing ';', so the last one is cut off. An empty `to` gives
        // ";", which becomes "".
        if (newRecipients.Substring(newRecipients.Length - 1) == ";")
        {
            newRecipients = newRecipients.Substring(0, newRecipients.Length - 1);
        }
        UnityEngine.AndroidJNI.AttachCurrentThread();
        AndroidJavaClass player = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject activity = player.GetStatic<AndroidJavaObject>("currentActivity");

        AndroidJavaClass uriClass = new AndroidJavaClass("android.net.Uri");
        // An "smsto:" URI with a VIEW intent and the sms_body extra opens an SMS composer
        // addressed to the recipients.
        AndroidJavaObject uriObject = uriClass.CallStatic<AndroidJavaObject>("parse", "smsto:" + newRecipients);

        AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent", "android.intent.action.VIEW", uriObject);
        intentObject.Call<AndroidJavaObject>("putExtra", "sms_body", message);
        activity.Call("startActivity", intentObject);
	}
	
	public static void GetContacts(string callbackObject, string callbackMethod)
	{
        //constants taken from http://developer.android.com/reference/android/provider/ContactsContract.CommonDataKinds.Phone.html  Version: API level 14
        string[] columns = { "_id", "display_name", "data1", "has_phone_number" };
        // Limits the rows to entries flagged with a phone number, sorted by display name without
        // regard to case.
        string select = "has_phone_number = '1'";
        string sort = "UPPER(display_name) asc";

        AndroidJavaClass phone = new AndroidJavaClass("android.provider.ContactsContract$CommonDataKinds$Phone");
        AndroidJavaClass player = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject activity = player.GetStatic<AndroidJavaObject>("currentActivity");
        AndroidJavaObject contentResolver = activity.Call<AndroidJavaObject>("getContentResolver");

        AndroidJavaObject contactsUri = phone.GetStatic<AndroidJavaObject>("CONTENT_URI");
        AndroidJavaObject cur = contentResolver.Call<AndroidJavaObject>("query", contactsUri, columns, select, null, sort);
        int display_name = cur.Call<int>("getColumnIndex", "display_name");
        int data1 = cur.Call<int>("getColumnIndex", "data1");

        // An empty cursor sends "" to the callback and stops.
        bool have_contacts = cur.Call<bool>("moveToFirst");
        if (have_contacts == false)
        {
            //bail early, will send back ""
            GameObject.Find(callbackObject).SendMessage(callbackMethod, "");
            return;
        }
		
		List<object> ret = new List<object>();
		// One dictionary is reused, and each row is serialized before the next row overwrites it.
		// The result is a JSON array of JSON-encoded strings.
		Dictionary<string, object> c = new Dictionary<string, object>();
		
		do {
			string name_full = cur.Call<string>("getString", display_name).Trim();
			string number = cur.Call<string>("getString", data1).Trim();			
            // In a do-while, continue jumps to the moveToNext condition, so skipped rows still
            // advance the cursor. Rows are skipped when the name contains '#' or the number is
            // shorter than 7 characters.
            if (name_full.Contains("#")) { continue; }
            if ((number.Length < 7)) { continue; }

            // This assumes that the person entered the full name in the conact field as "First Last" (with a space separating them).
            // This assumption is not always accurate, but hopefully it will be in the majority of cases...
            string name_first = name_full;
            string name_last = string.Empty;
            // Splits at the first space only: "Ann Marie Lee" gives first "Ann" and last "Marie
            // Lee", and a name with no space leaves last empty.
            int w_idx = name_full.IndexOf(" ");
            if (w_idx >= 0) {
                name_first = name_full.Substring(0, w_idx); // chars (0 -> start_idx - 1)
                name_last = name_full.Substring(w_idx + 1); // chars (end_idx + 1 -> length - 1)
            }
			
			c["first"] = name_first;
			c["last"] = name_last;
			c["mobile"] = number;
			
			ret.Add(Json.Serialize(c));
		} while (cur.Call<bool>("moveToNext"));
		
		string foo = string.Empty;
		
		if (ret != null)
		{
			foo = Json.Serialize(ret);
		}
		
        // The result goes to the named scene object through SendMessage.
        GameObject.Find(callbackObject).SendMessage(callbackMethod, foo);
	}
	
	public static void ScreenDrag(int x, int y, int x1, int y1, float time)
	{
	}
	
	public static void StoreAnonSession()
	{
	}

	public static void LoadAnonSession()
	{
	}

	public static Double SystemUpTime()
	{
		UnityEngine.AndroidJNI.AttachCurrentThread();
        AndroidJavaClass sclass = new AndroidJavaClass("android.os.SystemClock");
        // Nanoseconds since boot, including sleep, divided down to milliseconds.
        long val = sclass.CallStatic<long>("elapsedRealtimeNanos");
        double ms = val / 1000000.0f;
		
		return ms;
	}

	public static string GetDefaultLocale()
	{
        AndroidJavaClass local = new AndroidJavaClass("java/util/Locale");
        AndroidJavaObject current = local.CallStatic<AndroidJavaObject>("getDefault");
        // Locale's toString form, such as "en_US".
        string name = current.Call<string>("toString");
		
		return name;
	}
	
	public static string GetPreferredLanguage()
	{
        SystemLanguage sys_lang = Application.systemLanguage;
        // An Unknown system language falls back to "English"; any other value goes through
        // WellezoConvert.ToStringInvariant.
        if (sys_lang != SystemLanguage.Unknown)
        {
            return WellezoConvert.ToStringInvariant(sys_lang);
        }
        return "English";
	}

	public static void AttemptToFreeMemory()
	{
		// GC.Collect runs at most once every 2 s, and only while GCOnOff is 1. Asset unloading
		// runs at most once every 60 s, and only while ResourceUnloadOnOff is 1.
		if((Time.time > _nextGCTime) && (int)PelneVexDatabase.GetSetting("GCOnOff") == 1)
		{
			GC.Collect();
			_nextGCTime = Time.time + _GCDelayDuration;
		}
		if((Time.time > _nextAssetUnloadTime) && (int)PelneVexDatabase.GetSetting("ResourceUnloadOnOff") == 1)
		{
			Resources.UnloadUnusedAssets();
			_nextAssetUnloadTime = Time.time + _assetUnloadDelayDuration;
		}
	}
	
	public static double CurrentUnixTime()
    {
        // Fractional seconds since the Unix epoch, in UTC.
        return (DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds;
    }
}
