using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using Legacy.Wellezo.Dravalin;
using Legacy.Wellezo.Dravalin.ZMiniJSON;
using UnityEngine;

/// <summary>
/// The experiments (EOS) the player takes part in: each experiment's variant by name ("Variant2"),
/// kept between launches in the preferences, and the experiment events (views, results) waiting to
/// be sent. Once the player is signed in the server is asked for the player's variants of the game
/// data's experiments (as ExperimentManager asks for its own); an experiment the player is not in
/// reads as its default in the data, else as the control variant, "Variant1".
/// </summary>
public sealed class EosManager : MonoBehaviour
{
	const string kPrefsKey = "EosManager.Variants";
	const string kControlVariant = "Variant1";
	const string kVariantPrefix = "Variant";
	const float kPullWaitSeconds = 3f;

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
	bool _pullAnswered;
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
		// The kept variants stand in when the server does not answer within the wait.
		if (PullVariants())
		{
			float waited = 0f;
			while (!_pullAnswered && waited < kPullWaitSeconds)
			{
				waited += Time.deltaTime;
				yield return null;
			}
		}
		ExperimentsLoaded = true;
		if (ExperimentsInitialized != null)
		{
			ExperimentsInitialized();
		}
		yield break;
	}

	/// <summary>
	/// Asks the server for the player's variants of the game data's experiments; false when there is
	/// no session or no experiment to ask for. The server numbers the variants (2 is "Variant2") and
	/// leaves out those the player is in none of, whose data default stands. The answer is kept in the preferences.
	/// </summary>
	bool PullVariants()
	{
		DapiClientV2 dapi = DapiClientV2.Singleton;
		Dictionary<string, ProtoEosExperiment> experiments = PelneVexDatabase.GetDataByType<ProtoEosExperiment>(true);
		if (dapi.CurrentSessionObject == null || string.IsNullOrEmpty(dapi.CurrentSessionObject.PlayerId) || experiments == null || experiments.Count == 0)
		{
			return false;
		}
		string[] names = new List<string>(experiments.Keys).ToArray();
		WellezoExperimentManager.Singleton.LogAndGetMultiWithVariantName(names, (int)WellezoConstants.ClientId, dapi.CurrentSessionObject.PlayerId, string.Empty, string.Empty, string.Empty, 0, true,
			(data, errorMessage) =>
			{
				if (data != null)
				{
					Array.ForEach(names, name => _variants.Remove(name));
					foreach (KeyValuePair<string, object> pair in data)
					{
						Dictionary<string, object> answer = pair.Value as Dictionary<string, object>;
						object variant;
						if (answer != null && answer.TryGetValue("variant", out variant))
						{
							_variants[pair.Key] = kVariantPrefix + Convert.ToInt32(variant, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
						}
					}
					PlayerPrefs.SetString(kPrefsKey, Json.Serialize(_variants));
				}
				_pullAnswered = true;
			});
		return true;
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
		ProtoEosExperiment experiment = experimentName != null ? PelneVexDatabase.GetDataByTypeAndId<ProtoEosExperiment>(experimentName) : null;
		return experiment != null && !string.IsNullOrEmpty(experiment.defaultValue) ? experiment.defaultValue : kControlVariant;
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
	/// Queues an event of the experiment and sends the queue to the track service, which sends it
	/// in its batches: each event as a count "eos_experiment" of the experiment, the player's
	/// variant and the event ("view", "result"). The queue waits while there is no track service.
	/// </summary>
	public void QueueExperimentEvent(string experimentName, EosEventType eventType)
	{
		_queuedEvents.Add(new KeyValuePair<string, EosEventType>(experimentName, eventType));
		Wellezo.Dravalin.Services.Track.ITrackService track = DRAVALINPackageManager.TrackService;
		if (track == null)
		{
			return;
		}
		foreach (KeyValuePair<string, EosEventType> queued in _queuedEvents)
		{
			track.LogCount("eos_experiment", 1, new Wellezo.Dravalin.Services.Track.Taxonomy(queued.Key, GetExperimentVariant(queued.Key), queued.Value.ToString().ToLowerInvariant()));
		}
		_queuedEvents.Clear();
	}
}
