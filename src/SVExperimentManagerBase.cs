using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using Legacy.Wellezo.Dravalin;

public abstract class SVExperimentManagerBase : MonoBehaviour, IUserBlobCallbacks2
{
	public string	kLogGroup = "SVExperimentManager";

	protected string kExperimentsPrefKey = "Experiments";
	
	protected Dictionary<string, object> _experimentsToSaveToPreferences = new Dictionary<string, object>();
	protected bool	_experimentsSavedToPrefs = false;

	protected string kExperimentsOverridePrefKey = "ExperimentsOverride";
	protected Dictionary<string, object> _experimentOverrides = new Dictionary<string, object>();

	protected static string kExperimentsPulled = "ExperimentsPulled";
	protected static HashSet<string> _experimentsPulled = new HashSet<string>();
	
	protected float pollTimer;
	protected string kPullRateKey = "ExperimentsPullRateMinutes";

	public delegate void ExperimentsInitializedHandler();

	public bool ExperimentsLoaded { get; protected set; }

	/// <summary>
	/// The pull is waited on for at most about three seconds of frame time before startup continues
	/// with cached values.
	/// </summary>
	protected const float kSecondsToWaitOnExperiments = 3.0f;  // Make true async if this takes longer

	public event ExperimentsInitializedHandler ExperimentsInitialized;

	protected void RaiseExperimentsInitialized()
	{
		if (ExperimentsInitialized != null)
			ExperimentsInitialized();
	}

	public static event Action OnNewExperimentOverrides;

	public void RaiseNewExperimentOverrides()
	{
		if (OnNewExperimentOverrides != null)
			OnNewExperimentOverrides();		
	}

	public delegate void OnOverrideValueHandler(string id, string path, string overrideValue);

	public static event OnOverrideValueHandler OnOverrideValue;

	protected static void RaiseOverrideValue( string id, string path, string overrideValue )
	{
		if( OnOverrideValue != null )
			OnOverrideValue( id, path, overrideValue );
	}

	protected abstract IDictionary Experiments { get; }
	protected abstract void LogExperimentValues();
	protected abstract void InitializeExperiment(string experimentName, ProtoData experiment);
	protected abstract bool PullExperiments();
	protected abstract void LoadExperimentsFromPrefs();
	protected abstract IDictionary GetProtoExperiments();
	protected abstract void OverrideData(List<ProtoDataOverride> overrides);

	public virtual void Awake()
	{
		ExperimentsLoaded = false;

		// Experiments populate only after the auth initializer, since pulls need a session.
		SVStartupManager.AddInitializer(PopulateExperiments, typeof(SVWellezoAuthInitializer));
		SVGameManager.Instance.RegisterComponentForUserBlob (this);

		SetPollTimer();
	}

	protected virtual void OnDestroy()
	{
		WellezoUsersession.PlayerIDChanged -= OnPlayerIDChanged;
	}

	public virtual IEnumerator PopulateExperiments()
	{
		//wait for end of frame to allow other classes to be created.
		if (PelneVexDatabase.instance == null)
			yield return new WaitForEndOfFrame();

		IDictionary experimentCollection = GetProtoExperiments();

		// Initialize all experiments
		foreach (object experimentObject in experimentCollection.Values)
		{
			// Every entry must be ProtoData; any other value makes p null and the id access
			// throws.
			ProtoData p = experimentObject as ProtoData;
			InitializeExperiment(p.id, p);
		}
		
		// Cached values are loaded first so the game has experiments even if the pull never
		// completes.
		LoadExperimentsFromPrefs();
		bool startedPull = PullExperiments();

		if(startedPull)
		{
			float experimentWaitTime = 0.0f;
			while(kSecondsToWaitOnExperiments > experimentWaitTime)
			{
				// A finished pull saves to prefs; reloading then picks up the fresh values.
				if(_experimentsSavedToPrefs)
				{
					LoadExperimentsFromPrefs();
					break;
				}

				experimentWaitTime += Time.deltaTime;
				yield return new WaitForEndOfFrame();
			}
		}

		ExperimentsLoaded = true;
		
		// Override data settings
		// Make sure prefs are loaded
		if (!_experimentsSavedToPrefs)
		{
			OverrideData();
		}

		RaiseExperimentsInitialized();

		// Subscribed after the first load so an ID change during startup does not start a second
		// pull.
		WellezoUsersession.PlayerIDChanged += OnPlayerIDChanged;
	}

	protected bool IsExperimentPulled(string experimentName)
	{
		return _experimentsToSaveToPreferences.ContainsKey(experimentName);
	}



	protected void ExperimentLog(string message)
	{
	}

