/*
 * Delegate signature that takes a string-keyed object dictionary and an error message string.
 */
using System.Collections.Generic;

namespace Legacy.Wellezo.Dravalin
{
    public delegate void BFCallback(Dictionary<string, object> data, string errorMessage);
}
