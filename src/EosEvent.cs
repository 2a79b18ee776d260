/*
 * Holds one experiment event and converts it two ways: a short-keyed dictionary for saving and a
 * readable dictionary for logging. GetBlobDataToSave and RestoreFromBlobData share the keys "e",
 * "t", "p" and "a", so a saved event can be rebuilt from its output.
 */
using System.Collections.Generic;

public class EosEvent
{
	public EosEvent(string experiment, EosEventType type, string payload, Dictionary<string, object> attributes)
	{
		ExperimentName = experiment;
		Type = type;
		Payload = payload;
		Attributes = attributes;
	}

	public string ExperimentName
	{
		get;
		private set;
	}

	public EosEventType Type
	{
		get;
		private set;
	}

	public string Payload
	{
		get;
		private set;
	}

	public Dictionary<string, object> Attributes
	{
		get;
		private set;
	}

	public BlobSaveDictionary GetBlobDataToSave()
	{
		BlobSaveDictionary dictionary = new BlobSaveDictionary();
		dictionary.Add("e", ExperimentName);
        // The enum is stored as its integer value, and RestoreFromBlobData casts it back.
        dictionary.Add("t", (int)Type);

        if (Payload != null)
        {
            dictionary.Add("p", Payload);
        }

		if (Attributes != null)
		{
			// The "a" entry is written only when there are attributes; on restore, Attributes
			// keeps its current value if "a" yields null.
			var attrs = new BlobSaveDictionary(Attributes.GetEnumerator(), true);
			dictionary.Add("a", attrs);
		}

		return dictionary;
	}

	public void RestoreFromBlobData(Dictionary<string, object> saveData)
	{
		Dictionary<string, object> attrs = WellezoUtil.GetDictionary(saveData, "a");
		if (attrs != null)
		{
			Attributes = new Dictionary<string, object>();
			foreach (var kvp in attrs)
			{
				Attributes.Add(kvp.Key, kvp.Value);
			}
		}

        ExperimentName = WellezoUtil.GetOrDefault(saveData, "e", "unknown");
        Type = (EosEventType)WellezoUtil.GetOrDefault(saveData, "t", 0);
        Payload = WellezoUtil.GetOrDefault(saveData, "p", (string) null);
	}

	public Dictionary<string, object> ToLogData()
	{
		Dictionary<string, object> result = new Dictionary<string, object>(4);
		result.Add("experiment", ExperimentName);
		result.Add("type", Type.ToString().ToLowerInvariant());
		if (Payload != null)
		{
			result.Add("eventPayload", Payload);
		}
		// Unlike the payload, attributes are added even when null.
		result.Add("attributes", Attributes);
		return result;
	}
}
