/*
 * Flattens the inspector's name/value pairs into one alternating array before the base Awake
 * localizes. For example, two entries become [name0, value0, name1, value1].
 */
using UnityEngine;

[RequireComponent(typeof(UILabel))]
public class SVLocLabelWithReplacements : SVLocLabel
{
    public LocEntry[] Replacements;

    [System.Serializable]
    public class LocEntry
    {
        public string name;
        public string value;
    }

    /// <summary>
    /// Fills replacements before calling base.Awake, so the first localization already uses them.
    /// </summary>
    public new void Awake()
    {
        replacements = new object[Replacements.Length * 2];
        int i = 0;
        foreach (LocEntry entry in Replacements)
        {
            replacements[i] = entry.name;
            replacements[i + 1] = entry.value;
            i += 2;
        }
        base.Awake();
    }
}