	protected void SaveExperimentsToPrefs()
	{
		PlayerPrefs.SetString(kExperimentsPrefKey, ZMiniJSON.Json.Serialize( _experimentsToSaveToPreferences ));
		PlayerPrefs.Save();
		_experimentsSavedToPrefs = true;
		OverrideData();
	}

	public void ClearExperimentPrefs()
	{
		//clear the prefs
		_experimentsToSaveToPreferences = new Dictionary<string, object>();
		SaveExperimentsToPrefs();
	}

	protected void OnPlayerIDChanged(string newID, string oldID)
	{
		//check if the current session id changed and it matches the new player id
		if(DapiClientV2.Singleton.CurrentSessionObject != null &&
		   DapiClientV2.Singleton.CurrentSessionObject.PlayerId == newID)
		{
			//trigger an experiment pull
			PullExperiments();
		}
	}

	#region instrumentation (::legacy = PlayerBlob region)

	public BlobSaveDictionary GetBlobDataToSave() 
	{
		return new BlobSaveDictionary(_experimentOverrides.GetEnumerator(), true);
	}

	public virtual void RestoreFromBlobData(Dictionary<string, object> membersAndValues)
	{
		bool experimentOverrideChanged = false;
				
		//if a value was added/removed from the experiments then we know something changed
		if(membersAndValues == null ? _experimentOverrides.Count > 0 : _experimentOverrides.Count != membersAndValues.Count)
		{
			experimentOverrideChanged = true;
		}
		else
		{
			object objFromBlob;
			object objFromPref;
			//check to make sure values are the same
			foreach(string key in _experimentOverrides.Keys)
			{
				// Any key missing from either side, or a non-string value, counts as a change.
				if((membersAndValues.TryGetValue(key, out objFromBlob) && 
					_experimentOverrides.TryGetValue(key, out objFromPref) && 
					objFromBlob is string && objFromPref is string &&
					CompareExperimentObjectValues(objFromBlob, objFromPref)))
				{
					//if values match, continue through the loop
					continue;
				}
				
				//there's an override from the blob, so we should reload the data
				experimentOverrideChanged = true;
				break;
			}
		}
		
		// A null blob is stored as an empty set so later reads need no null checks.
		_experimentOverrides = membersAndValues ?? new Dictionary<string, object>();
		
		//don't nede to Save() here as it is called after RestoreFromBlob is called
		PlayerPrefs.SetString(kExperimentsOverridePrefKey, ZMiniJSON.Json.Serialize(_experimentOverrides));
		
		if(experimentOverrideChanged)
		{
			OverrideData();
		}
	}

	protected virtual bool CompareExperimentObjectValues(object objFromBlob, object objFromPref)
	{
		return (string)objFromBlob == (string)objFromPref;
	}

	#endregion

	/*
	 *  This function will search through the override tables and set the appropriate data
	 */
	void OverrideData(string experimentName = null)
	{
		List<ProtoDataOverride> overrides = new List<ProtoDataOverride>(0);

		// find our override tables
		Dictionary<string, ProtoDataOverrideTable> overrideTables = PelneVexDatabase.GetDataByType<ProtoDataOverrideTable>();
		if (overrideTables != null && overrideTables.Count > 0)
		{
			// Loop through our override tables
			foreach (ProtoDataOverrideTable table in overrideTables.Values)
			{
				// Loop through our overrides
				ProtoDataOverride[] tableOverrides = table.Entries;
				if (tableOverrides != null)
				{
					for (int i = 0; i < tableOverrides.Length; i++)
					{
						// A null or empty name keeps every entry from every table.
						if (!string.IsNullOrEmpty(experimentName) && experimentName != tableOverrides[i].experimentName)
							continue;
						overrides.Add(tableOverrides[i]);
					}
				}
			}	
		}
		
		OverrideData( overrides );
        LogExperimentValues();

        // Call function passed in for init
        RaiseNewExperimentOverrides();

		TormeVexNotifications.RaiseNewExperimentOverrides();
    }

	private void SetPollTimer()
	{
		// The setting is in minutes, default 30, so the timer starts at 1800 seconds.
		pollTimer = SVZRuntime.GetOrDefault(kPullRateKey, 30) * 60;
	}

	public void Update()
	{
		// A rate of zero or less stops polling entirely, and no countdown runs until experiments
		// are loaded.
		if(0 < pollTimer && ExperimentsLoaded)
		{
			pollTimer -= Time.deltaTime;
			
			//time for a re-pull!
			if(pollTimer <= 0)
			{
				PullExperiments();
				SetPollTimer();
			}
		}
	}
}
