using System.Collections.Generic;

/// <summary>
/// An assignment of one experiment variant with its variables; isValid is recomputed against the
/// proto database by every constructor.
/// </summary>
public class EosExperiment
{
	// The name of the experiment.
	public string experimentName;
	// The variant/option name for this experiment.
	public string variant;
	// A string to pass along payload data. Defaults to null.
	public string eventPayload;
	// A dictionary of variable assignments that correspond to the provided variant assignment. Defaults to null.
	public Dictionary<string, object> variables;

	// Used to indicate to the platform whether this experiment is valid or not
	public bool isValid;

	/// <summary>
	/// Constructor used for loading data from a dictionary.
	/// </summary>
	/// <param name="rawData">A Dictionary of raw data to populate the EosExperiment object.</param>
	public EosExperiment(Dictionary<string, object> rawData)
	{
		// The experimentName, variant and variables keys must be present or the indexer throws;
		// only payload is optional.
		experimentName = (string)rawData["experimentName"];
		variant = (string)rawData["variant"];
		variables = (Dictionary<string, object>)rawData["variables"];
		eventPayload = rawData.ContainsKey("payload") ? (string)rawData["payload"] : null;
		validate();
	}

	/// <summary>
	/// Constructor any time we need to allow for a payload.
	/// </summary>
	public EosExperiment(string experimentName, string variant, Dictionary<string, object> variables = null,
		string payload = null)
	{
		this.experimentName = experimentName;
		this.variant = variant;
		this.variables = variables;
		eventPayload = payload;
		validate();
	}

	/// <summary>
	/// Used to serialize an EosExperiment object to a Dictionary.
	/// </summary>
	public Dictionary<string, object> SerializableData
	{
		get
		{
			// Always writes a payload key, even when it is null, so the dictionary constructor
			// reads it back as null.
			return new Dictionary<string, object>
			{
				{"experimentName", experimentName},
				{"variant", variant},
				{"variables", variables},
				{"payload", eventPayload}
			};
		}
	}

	/// <summary>
	/// Validates this experiment
	/// </summary>
	public void validate()
	{
		// An experiment with no proto entry is always invalid.
		ProtoEosExperiment proto = PelneVexDatabase.GetDataByTypeAndId<ProtoEosExperiment>(experimentName);

		// If there's no proto data for this experiment, exit
		if (proto == null)
		{
			isValid = false;
			return;
		}

		// If variant isn't valid, exit
		if (!proto.isValidVariant(variant))
		{
			isValid = false;
			return;
		}

		// If validators exist and there are key-value pairs in the variables, validate
		if (proto.validators != null && proto.validators.Length > 0 && variables != null)
		{
			foreach (KeyValuePair<string, object> variable in variables)
			{
				// If the variable key is not valid, exit
				if (!proto.isValidVariable(variable.Key))
				{
					isValid = false;
					return;
				}

				// If validation fails, exit
				foreach (ProtoEosExperiment.ValueValidator validator in proto.validators)
				{
					if (validator.matches(variant, variable.Key) &&
						!validator.evaluate(experimentName, variant, variable.Key, variable.Value.ToString()))
					{
						isValid = false;
						return;
					}
				}
			}
		}

		// Otherwise it's valid!
		isValid = true;
	}
}
