using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Wellezo.Core.Tasks;
using Wellezo.Core.Util;

namespace Wellezo.Dravalin.Services.Log
{
	/// <summary>
	/// Puts log entries and performance metrics in two batchers and sends each batch through the
	/// wrapped service in one call. Every Log call answers success once the entry is queued; a
	/// batch that fails as a whole is retried as the batcher settings say.
	/// </summary>
	public class BatchedLogService : LogServiceBase
	{
		private readonly LogServiceBase service;

		private readonly Batcher<LogEntry> logBatcher;
		private readonly Batcher<IPerformanceMetric> performanceBatcher;

		public BatchedLogService(LogServiceBase service, IHeartBeat heartBeat, BatcherSettings logBatcherSettings, BatcherSettings performanceBatcherSettings)
		{
			this.service = service;
			this.logBatcher = new Batcher<LogEntry>(heartBeat, this.SendLogBatch, logBatcherSettings);
			this.performanceBatcher = new Batcher<IPerformanceMetric>(heartBeat, this.SendPerformanceBatch, performanceBatcherSettings);
		}

		public override Task<Result> Log(string level, Dictionary<string, string> entry)
		{
			this.logBatcher.Add(new LogEntry(level, entry));
			return Task.FromResult(Result.Success());
		}

		public override Task<LogBatchResult> Log(IEnumerable<LogEntry> entries)
		{
			var results = new List<Result>();
			foreach (var entry in entries)
			{
				this.logBatcher.Add(entry);
				results.Add(Result.Success());
			}
			return Task.FromResult(new LogBatchResult(results));
		}

		public override Task<Result> LogPerformance(IPerformanceMetric metric)
		{
			this.performanceBatcher.Add(metric);
			return Task.FromResult(Result.Success());
		}

		public override Task<LogBatchResult> LogPerformance(IEnumerable<IPerformanceMetric> metrics)
		{
			var results = new List<Result>();
			foreach (var metric in metrics)
			{
				this.performanceBatcher.Add(metric);
				results.Add(Result.Success());
			}
			return Task.FromResult(new LogBatchResult(results));
		}

		public override void Dispose()
		{
			this.logBatcher.Dispose();
			this.performanceBatcher.Dispose();
			this.service.Dispose();
		}

		private void SendLogBatch(IEnumerable<LogEntry> entries, Action<BatchRetryType> callback)
		{
			this.service.Log(entries).Callback(task => callback(RetryType(task)));
		}

		private void SendPerformanceBatch(IEnumerable<IPerformanceMetric> metrics, Action<BatchRetryType> callback)
		{
			this.service.LogPerformance(metrics).Callback(task => callback(RetryType(task)));
		}

		/// <summary>
		/// A batch the service turned down as a whole, or that threw, is sent again; entries the
		/// service answered one by one are done, whatever each answer was.
		/// </summary>
		private static BatchRetryType RetryType(Task<LogBatchResult> task)
		{
			if (task.IsFaulted || task.IsCanceled || !task.Result.IsSuccessful)
			{
				return BatchRetryType.CountedRetry;
			}
			return BatchRetryType.None;
		}
	}
}
