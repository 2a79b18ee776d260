/*
 * Carries the settings passed along with a loot table name and gives the struct value equality
 * over them, compared field by field. The constructor fills defaults: no heroes, no skip, one
 * multiple, no boost overrides and a distance of 1. A default(LootArgs) has Multiple and Dist at 0
 * instead, so it never equals a constructed value.
 */
using System.Collections.Generic;
using System.Linq;

public struct LootArgs : System.IEquatable<LootArgs>
{
    public string LootTableName;
    public IEnumerable<string> Heroes;
    public float POISkip;
    public int Multiple;
    public List<Boost> BoostOverrides;
    public int Dist;

    public LootArgs(string lootTableName)
    {
        LootTableName = lootTableName;
        Heroes = null;
        POISkip = 0;
        Multiple = 1;
        BoostOverrides = null;
        Dist = 1;
    }

    /// <summary>
    /// Both null counts as equal for each collection, while null against non-null counts as
    /// different.
    /// </summary>
    public bool Equals(LootArgs otherLootArgs)
    {
        if (otherLootArgs.LootTableName != LootTableName)
            return false;

        // heroes
        if (Heroes != null && otherLootArgs.Heroes == null)
            return false;
        else if (otherLootArgs.Heroes != null && Heroes == null)
            return false;
        else if (Heroes != null)
        {
            // Counts are compared first because the pairwise loop below stops at the shorter
            // sequence; order matters, so ["a","b"] differs from ["b","a"]. Count enumerates the
            // sequence, so Heroes is walked more than once.
            int numHeroes = Heroes.Count<string>();
            if (numHeroes != otherLootArgs.Heroes.Count<string>())
                return false;

            var enumerator = Heroes.GetEnumerator();
            var otherEnumerator = otherLootArgs.Heroes.GetEnumerator();

            while (enumerator.MoveNext() && otherEnumerator.MoveNext())
            {
                // String inequality compares contents, not references.
                if (enumerator.Current != otherEnumerator.Current)
                    return false;
            }
        }

        // other params
        if (POISkip != otherLootArgs.POISkip)
            return false;

        if (Multiple != otherLootArgs.Multiple)
            return false;

        // boost overrides
        if (BoostOverrides != null && otherLootArgs.BoostOverrides == null)
            return false;
        else if (otherLootArgs.BoostOverrides != null && BoostOverrides == null)
            return false;
        else if (BoostOverrides != null)
        {
            if (BoostOverrides.Count != otherLootArgs.BoostOverrides.Count)
                return false;

            for (int i = 0; i < BoostOverrides.Count; i++)
            {
                Boost boost = BoostOverrides[i];
                Boost otherBoost = otherLootArgs.BoostOverrides[i];

                // Boosts match by id alone, position by position; their other members are ignored.
                if (boost.id != otherBoost.id)
                    return false;
            }
        }

        if (Dist != otherLootArgs.Dist)
            return false;

        return true;
    }
}
