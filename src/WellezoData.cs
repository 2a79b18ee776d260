using System.Collections.Generic;
using Legacy.Wellezo.Dravalin;


/// <summary>
/// Model class that serializes to an empty object, that can be filled out at runtime.
/// </summary>
public class NoDataModel : ILoadJson
{
    /// <summary>
    /// Load in object data at run time.
    /// </summary>
    public bool LoadJson(object obj)
    {
        // Object may be associated with a rule file that does not have any experiment data. Simply return true in that case.
        return true;
    }
}

/// <summary>
/// This class should be used in the "exp" section of the client_and_party.jutl to get "SHARED" experiment data for the session.
/// </summary>
public class SessionDataModel : ILoadJson
{
    /// <summary>
    /// Experiment name mapped to variant number; null until LoadJson gets a dictionary.
    /// </summary>
    public Dictionary<string, int> sharedExperimentValues;

    public bool LoadJson(object obj)
    {
        // A non-dictionary input still returns true and leaves the values unset.
        Dictionary<string, object> data = obj as Dictionary<string, object>;
        if (data != null)
        {
            try
            {
                // Replaced on every load, so earlier values are dropped even if this load fails
                // part way.
                sharedExperimentValues = new Dictionary<string, int>();
                foreach(KeyValuePair<string, object> kvp in data)
                {
                    string key = kvp.Key;
                    Dictionary<string, object> value = kvp.Value as Dictionary<string, object>;
                    if (value != null)
                    {
                        // Entries whose value is not a dictionary are skipped; a missing variant
                        // counts as 0.
                        sharedExperimentValues[key] = value.GetOrDefault("variant", 0);
                    }
                }
            }
            catch (System.Exception)
            {
                // If the data misses a field return false to indicate that we have problem the loading at least partially.                
                return false;
            }
        }
        // Returns true also for null or non-dictionary input.
        return true;
    }
}
