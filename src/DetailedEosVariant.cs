using System.Collections.Generic;

/// <summary>
/// This is a pure data object representing a specific variant of an experiment. 
/// It contains the definition of the variant as well as its variable's values.
/// </summary>
public class DetailedEosVariant
{
    public string variantName; // The name of the variant
    public Dictionary<string, object> variables; // A key-value pair of variables in the variant e.g. {jam : 0, butter : 2}
    /// <summary>
    /// Free text that no shown code reads.
    /// </summary>
    public string description;
}
