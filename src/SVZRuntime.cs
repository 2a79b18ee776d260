using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using Legacy.Wellezo.Dravalin;
using Legacy.Wellezo.Dravalin.ZMiniJSON;
using UnityEngine;

/// <summary>
/// The runtime settings the game service sends (values by name that tune the client without a
/// release). They are kept between launches in the preferences; the service is asked again at
/// start, when the player's alliance changes (some are the alliance's) and on CheckNow, and
/// ZRuntimeChanged is raised when they changed. The service's address is
/// ZRuntimeUrl (this machine unless set otherwise); when it does not answer the kept values stay.
/// </summary>
public sealed class SVZRuntime : MonoBehaviour
{
	const string kPrefsKey = "SVZRuntime.Values";
	const float kTimeoutSeconds = 10f;

	public static SVZRuntime Instance { get; private set; }

	/// <summary>
	/// Raised when the runtime settings changed.
	/// </summary>
	public static event Action ZRuntimeChanged;

	/// <summary>
	/// Where the runtime settings are fetched from.
	/// </summary>
	public static string ZRuntimeUrl = WellezoConstants.ServerUrl + "/zruntime";

	static Dictionary<string, object> _values;
	bool _checking;

	static Dictionary<string, object> Values
	{
		get
		{
			if (_values == null)
			{
				_values = Json.Deserialize(PlayerPrefs.GetString(kPrefsKey, "{}")) as Dictionary<string, object> ?? new Dictionary<string, object>();
			}
			return _values;
		}
	}

	void Awake()
	{
		Instance = this;
		SVStartupManager.AddInitializer(StartupInitializer, typeof(SVWellezoAuthInitializer));
		AllianceManager.CurrentAllianceChanged += CheckNow;
	}

	void OnDestroy()
	{
		AllianceManager.CurrentAllianceChanged -= CheckNow;
		if (Instance == this)
		{
			Instance = null;
		}
	}

	IEnumerator StartupInitializer()
	{
		return Fetch();
	}

	/// <summary>
	/// Asks the service for the runtime settings now.
	/// </summary>
	public void CheckNow()
	{
		if (!_checking)
		{
			StartCoroutine(Fetch());
		}
	}

	IEnumerator Fetch()
	{
		_checking = true;
		WWW request = new WWW(ZRuntimeUrl + "?playerId=" + SVGameManager.PlayerIDString);
		float deadline = Time.time + kTimeoutSeconds;
		while (!request.isDone && Time.time < deadline)
		{
			yield return null;
		}
		_checking = false;
		if (!request.isDone || !string.IsNullOrEmpty(request.error))
		{
			yield break;
		}
		Dictionary<string, object> fetched = Json.Deserialize(request.text) as Dictionary<string, object>;
		if (fetched == null)
		{
			yield break;
		}
		string text = Json.Serialize(fetched);
		if (text != Json.Serialize(Values))
		{
			_values = fetched;
			PlayerPrefs.SetString(kPrefsKey, text);
			if (ZRuntimeChanged != null)
			{
				ZRuntimeChanged();
			}
		}
	}

	/// <summary>
	/// The named setting as text, or the default (which may be null) when it is missing.
	/// </summary>
	public static string GetOrDefault(string key, string defaultValue)
	{
		return GetOrDefault<string>(key, defaultValue);
	}

	/// <summary>
	/// The named setting as the default's type, or the default when it is missing or of another
	/// kind.
	/// </summary>
	public static T GetOrDefault<T>(string key, T defaultValue)
	{
		object value;
		if (key == null || !Values.TryGetValue(key, out value) || value == null)
		{
			return defaultValue;
		}
		if (value is T)
		{
			return (T)value;
		}
		try
		{
			return (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
		}
		catch (Exception)
		{
			return defaultValue;
		}
	}

	/// <summary>
	/// The named setting as a list of strings (a list, or text split at commas); null when missing.
	/// </summary>
	public static List<string> GetList(string key)
	{
		object value;
		if (key == null || !Values.TryGetValue(key, out value) || value == null)
		{
			return null;
		}
		List<string> list = new List<string>();
		IList items = value as IList;
		if (items != null)
		{
			foreach (object item in items)
			{
				list.Add(item == null ? null : item.ToStringInvariant());
			}
			return list;
		}
		foreach (string part in value.ToStringInvariant().Split(','))
		{
			list.Add(part.Trim());
		}
		return list;
	}
}
