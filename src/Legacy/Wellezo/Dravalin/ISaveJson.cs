/*
 * Contract whose single method returns a string-keyed object dictionary.
 */
using System.Collections.Generic;

namespace Legacy.Wellezo.Dravalin
{
    public interface ISaveJson
    {
        Dictionary<string, object> SaveJson();
    }
}
