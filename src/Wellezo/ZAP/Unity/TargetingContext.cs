using System;

namespace Wellezo.ZAP.Unity
{
/// <summary>
/// A single name/value pair for describing data going to an advertising provider.
/// </summary>
public struct TargetingParameter {
	/// <summary>
	/// Both fields are public and mutable. The struct is copied on each assignment, so changing a
	/// copy does not affect what was already added.
	/// </summary>
	public String key;
	public String value;
	public TargetingParameter(string k, string v) {
		key = k;
		value = v;
	}
} // end of struct TargetingParameter

/// <summary>
/// A TargetingContext is a collection of <see cref="TargetingParameter" />s,
/// which are interpreted by advertising backends to help deliver better
/// advertising measurement.
/// </summary>
public class TargetingContext {
	/// <summary>
	/// Create a new TargetingContext.
	/// </summary>
	public TargetingContext() {
		// Each context owns one native targeting context, which is released only by the finalizer.
		this.Handle = NativeInterface.CreateTargetingContext();
	}

	/// <summary>
	/// The handle is exposed internally so other SDK calls can pass this context to native code.
	/// </summary>
	internal NativeInterface.NativeHandle Handle { get; private set; }

	/// <summary>
	/// Finalizer that cleans up the memory associated with the TargetingContext.
	/// </summary>
	~TargetingContext() {
		// There is no Dispose, so the native context lives until garbage collection runs this
		// finalizer.
		NativeInterface.DestroyTargetingContext(this.Handle);
	}

	/// <summary>
	/// Set the app network user ID, taken from the advertising analytics ID of
	/// the device.
	/// </summary>
	/// 
	/// <example>
	/// <code>
	///  c.AppNetworkUserId = Android.AdvertisingIdClient.GetAdvertisingIdInfo(UnityPlayer.currentActivity).Id.ToString();
	/// </code>
	/// </example>
	public String AppNetworkUserId {
		// These properties are write-only. Values go straight to native code, and nothing is
		// cached on the C# side for reading back.
		set {
			NativeInterface.SetAppNetworkUserId(Handle, value);
		}
	}

	/// <summary>
	/// Set the player ID.  May be a Facebook ID, Wellezo ID, etc.
	/// </summary>
	public String PlayerId {
		set {
			NativeInterface.SetPlayerId(Handle, value);
		}
	}

	/// <summary>
	/// <note type="note">Deprecated.  Use <see cref="UserAuthInfo(string,string,string)"/> instead.</note>
	/// </summary>
	public String ZLiveId {
		set {
			NativeInterface.SetZLiveId(Handle, value);
		}
	}

	/// <summary>
	/// <note type="note">Deprecated.  Use <see cref="UserAuthInfo(string,string,string)"/> instead.</note>
	/// </summary>
	public String ZLiveToken {
		set {
			NativeInterface.SetZLiveToken(Handle, value);
		}
	}

	/// <summary>
	/// <note type="note">Deprecated.  Use <see cref="UserAuthInfo(string,string,string)"/> instead.</note>
	/// </summary>
	public String FacebookId {
		set {
			NativeInterface.SetFacebookId(Handle, value);
		}
	}

	/// <summary>
	/// <note type="note">Deprecated.  Use <see cref="UserAuthInfo(string,string,string)"/> instead.</note>
	/// </summary>
	public String FacebookToken {
		set {
			NativeInterface.SetFacebookToken(Handle, value);
		}
	}

	/// <summary>
	/// <note type="note">Deprecated.  Use <see cref="UserAuthInfo(string,string,string)"/> instead.</note>
	/// </summary>
	public String GwfId {
		set {
			NativeInterface.SetGwfId(Handle, value);
		}
	}

	/// <summary>
	/// <note type="note">Deprecated.  Use <see cref="UserAuthInfo(string,string,string)"/> instead.</note>
	/// </summary>
	public String GwfToken {
		set {
			NativeInterface.SetGwfToken(Handle, value);
		}
	}

	/// <summary> 
	/// Set user auth info.
	/// </summary>
	public void UserAuthInfo(String SnId, String SnZid, String SnAuthToken) {
		// One call sets all three values together on the native context.
		NativeInterface.SetUserAuthInfo(Handle, SnId, SnZid, SnAuthToken);
	}

	/// <summary>
	/// Add a single parameter to the advertising targeting context.
	/// </summary>
	public void AddTargetingParameter(TargetingParameter parameter) {
		// The parameter is passed by value, so later changes to the caller's struct are not seen.
		NativeInterface.AddTargetingParameter(Handle, parameter);
	}

	/// <summary>
	/// Remove a single parameter from the advertising targeting context.
	/// Only those parameters with a key that exactly matches this key will
	/// be removed.  If there are no matching parameters, nothing is changed.
	/// </summary>
	public void RemoveTargetingParameter(String key) {
		// The native side matches keys exactly. A missing key leaves the context unchanged.
		NativeInterface.RemoveTargetingParameter(Handle, key);
	}

	/// <summary>
	/// Remove all targeting parameters from this context.
	/// </summary>
	public void RemoveTargetingParameters() {
		NativeInterface.RemoveTargetingParameters(Handle);
	}

} // end of class TargetingContext
} // end of namespace Wellezo.ZAP.Unity
