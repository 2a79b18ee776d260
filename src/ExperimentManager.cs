/*
 * Stores experiment variants by name and resolves them for game code. PopulateExperiments seeds
 * defaults for server-fetched experiments and layers in values saved in PlayerPrefs. It then asks
 * the remote service for variants and waits up to three seconds for the results to be saved before
 * reloading them, and finally flags loading as done. GetExperimentVariant checks debug overrides
 * first, then stored values, then prototype defaults for experiments not yet pulled. OverrideData
 * uses the resolved variant to choose replacement values for prototype fields.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Collections;
using System.Text;
using Legacy.Wellezo.Dravalin;
using System.Linq;

public sealed class ExperimentManager : SVExperimentManagerBase 
{
    /// <summary>
    /// Raised whenever a lookup falls back to a prototype default because the experiment has no
    /// stored value and has not been pulled.
    /// </summary>
    public static event DefaultExperimentValueUsedHandler OnDefaultExperimentValueUsed;

    public void RaiseDefaultExperimentValueUsed(string experimentName, int val)
    {
        if (OnDefaultExperimentValueUsed != null)
        {
            OnDefaultExperimentValueUsed(experimentName, val);
        }
    }

    public delegate void DefaultExperimentValueUsedHandler(string experimentName, int val);

    //! global singleton access helper
    public static ExperimentManager Instance
    {
        get
        {
            return SVSingleton<ExperimentManager>.Get();
        }
    }

    /// <summary>
    /// Experiment name to current variant; created in Awake before base.Awake runs and set to null
    /// in OnDestroy.
    /// </summary>
    private Dictionary<string, int> _experiments;

    protected override System.Collections.IDictionary Experiments
    {
        get 
        {
            return _experiments;
        }
    }

    protected override System.Collections.IDictionary GetProtoExperiments ()
    {
        return PelneVexDatabase.GetDataByType<ProtoExperiment>(true);
    }

    protected override void InitializeExperiment (string experimentName, ProtoData experiment)
    {
        ProtoExperiment checkedExperiment = experiment as ProtoExperiment;
        if (experiment == null)
        {
            return;
        }

        // Overwrites any existing entry for the name with the prototype default; saved and pulled
        // values are applied later on top of it.
        _experiments[experimentName] = checkedExperiment.defaultValue;
    }

    protected override void LogExperimentValues ()
    {
        StringBuilder experimentLogBuilder = new StringBuilder();
        foreach (KeyValuePair<string, int> pair in _experiments)
        {
            // Names are right-aligned in a 64-character column, and each value is the resolved
            // variant, so a debug override shows instead of the stored value.
            experimentLogBuilder.AppendLine(pair.Key.PadLeft(64) + ":" + GetExperimentVariant(pair.Key));
        }
        ExperimentLog("Experiment Values:" + Environment.NewLine + experimentLogBuilder.ToString());
    }

    public override void Awake()
    {
        // Allocated before base.Awake so Experiments is already non-null while base initialization
        // runs.
        _experiments = new Dictionary<string, int>();
        base.Awake();
    }

    protected override void OnDestroy()
    {
        _experiments = null;
        WellezoUsersession.PlayerIDChanged -= OnPlayerIDChanged;
    }

    public int GetExperimentDefault( string experimentName )
    {
        ProtoExperiment protoExperiment = PelneVexDatabase.GetDataByTypeAndId<ProtoExperiment>(experimentName);
        // Returns 0 when no prototype exists with that name.
        return protoExperiment != null ? protoExperiment.defaultValue : 0;
    }

    public Dictionary<string, int> GetExperiments()
    {
        return _experiments;
    }

    /// <summary>
    /// Resolution order: override, stored value, prototype default. For example, an override of "2"
    /// returns 2. A non-numeric override falls through to the stored value. A name that is neither
    /// stored nor pulled gets its prototype default and raises the event. An empty name, or a
    /// pulled name with no stored value, returns 0.
    /// </summary>
    public int GetExperimentVariant( string experimentName )
    {
        int defaultValue = 0; // can't use NotFoundExperimentVariant because this is a user visible value, and we don't want that set to -1
        if (!string.IsNullOrEmpty(experimentName))
        {
            object val;
            if (_experimentOverrides.TryGetValue(experimentName, out val))
            {
                string valString = val as string;
                // A failed TryParse, like a failed TryGetValue below, leaves defaultValue at 0,
                // and that 0 is what reaches the final return.
                if (valString != null && int.TryParse(valString, out defaultValue))
                {
                    return defaultValue;
                }
            }

            if (_experiments != null && _experiments.TryGetValue( experimentName, out defaultValue ))
            {
                return defaultValue;
            }

            if (!IsExperimentPulled(experimentName))
            {
                defaultValue = GetExperimentDefault(experimentName);
                RaiseDefaultExperimentValueUsed(experimentName, defaultValue);
                return defaultValue;
            }
        }

        return defaultValue;
    }

    public override IEnumerator PopulateExperiments()
    {
        // Gives the database one end-of-frame wait to appear before the prototypes are read.
        if (PelneVexDatabase.instance == null)
        {
            yield return new WaitForEndOfFrame();
        }

        Dictionary<string, ProtoExperiment> experimentCollection = GetProtoExperiments() as Dictionary<string, ProtoExperiment>;
       
        if (experimentCollection.Count > 0)
        {
            foreach (ProtoExperiment checkedExperiment in experimentCollection.Values)
            {
                // Only experiments flagged for server fetch are seeded, so only they are requested
                // in PullExperiments and listed in the log.
                if ( !checkedExperiment.fetchFromServer )
                {
                    continue;
                }
                ProtoData data = checkedExperiment;
                InitializeExperiment( data.id, data);
            }

            // Previously saved variants overwrite the just-seeded defaults, so they are used if
            // the pull fails or is slow.
            LoadExperimentsFromPrefs();
            bool startedPull = PullExperiments();

            if (startedPull)
            {
                // Adds up frame times until three seconds pass; at 60 fps that is about 180
                // frames. If the pull callback has saved to prefs by then, the fresh values are
                // reloaded; otherwise loading continues with the current values.
                float experimentWaitTime = 0.0f;
                while (experimentWaitTime < 3f)
                {
                    if (_experimentsSavedToPrefs)
                    {
                        LoadExperimentsFromPrefs();
                        break;
                    }

                    experimentWaitTime += Time.deltaTime;
                    yield return new WaitForEndOfFrame();
                }
            }
        }

        // Set even when there are no experiments or the pull never started, so waiting code is
        // always released.
        ExperimentsLoaded = true;
        RaiseExperimentsInitialized();

        LogExperimentValues();
        // Subscribed only after population finishes; OnDestroy removes it.
        WellezoUsersession.PlayerIDChanged += OnPlayerIDChanged;
    }

    /// <summary>
    /// Returns false without a session or player id; true only means the request was sent, and
    /// results arrive later in the callback.
    /// </summary>
    protected override bool PullExperiments()
    {
        DapiClientV2 wellezo = DapiClientV2.Singleton;
        if ( wellezo.CurrentSessionObject == null || string.IsNullOrEmpty(wellezo.CurrentSessionObject.PlayerId) )
        {
            ExperimentLog( "PullExperiments: Session is null" );
            return false;
        }

        ExperimentLog("Requesting DAPI experiment values.");

        string playerId = wellezo.CurrentSessionObject.PlayerId;
        string[] experimentNames = _experiments.Keys.ToArray();

        WellezoExperimentManager.Singleton.LogAndGetMultiWithVariantName(experimentNames, (int)WellezoConstants.ClientId,
                 playerId, string.Empty, string.Empty, string.Empty, 0, true, 
                 delegate(Dictionary<string, object> data, string errMessage) {
                    if (data == null)
                    {
                        ExperimentLog("PullExperiments: data is null");
                        return;
                    }
                
                    foreach (string name in data.Keys)
                    {
                        int variant = _experiments[name];

                        var innerData = data[name] as Dictionary<string, object>;
                        // Entries without a "variant" key keep their current value and are not
                        // marked as pulled.
                        if (innerData != null && innerData.ContainsKey("variant"))
                        {
                            variant = Convert.ToInt32(innerData["variant"]);
                            // Marking a name as pulled stops GetExperimentVariant from falling
                            // back to the prototype default for it.
                            _experimentsPulled.Add(name);
                            _experimentsToSaveToPreferences[name] = variant;
                            _experiments[name] = variant;
                        }
                    }

                    // PopulateExperiments watches _experimentsSavedToPrefs to pick up these values
                    // while it waits.
                    SaveExperimentsToPrefs();
                 });

        return true;
    }

    protected override void LoadExperimentsFromPrefs()
    {
        if (PlayerPrefs.HasKey(kExperimentsOverridePrefKey))
        {
            // Overrides are replaced only when the stored JSON deserializes to a non-null
            // dictionary; otherwise the existing ones stay.
            var dict = (Dictionary<string, object>)ZMiniJSON.Json.Deserialize(PlayerPrefs.GetString(kExperimentsOverridePrefKey));
            if (dict != null)
            {
                _experimentOverrides = dict;
            }
        }

        if (PlayerPrefs.HasKey(kExperimentsPulled))
        {
            List<object> experimentsPulledList = ZMiniJSON.Json.Deserialize(PlayerPrefs.GetString(kExperimentsPulled)) as List<object>;
            // Whenever the key exists the pulled set is rebuilt from scratch, and any non-string
            // entries are skipped.
            _experimentsPulled = new HashSet<string>();
            
            if (experimentsPulledList != null)
            {
                foreach (object val in experimentsPulledList)
                {
                    if (val is string)
                    {
                        _experimentsPulled.Add((string)val);
                    }
                }
            }
        }

        if (PlayerPrefs.HasKey(kExperimentsPrefKey))
        {
            Dictionary<string, object> experimentsDictionary = (Dictionary<string, object>)ZMiniJSON.Json.Deserialize(PlayerPrefs.GetString(kExperimentsPrefKey));
            if (experimentsDictionary != null)
            {
                int outVariant = 0;
                foreach (KeyValuePair<string, object> pair in experimentsDictionary)
                {
                    // Each value is turned into an invariant string before parsing, so a variant
                    // stored as a number or as a string both read back; unparsable entries keep
                    // their current value.
                    if (int.TryParse(WellezoConvert.ToStringInvariant(pair.Value), out outVariant))
                    {
                        _experiments[pair.Key] = outVariant;
                    }
                }
            }
            else
            {
                experimentsDictionary = new Dictionary<string, object>();
            }
        
            // The loaded dictionary becomes the set to save, so later saves keep entries already
            // stored.
            _experimentsToSaveToPreferences = experimentsDictionary;
        }
    }
    
    protected override void OverrideData(List<ProtoDataOverride> overrides)
    {
        foreach (ProtoDataOverride dataOverride in overrides)
        {
            string name = dataOverride.experimentName;
            // The variant is compared as text; for example, variant 1 looks up the override value
            // registered for "1", and null means none is set for it.
            string variantString = GetExperimentVariant(name).ToString();
            string val = dataOverride.GetValueForString(variantString);
            if (val != null)
            {
                string fieldIndex = dataOverride.overrideFieldIndex;
                RaiseOverrideValue(dataOverride.protoObjectId, fieldIndex, val);
            }
        }
    }

    public static object getExperimentVariant(ProtoExpressionEvalContext evalContext, object[] args)
    {
        // Exposes variant lookup to prototype expressions, which must pass exactly the experiment
        // name.
        ProtoExpression.CheckArgCount("getExperimentVariant", args, "experimentName");
        var experimentName = (string)args[0];
        return Instance.GetExperimentVariant(experimentName);
    }

    public void Debug_SetExperimentOverride(string experimentName, int variant)
    {
        if (string.IsNullOrEmpty(experimentName))
        {
            return;
        }
        
        // Stored as an invariant string, the same form GetExperimentVariant parses, then announced
        // and written to the user blob immediately.
        _experimentOverrides[experimentName] = WellezoConvert.ToStringInvariant(variant);
        RaiseNewExperimentOverrides();
        SVGameManager.Instance.SaveUserBlob(true);
    }
}
