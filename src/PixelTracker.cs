using System;
using UnityEngine;

// Uses a pixel/imp to track whether an event occurred.
// This event occurs if the asset is instatiated or if it is visible on screen (if it is part of a visual debug)
// This works like Core.Rest.Gateway.PixelTrack but with a simpler URL-building process.
//
// Usage:
//     Instantiate the prefab
//     Set the name and parameters fields of the prefab instance
//     Write your own Zyngaisms for when to set these values (on Awake, Start, Update, etc.)
public class PixelTracker : MonoBehaviour
{
	public string ZRuntimeSettingIOS = null;
	public string ZRuntimeSettingAndroid = null;

	private bool tracked = false;

	void Start()
	{
		// An object with no Renderer never gets OnBecameVisible, so it tracks at Start. Objects
		// with a Renderer wait until they are visible.
		if (GetComponent<Renderer>() == null)
		{
			Track();
		}
	}
	void OnBecameVisible()
	{
		Track();
	}

	private void Track()
	{
		if (tracked)
		{
			return; // only track once, even if we become visible multiple times
		}

		// Only the Android setting name is read here. ZRuntimeSettingIOS is not used.
		string setting = ZRuntimeSettingAndroid;
		if (string.IsNullOrEmpty(setting))
		{
			return;
		}

		string url = SVZRuntime.GetOrDefault<string>(setting, string.Empty);
		if (string.IsNullOrEmpty(url))
		{
			return;
		}

		if (!NetStatus.IsOnline())
		{
			return;
		}

		try
		{
			new HTTP.Request("get", url).Send();
		}
		catch (Exception)
		{
		}

		// A request that throws still counts as tracked, but an early return because of a missing
		// setting, an empty URL or no network leaves this false, so a later visibility can retry.
		tracked = true;
	}
}
