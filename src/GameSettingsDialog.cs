using System;
using System.Collections.Generic;
using System.Text;
using Legacy.Wellezo.Dravalin;
using UnityEngine;

/// <summary>
/// The game settings dialog's links out of the game: the player support page, the +1 page and any
/// page given, with the device data that support needs appended to the address.
/// </summary>
public class GameSettingsDialog : MonoBehaviour
{
	const string kSupportUrlKey = "PlayerSupportURL";
	const string kSupportUrlDefault = "https://support.example/prod/cs/?id=";
	const string kPlusOneUrlKey = "PlusOneURL";

	static readonly List<KeyValuePair<string, string>> _deviceData = new List<KeyValuePair<string, string>>();

	/// <summary>
	/// Reads the device data sent along to support: the player, the device, its system and the
	/// game's version.
	/// </summary>
	public static void GetDeviceData()
	{
		_deviceData.Clear();
		_deviceData.Add(new KeyValuePair<string, string>("playerId", SVGameManager.PlayerIDString));
		_deviceData.Add(new KeyValuePair<string, string>("device", SystemInfo.deviceModel));
		_deviceData.Add(new KeyValuePair<string, string>("os", SystemInfo.operatingSystem));
		_deviceData.Add(new KeyValuePair<string, string>("version", Application.version));
	}

	/// <summary>
	/// The device data as the rest of a query: the player id first (the addresses end in "id="),
	/// then each other value as "&amp;name=value", escaped.
	/// </summary>
	public static string ConstructQueryString()
	{
		if (_deviceData.Count == 0)
		{
			GetDeviceData();
		}
		StringBuilder query = new StringBuilder();
		foreach (KeyValuePair<string, string> pair in _deviceData)
		{
			if (query.Length == 0)
			{
				query.Append(Uri.EscapeDataString(pair.Value ?? string.Empty));
			}
			else
			{
				query.Append('&').Append(pair.Key).Append('=').Append(Uri.EscapeDataString(pair.Value ?? string.Empty));
			}
		}
		return query.ToString();
	}

	/// <summary>
	/// Opens the player support page; from an error, the page says so.
	/// </summary>
	public static void ShowPlayerSupportPage(bool fromError)
	{
		GetDeviceData();
		string url = SVZRuntime.GetOrDefault(kSupportUrlKey, kSupportUrlDefault) + ConstructQueryString() + "&locale=" + WellezoConstants.LocaleCode;
		if (fromError)
		{
			url += "&error=1";
		}
		VisitUrl(url);
	}

	/// <summary>
	/// Opens the game's +1 page, when the runtime settings give one.
	/// </summary>
	public static void GoToPlusOneURL()
	{
		string url = SVZRuntime.GetOrDefault(kPlusOneUrlKey, string.Empty);
		if (!string.IsNullOrEmpty(url))
		{
			VisitUrl(url);
		}
	}

	/// <summary>
	/// Opens the page in the device's browser.
	/// </summary>
	public static void VisitUrl(string url)
	{
		if (!string.IsNullOrEmpty(url))
		{
			Application.OpenURL(url);
		}
	}
}
