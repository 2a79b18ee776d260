/*
 * Stores per-player float tuning values and long timestamps by string id and seeds the floats from
 * initialTuning in Awake. Both maps are saved and restored through user-blob callbacks registered
 * with the game manager, and setters raise static change events. Static helpers resolve
 * ProtoTuning records to fixed or evaluated values, several registered as ProtoExpression
 * functions so data expressions can read tuning. Static access goes through Instance, set in the
 * constructor and cleared in OnDestroy.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Globalization;

using UnityEngine;

/// <summary>
/// One inspector seed entry; Awake copies each into the float map, a later duplicate key
/// overwriting an earlier one.
/// </summary>
[Serializable]
[StructLayout(LayoutKind.Sequential)]
public class TuningKeyValues
{
	public string key;
	public float value;
}

/// <summary>
/// Global playerState values for in game features.
/// </summary>
public sealed class TuningManager : MonoBehaviour, IUserBlobCallbacks2
{
	public static TuningManager Instance;
	
	public TuningManager()
	{
		// Instance is set in the constructor, before Awake; the class is sealed, so this check
		// always passes.
		if (GetType() == typeof(TuningManager))
			Instance = this;
	}
	
	
	// event triggered when tuning value is changed
	public delegate void TuningValueChangeHandler(string valueId, float newValue);
	public static event TuningValueChangeHandler OnTuningValueChanged;

	public static void RaiseTuningValueChanged(string valueId, float newValue)
	{
		if (OnTuningValueChanged != null)
			OnTuningValueChanged(valueId, newValue);
	}
	
	// event triggered when tuning timestamp is changed
	public delegate void TuningTimestampChangeHandler(string valueId, long newValue);
	public static event TuningTimestampChangeHandler OnTuningTimestampChanged;

	public static void RaiseTuningTimestampChanged(string valueId, long newValue)
	{
		if (OnTuningTimestampChanged != null)
			OnTuningTimestampChanged(valueId, newValue);
	}
	
	/// <summary>
	/// Read only in Awake, whose foreach throws if the list is null.
	/// </summary>
	public List<TuningKeyValues> initialTuning;
	
	Dictionary<string, float> playerStates = new Dictionary<string, float>();

#region tuning timestamps

	Dictionary<string, long> playerTimestamps = new Dictionary<string, long>();
#endregion
	
	// Serialize blob save data.
    public BlobSaveDictionary GetBlobDataToSave()
    {        
		BlobSaveDictionary blobDictionary = new BlobSaveDictionary();
		// Both maps go under fixed names that RestoreFromBlobData reads back.
		blobDictionary["playerStates"] = new BlobSaveDictionary(playerStates.GetEnumerator(), true);
		blobDictionary["playerTimestamps"] = new BlobSaveDictionary(playerTimestamps.GetEnumerator(), true);
		return blobDictionary;
    }
	
	public void RestoreFromBlobData(Dictionary<string, object> membersAndValues)
	{
		if (membersAndValues.ContainsKey("playerStates"))
		{
			Dictionary<string, object> playerStatesDictionary = membersAndValues.GetDictionary("playerStates");
			// A map is cleared only when its key is present, so a blob lacking one keeps whatever
			// the map already held, such as Awake's seeds.
			playerStates.Clear();
			foreach(var pair in playerStatesDictionary)
			{
				// Invariant culture makes a stored string such as "1.5" parse the same on every
				// device locale; an unconvertible value throws.
				playerStates[pair.Key] = Convert.ToSingle(pair.Value, CultureInfo.InvariantCulture.NumberFormat);
			}
		}

		if (membersAndValues.ContainsKey("playerTimestamps"))
		{
			Dictionary<string, object> playerStatesTimestamps = membersAndValues.GetDictionary("playerTimestamps");
			playerTimestamps.Clear();
			foreach(var pair in playerStatesTimestamps)
			{
				playerTimestamps[pair.Key] = Convert.ToInt64(pair.Value, CultureInfo.InvariantCulture.NumberFormat);
			}
		}
	}

	public void Awake()
	{
		// Register with the GameManager for save data
        SVGameManager svGameManager = SVGameManager.Instance;
        // Without a game manager the values are never saved.
        if (svGameManager != null)
        {
            svGameManager.RegisterComponentForUserBlob(this);
        }

		// Add the initial tunable values
		foreach(TuningKeyValues tuningValue in initialTuning)
		{
			// Seeds overwrite any existing value under the same key.
			playerStates[tuningValue.key] = tuningValue.value;
		}
		ProtoExpressionInit();
	}

	[ProtoExpressionMethodTableSetup]
	private static void ProtoExpressionInit()
	{
		// Each entry maps an expression function name and its single argument name to a static
		// handler in this class.
		ProtoExpression.RegisterFunction("TuningValue", "valueId", TuningValue);
		ProtoExpression.RegisterFunction("DynamicTuningValue", "valueId", DynamicTuningValue);
		ProtoExpression.RegisterFunction("DynamicTuningValueAsFloat", "valueId", DynamicTuningValueAsFloat);
		ProtoExpression.RegisterFunction("DTValueWithSettingsId", "settingId", DTValueWithSettingsId);
		ProtoExpression.RegisterFunction("EvaluateTuning", "tuningId", EvaluateTuning);
	}

	void OnDestroy()
	{
		// After this the static helpers fall back to zero results.
		Instance = null;
	}

    public void SetTuningValue(string valueId, float newValue)
    {
		playerStates[valueId] = newValue;
		// The event fires even when the value is unchanged.
		RaiseTuningValueChanged(valueId, newValue);
    }

	public float GetTuningValue(string valueId)
	{
		if (playerStates.ContainsKey(valueId))
			return playerStates[valueId];

		return 0f;
	}

    public void SetTuningTimestamp(string valueId, long newValue)
    {
		playerTimestamps[valueId] = newValue;
		RaiseTuningTimestampChanged(valueId, newValue);
    }

	public void RemoveTuningTimestamp(string valueId)
	{
		playerTimestamps.Remove(valueId);
		// Removal is reported with -1, even when the id was absent.
		RaiseTuningTimestampChanged(valueId, -1);
	}

	public long GetTuningTimestamp(string valueId)
	{
		if (playerTimestamps.ContainsKey(valueId))
			return playerTimestamps[valueId];

		return 0;
	}

	/// <summary>
	/// Gives 0 without an instance or a ProtoTuning for the id; a record with a stringValue is cast
	/// straight to int, otherwise it is evaluated as an expression with 0 as the default.
	/// </summary>
	public static int GetDynamicTuningValue(string tuningValueID)
	{
		int tuningValue = 0;
		if (Instance != null)
		{
			ProtoTuning protoTuing = Instance.GetProtoTuning(tuningValueID);
			if(null != protoTuing)
			{
			    if (protoTuing.stringValue != null)
			    {
				    tuningValue = (int)protoTuing;
			    }
			    else
			    {
				    tuningValue = Instance.EvaluateTuningValue((ProtoExpression)protoTuing);
			    }
			}		
		}
		return tuningValue;
	}

    /// <summary>
    /// Float counterpart with the same lookup order and 0.0 fallbacks.
    /// </summary>
    public static float GetDynamicTuningValueAsFloat(string tuningValueID)
    {
        float tuningValue = 0.0f;
		if (Instance != null)
		{
			ProtoTuning protoTuning = Instance.GetProtoTuning(tuningValueID);
			if (null != protoTuning)
			{
	            if (protoTuning.stringValue != null)
	            {
		            tuningValue = (float)protoTuning;
	            }
	            else
	            {
		            tuningValue = Instance.EvaluateTuningValueAsFloat((ProtoExpression)protoTuning);
	            }
			}
		}
        return tuningValue;
    }

	#region ProtoExpression functions
	
	/// <summary>
	/// Handlers check the argument count and cast the first argument to string, which throws
	/// InvalidCastException for a non-string.
	/// </summary>
	public static object TuningValue(ProtoExpressionEvalContext evalContext, object[] args)
	{
		ProtoExpression.CheckArgCount("TuningValue", args, "valueId");

		string valueId = (string)args[0];

		if (Instance != null)
			return Instance.GetTuningValue(valueId);
		else
			return 0f;
	}


	public static object DynamicTuningValue(ProtoExpressionEvalContext evalContext, object[] args)
	{
		ProtoExpression.CheckArgCount("DynamicTuningValue", args, "valueId");
		string valueId = (string)args[0];

		if (Instance != null)
		{
			// Boxes an int, unlike the float handlers beside it.
			return GetDynamicTuningValue(valueId);
		}
		return 0;
	}

    public static object DynamicTuningValueAsFloat(ProtoExpressionEvalContext evalContext, object[] args)
    {
        ProtoExpression.CheckArgCount("DynamicTuningValueAsFloat", args, "valueId");
        string valueId = (string)args[0];

        if (Instance != null)
        {
            return GetDynamicTuningValueAsFloat(valueId);
        }
        return 0.0f;
    }

	public static object DTValueWithSettingsId(ProtoExpressionEvalContext evalContext, object[] args)
	{
		ProtoExpression.CheckArgCount("DTValueWithSettingsId", args, "settingId");
		
		string settingId = (string)args[0];
		// The argument names a setting whose value is itself a tuning id: a setting holding "X"
		// yields the float tuning for "X".
		string tuningId = (string)PelneVexDatabase.GetSetting(settingId);

		if (Instance != null)
		{
			return GetDynamicTuningValueAsFloat(tuningId);
		}
		return 0.0f;
	}
	
	public static object EvaluateTuning(ProtoExpressionEvalContext evalContext, object[] args)
	{
		ProtoExpression.CheckArgCount("EvaluateTuning", args, "tuningId");
		string tuningId = (string)args[0];
		
		// No Instance check here; GetDynamicTuningValue performs it.
		return GetDynamicTuningValue(tuningId);
	}
	
	public int EvaluateTuningValue(ProtoExpression expression)
	{
		return (expression == null) ? 0 :  expression.EvaluateOrDefault(0);
	}
	
    public float EvaluateTuningValueAsFloat(ProtoExpression expression)
    {
		return (expression == null) ? 0.0f : (float)expression.EvaluateOrDefault(0.0f);
    }	
	#endregion
	
	public ProtoTuning GetProtoTuning(string protoId)
	{
		// Callers treat a null result as no tuning for that id.
		return PelneVexDatabase.GetDataByTypeAndId<ProtoTuning>(protoId);
	}



	#region Tuning Timestamp Expression Functions
	public static object TuningTimestamp(ProtoExpressionEvalContext evalContext, object[] args)
	{
		ProtoExpression.CheckArgCount("TuningTimestamp", args, "valueId");
		string valueId = (string)args[0];

		if (Instance != null)
		{
			return Instance.GetTuningTimestamp(valueId);
		}
		return 0L;
	}
	
	public static object IsPastTuningTimestamp(ProtoExpressionEvalContext evalContext, object[] args)
	{
		ProtoExpression.CheckArgCount("IsPastTuningTimestamp", args, "valueId", "offset");
		string valueId = (string)args[0];
		int offset = Convert.ToInt32(args[1]);

		// An unset timestamp counts as 0.
		long timestamp = (Instance != null) ? Instance.GetTuningTimestamp(valueId) : 0;

		// With timestamp 1000 and offset 60 this turns true once CurrentUnix reaches 1061.
		return SVTime.CurrentUnix() > (timestamp + offset);
	}

	public static object IsBeforeTuningTimestamp(ProtoExpressionEvalContext evalContext, object[] args)
	{
		ProtoExpression.CheckArgCount("IsBeforeTuningTimestamp", args, "valueId", "offset");
		if (Instance == null)
			return false;
		
		string valueId = (string)args[0];
		int offset = Convert.ToInt32(args[1]);

		long timestamp = (Instance != null) ? Instance.GetTuningTimestamp(valueId) : 0;
		
		// Inverse of IsPastTuningTimestamp for the same inputs, except that without an instance it
		// returns false before reading arguments.
		return SVTime.CurrentUnix() <= (timestamp + offset);
	}

	#endregion

	
}
