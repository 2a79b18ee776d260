using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Wellezo.Core.Util;

namespace Wellezo.Dravalin.Services.Log
{
	/// <summary>
	/// The log service: log entries at a level and performance metrics, one at a time or in a
	/// batch.
	/// </summary>
	public abstract class LogServiceBase : ILogService
	{
		public abstract Task<Result> Log(string level, Dictionary<string, string> entry);

		public abstract Task<LogBatchResult> Log(IEnumerable<LogEntry> entries);

		public abstract Task<Result> LogPerformance(IPerformanceMetric metric);

		public abstract Task<LogBatchResult> LogPerformance(IEnumerable<IPerformanceMetric> metrics);

		public abstract void Dispose();
	}
}
