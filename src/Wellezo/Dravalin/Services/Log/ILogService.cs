/*
 * Disposable asynchronous logging contract. A single entry or single metric returns a Result,
 * while an enumerable batch returns a LogBatchResult.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Wellezo.Core.Util;

namespace Wellezo.Dravalin.Services.Log
{
    public interface ILogService : IDisposable
    {
      Task<Result> Log(string level, Dictionary<string, string> entry);

      Task<LogBatchResult> Log(IEnumerable<LogEntry> entries);

      Task<Result> LogPerformance(IPerformanceMetric metric);

      Task<LogBatchResult> LogPerformance(IEnumerable<IPerformanceMetric> metrics);
    }
}
