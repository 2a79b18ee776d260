/*
 * Sends log entries and performance metrics to the log service as JSON POST requests, or holds
 * them in memory until the client has user authentication. Each public Log and LogPerformance call
 * posts at once when HasUserAuth or QueuesDisabled is true. Otherwise it appends to a queue,
 * subscribes once to the client's Ready event and returns success results straight away. When
 * Ready fires with user auth, the queues are swapped out and sent as batches, and each batch's
 * outcome is raised through QueuedLogResultsReceived. Server replies become Result or
 * LogBatchResult values, with any server error details folded into a formatted message.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using Wellezo.Core.JsonUtil;
using Wellezo.Core.Net;
using Wellezo.Core.Tasks;
using Wellezo.Core.Util;

using Wellezo.Dravalin;
using Wellezo.Dravalin.Services.Common;

namespace Wellezo.Dravalin.Services.Log
{
	public class LogService : LogServiceBase
	{
		private readonly IServiceClient serviceClient;
		private readonly ServicesSettings settings;
		private readonly IDeviceInfoDetector deviceInfoDetector;

		/// <summary>
		/// Handler currently attached to serviceClient.Ready. Null means there is no subscription,
		/// which lets ListenToSessionIsSet attach at most one handler however many items are
		/// queued.
		/// </summary>
		private EventHandler listener;

		/// <summary>
		/// Pending items held while there is no user auth. When flushed, these lists are replaced
		/// with fresh ones rather than cleared.
		/// </summary>
		private List<LogEntry> queuedLogEntries = new List<LogEntry>();
		private List<IPerformanceMetric> queuedPerformanceMetrics = new List<IPerformanceMetric>();

		/// <summary>
		/// Raised once per flushed queue with the real server outcome, because the callers that
		/// queued those items already got success results.
		/// </summary>
		public event EventHandler<QueuedLogResultEventArgs> QueuedLogResultsReceived;

		public LogService(IServiceClient serviceClient, ServicesSettings settings, IDeviceInfoDetector deviceInfoDetector)
		{
			this.serviceClient = serviceClient;
			this.settings = settings;
			this.deviceInfoDetector = deviceInfoDetector;
			this.QueuesDisabled = false;
		}

		/// <summary>
		/// When true, calls are posted even without user auth instead of being queued.
		/// </summary>
		public bool QueuesDisabled { get; set; }

		private void ListenToSessionIsSet()
		{
			if (this.listener == null)
			{
				this.listener = this.OnSessionIsSet;
				this.serviceClient.Ready += this.listener;
			}
		}

		private void OnSessionIsSet(object sender, EventArgs eventArgs)
		{
			// A Ready event without user auth leaves the handler attached and the queues intact,
			// so the flush waits for a later Ready.
			if (!this.serviceClient.HasUserAuth)
			{
				return;
			}

			if (this.queuedLogEntries.Count > 0)
			{
				// The list is swapped before sending, so anything logged while the request is in
				// flight lands in the new list and is not sent twice.
				List<LogEntry> entries = this.queuedLogEntries;
				this.queuedLogEntries = new List<LogEntry>();

				this.InternalLog(entries).CallbackOrForwardErrors(task =>
				{
					task.Result.PreventUncheckedError();

					if (this.QueuedLogResultsReceived != null)
					{
						this.QueuedLogResultsReceived(this, new QueuedLogResultEventArgs(task.Result));
					}
				});
			}

			if (this.queuedPerformanceMetrics.Count > 0)
			{
				List<IPerformanceMetric> metrics = this.queuedPerformanceMetrics;
				this.queuedPerformanceMetrics = new List<IPerformanceMetric>();

				this.InternalLogPerformance(metrics).CallbackOrForwardErrors(task =>
				{
					task.Result.PreventUncheckedError();

					if (this.QueuedLogResultsReceived != null)
					{
						this.QueuedLogResultsReceived(this, new QueuedLogResultEventArgs(task.Result));
					}
				});
			}

			// Detaching and clearing the field lets a later queued call subscribe again.
			this.serviceClient.Ready -= this.listener;
			this.listener = null;
		}

		public override Task<Result> Log(string level, Dictionary<string, string> entry)
		{
			if (this.serviceClient.HasUserAuth || this.QueuesDisabled)
			{
				// For example, level "warn" posts to log/v1/app/{app id}/level/warn with the
				// entry's fields as the body.
				string url = string.Format("log/v1/app/{0}/level/{1}", this.settings.WellezoAppId, level);
				Dictionary<string, object> json = this.ToJson(entry);
				return this.serviceClient.RequestJson(url, WebMethod.Post, json).CallbackOrForwardErrors(task => this.GetResultFromJson(task.Result));
			}
			else
			{
				LogEntry logEntry = new LogEntry(level, entry);
				this.queuedLogEntries.Add(logEntry);
				this.ListenToSessionIsSet();
				// A queued entry reports success now; its server result arrives only through
				// QueuedLogResultsReceived.
				return this.SuccessResult();
			}
		}

		public override Task<LogBatchResult> Log(IEnumerable<LogEntry> entries)
		{
			if (this.serviceClient.HasUserAuth || this.QueuesDisabled)
			{
				return this.InternalLog(entries);
			}
			else
			{
				this.queuedLogEntries.AddRange(entries);
				this.ListenToSessionIsSet();
				return this.SuccessBatchResult(entries);
			}
		}

		private Task<LogBatchResult> InternalLog(IEnumerable<LogEntry> entries)
		{
			// An empty sequence makes no request and yields an empty batch result.
			if (entries.GetEnumerator().MoveNext() == false)
			{
				return Task.FromResult(new LogBatchResult(new List<Result>(0)));
			}

			string url = string.Format("log/v1/app/{0}/levels", this.settings.WellezoAppId);
			List<Object> entriesJsonList = new List<Object>(1);
			foreach (LogEntry entry in entries)
			{
				Dictionary<string, object> entryJson = this.ToJson(entry.Entry);
				// The batch URL has no level in its path, so each entry carries its level under
				// "level" in its own object; an entry field already named "level" is overwritten.
				entryJson["level"] = entry.Level;
				entriesJsonList.Add(entryJson);
			}

			Dictionary<string, Object> json = new Dictionary<string, object>  { { "data", entriesJsonList } };
			return this.serviceClient.RequestJson(url, WebMethod.Post, json).CallbackOrForwardErrors(
					task => this.GetBatchResultFromJson(task.Result));
		}

		public override Task<Result> LogPerformance(IPerformanceMetric metric)
		{
			if (this.serviceClient.HasUserAuth || this.QueuesDisabled)
			{
				// Snid.Invalid goes into the URL when the client has no session.
				int snid = (int) (this.serviceClient.Session != null ? this.serviceClient.Session.Snid : Snid.Invalid);
				string url = string.Format("log/v1/app/{0}/perf/sn/{1}/client/{2}/metric/{3}", this.settings.WellezoAppId, snid, ((int) this.deviceInfoDetector.ClientId), metric.Metric);
				Dictionary<string, object> json = metric.ToJson();
				return this.serviceClient.RequestJson(url, WebMethod.Post, json).CallbackOrForwardErrors(task => this.GetResultFromJson(task.Result));
			}
			else
			{
				this.queuedPerformanceMetrics.Add(metric);
				this.ListenToSessionIsSet();
				return this.SuccessResult();
			}
		}

		public override Task<LogBatchResult> LogPerformance(IEnumerable<IPerformanceMetric> metrics)
		{
			if (this.serviceClient.HasUserAuth || this.QueuesDisabled)
			{
				return this.InternalLogPerformance(metrics);
			}
			else
			{
				this.queuedPerformanceMetrics.AddRange(metrics);
				this.ListenToSessionIsSet();
				return this.SuccessBatchResult(metrics);
			}
		}

		private Task<LogBatchResult> InternalLogPerformance(IEnumerable<IPerformanceMetric> metrics)
		{
			if (metrics.GetEnumerator().MoveNext() == false)
			{
				return Task.FromResult(new LogBatchResult(new List<Result>(0)));
			}

			int snid = (int) (this.serviceClient.Session != null ? this.serviceClient.Session.Snid : Snid.Invalid);
			string url = string.Format("log/v1/app/{0}/perf/sn/{1}/client/{2}/metrics", this.settings.WellezoAppId, snid, ((int) this.deviceInfoDetector.ClientId));

			List<Object> metricsJsonList = new List<Object>(1);
			foreach (IPerformanceMetric metric in metrics)
			{
				Dictionary<string, object> json = metric.ToJson();
				// The batch URL names no metric, so each item carries its metric name under
				// "metric".
				json["metric"] = metric.Metric;
				metricsJsonList.Add(json);
			}

			Dictionary<string, Object> json2 = new Dictionary<string, object>  { { "data", metricsJsonList } };
			return this.serviceClient.RequestJson(url, WebMethod.Post, json2).CallbackOrForwardErrors(
					task => this.GetBatchResultFromJson(task.Result));
		}

		private Dictionary<string, object> ToJson(Dictionary<string, string> dict)
		{
			Dictionary<string, object> jsonData = new Dictionary<string, object>(dict.Count);
			foreach (var kvp in dict)
			{
				jsonData[kvp.Key] = kvp.Value;
			}
			return jsonData;
		}

		private Result GetResultFromJson(ServiceClientResult<Dictionary<string, object>> result)
		{
			if (result.IsSuccessful)
			{
				return Result.Success();
			}
			else
			{
				// On failure the raw response text is parsed again. An object body is expected to
				// hold "error_data"; any other body becomes "Internal error.".
				Dictionary<string, object> json = Json.Deserialize(result.Response.Text) as Dictionary<string, object>;
				if (json != null)
				{
					return Result.Error(null, this.FormatError(json.GetDictionaryOrThrow("error_data")), result.ErrorInfo);
				}
				else
				{
					return Result.Error(null, "Internal error.", result.ErrorInfo);
				}
			}
		}

		private LogBatchResult GetBatchResultFromJson(ServiceClientResult<Dictionary<string, object>> result)
		{
			if (result.IsSuccessful == false)
			{
				// A failed request yields one batch-level error rather than per-item results.
				return new LogBatchResult((result.ResponseValue == null ? "Internal error occurred." : this.FormatError(result.ResponseValue)), result.ErrorInfo);
			}

			if (result.ResponseValue != null)
			{
				// Per-item results follow the order of the server's "data" list. A status_code of
				// 0 means success; any other value takes its message from that item's error_data.
				List<Dictionary<string, object>> results = result.ResponseValue.GetListOrThrow<Dictionary<string, object>>("data");
				var logResults = new List<Result>(results.Count);
				foreach (Dictionary<string, object> entryResult in results)
				{
					Result logResult;
					int statusCode = entryResult.GetIntOrThrow("status_code");
					if (statusCode != 0)
					{
						logResult = Result.Error(null, this.FormatError(entryResult.GetDictionaryOrThrow("error_data")), null);
					}
					else
					{
						logResult = Result.Success();
					}
					logResults.Add(logResult);
				}

				return new LogBatchResult(logResults);
			}
			else
			{
				return new LogBatchResult("Internal error.", result.ErrorInfo);
			}
		}

		private string FormatError(Dictionary<string, object> json)
		{
			return string.Format("Error: [ Category = {0}, Code = {1}, Details = {2}, Message = {3} ]",
				json.GetString("category", "<none>"), json.GetInt("code", 0), json.GetString("details", "<none>"), json.GetString("message", "<none>"));
		}

		public override void Dispose()
		{
		}

		private Task<Result> SuccessResult()
		{
			Result result = Result.Success();
			return Task.FromResult(result);
		}

		/// <summary>
		/// Adds one shared success Result per element so the count matches the input; for example,
		/// three queued metrics give three successes.
		/// </summary>
		private Task<LogBatchResult> SuccessBatchResult(System.Collections.IEnumerable entries)
		{
			Result result = Result.Success();
			List<Result> results = new List<Result>();
			System.Collections.IEnumerator entriesEnumerator = entries.GetEnumerator();
			while (entriesEnumerator.MoveNext())
			{
				results.Add(result);
			}

			LogBatchResult batchResult = new LogBatchResult(results);
			return Task.FromResult(batchResult);
		}
	}
}
