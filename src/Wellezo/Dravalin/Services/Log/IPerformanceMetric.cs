/*
 * Names a performance metric and converts it into a JSON-style dictionary.
 */
using System.Collections.Generic;

namespace Wellezo.Dravalin.Services.Log
{
    public interface IPerformanceMetric
    {
      string Metric { get; }

      Dictionary<string, object> ToJson();
    }
}
