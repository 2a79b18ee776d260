using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using Legacy.Wellezo.Dravalin.ZMiniJSON;
using UnityEngine;

/// <summary>
/// The experiments (EOS) the player takes part in: each experiment's variant by name ("Variant2"),
/// kept between launches in the preferences, and the experiment events (views, results) waiting to
/// be sent. Variants are read once the player is signed in; an experiment the player is not in
/// reads as the control variant, "Variant1".
/// </summary>
public sealed class EosManager : MonoBehaviour
{
	const string kPrefsKey = "EosManager.Variants";
	const string kControlVariant = "Variant1";

	public static EosManager Instance { get; private set; }

	/// <summary>
	/// Raised once the variants are read.
	/// </summary>
	public event Action ExperimentsInitialized;

	/// <summary>
	/// True once the variants are read.
	/// </summary>
	public bool ExperimentsLoaded { get; private set; }

	Dictionary<string, object> _variants = new Dictionary<string, object>();
	readonly List<KeyValuePair<string, EosEventType>> _queuedEvents = new List<KeyValuePair<string, EosEventType>>();

	void Awake()
	{
		Instance = this;
		SVStartupManager.AddInitializer(StartupInitializer, typeof(SVWellezoAuthInitializer));
	}

	void OnDestroy()
	{
		if (Instance == this)
		{
			Instance = null;
		}
	}

	IEnumerator StartupInitializer()
	{
		_variants = Json.Deserialize(PlayerPrefs.GetString(kPrefsKey, "{}")) as Dictionary<string, object> ?? new Dictionary<string, object>();
		ExperimentsLoaded = true;
		if (ExperimentsInitialized != null)
		{
			ExperimentsInitialized();
		}
		yield break;
	}

	/// <summary>
	/// The player's variant of the experiment.
	/// </summary>
	public string GetExperimentVariant(string experimentName)
	{
		object variant;
		if (experimentName != null && _variants.TryGetValue(experimentName, out variant) && variant != null)
		{
			return variant.ToString();
		}
		return kControlVariant;
	}

	/// <summary>
	/// The number of the player's variant ("Variant3" is 3).
	/// </summary>
	public int GetExperimentVariantAsInt(string experimentName)
	{
		string variant = GetExperimentVariant(experimentName);
		int end = variant.Length;
		int start = end;
		while (start > 0 && char.IsDigit(variant[start - 1]))
		{
			start--;
		}
		int number;
		if (start < end && int.TryParse(variant.Substring(start), NumberStyles.Integer, CultureInfo.InvariantCulture, out number))
		{
			return number;
		}
		return 1;
	}

	/// <summary>
	/// Queues an event of the experiment to be sent.
	/// </summary>
	public void QueueExperimentEvent(string experimentName, EosEventType eventType)
	{
		_queuedEvents.Add(new KeyValuePair<string, EosEventType>(experimentName, eventType));
	}
}
