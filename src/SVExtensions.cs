using System.Collections.Generic;

/// <summary>
/// Small helpers for strings and key/value collections.
/// </summary>
public static class SVExtensions
{
    public static bool IsNullOrEmpty(this string str)
    {
        return string.IsNullOrEmpty(str);
    }
    public static bool IsNotNullOrEmpty(this string str)
    {
        return !string.IsNullOrEmpty(str);
    }

    /// <summary>
    /// Helper function to match extension methods from dictionary.
    /// </summary>
    /// <typeparam name="T1">The key type</typeparam>
    /// <typeparam name="T2">The value type</typeparam>
    /// <param name="list">The list</param>
    /// <param name="key">The key to search for</param>
    /// <returns>True if the key exists</returns>
    public static bool ContainsKey<T1, T2>(this List<KeyValuePair<T1, T2>> list, T1 key)
    {
        // Linear search, so cost grows with list length. A null Key throws on the Equals call.
        foreach (var item in list)
        {
            if (item.Key.Equals(key))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Converts the Dictionary into a list for LINQ uses
    /// </summary>
    public static List<KeyValuePair<T1, T2>> AsList<T1, T2>(this Dictionary<T1, T2> dictionary)
    {
        // The result is a copy; changing it does not change the dictionary. The order follows the
        // dictionary's enumeration order.
        List<KeyValuePair<T1, T2>> container = new List<KeyValuePair<T1, T2>>();
        foreach (var item in dictionary)
        {
            container.Add(item);
        }

        return container;
    }

    /// <summary>
    /// Prints a dictionary
    /// </summary>
    public static string PrettyPrintKeyValuePairs<T1,T2>(this Dictionary<T1, T2> dict)
    {
        string returning = "Dictionary Key Value Pairs:";

        foreach (KeyValuePair<T1, T2> kvp in dict)
        {
            // Repeated string concatenation builds a new string for every entry, so very large
            // dictionaries are slow to print.
            returning += "\nKey:  " + WellezoConvert.ToStringInvariant(kvp.Key) + "     Value:  " + WellezoConvert.ToStringInvariant(kvp.Value);
        }

        return returning;
    }
}
