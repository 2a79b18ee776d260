/*
 * Turns the metric builders into named performance metrics and sends them through an ILogService,
 * either one at a time or as a batch. A caller fills a builder subclass and passes it to the
 * matching Log method on a LogServiceBase. The wrapper wraps the builder in a private metric class
 * whose dictionary becomes the JSON payload. Between StartBatch and EndBatch, metrics are held in
 * a list instead of being sent, and EndBatch sends that list in one call. Errors from every send
 * are ignored.
 */
using System.Collections.Generic;
using Wellezo;
using Wellezo.Core.Util;
using Wellezo.Dravalin.Services.Common;
using Wellezo.Dravalin.Services.Log;

namespace Wellezo.Metrics.Analytics.ExternalFacades
{
    /// <summary>
    /// Shared fields copied into every metric payload. DeviceModel, ClientId, DeviceMemoryMB and
    /// CarrierName are left out of the payload when null, while the other fields are always
    /// written, even when null.
    /// </summary>
    public abstract class LogBuilderBase
    {
        public string Category;
        public string GamePhase;
        public string AppVersion;
        public double MemoryUsageMB;
        public string SessionId;
        public string DeviceModel;
        public ClientId? ClientId;
        public double? DeviceMemoryMB;
        public string CarrierName;
    }

    public class LogPerformanceBuilder : LogBuilderBase
    {
        public double FrameTime;
        public int NumberOfSamples;
    }

    public class LogLoadTimeBuilder : LogBuilderBase
    {
        public double LoadTime;
    }

    public class LogCrashBuilder : LogBuilderBase
    {
        public string CrashInfo;
        public double SessionDuration;
    }

    public abstract class LogServiceBase
    {
        public abstract void LogPerformance(LogPerformanceBuilder builder);
        public abstract void LogLoadTime(LogLoadTimeBuilder builder);
        public abstract void LogCrash(LogCrashBuilder builder);

        public abstract void StartBatch();
        public abstract void EndBatch();
    }

    namespace Implementations
    {
        /// <summary>
        /// Holds batch state per instance, so StartBatch and EndBatch must be called on the same
        /// wrapper that received the Log calls.
        /// </summary>
        public class DravalinLogServiceWrapper : LogServiceBase
        {
            private ILogService mLogService;
            private bool mBatchMode;
            /// <summary>
            /// Only filled while mBatchMode is true, and emptied by EndBatch after the list has
            /// been sent.
            /// </summary>
            private List<IPerformanceMetric> mPerformanceMetricsList = new List<IPerformanceMetric>();

            public DravalinLogServiceWrapper(ILogService logService)
            {
                this.mLogService = logService;
            }

            public override void LogPerformance(LogPerformanceBuilder builder)
            {
                this.LogMetric(new LogPerformanceMetric(builder));
            }

            public override void LogLoadTime(LogLoadTimeBuilder builder)
            {
                this.LogMetric(new LogLoadTimeMetric(builder));
            }

            public override void LogCrash(LogCrashBuilder builder)
            {
                this.LogMetric(new LogCrashMetric(builder));
            }

            /// <summary>
            /// Routes every Log call: the metric is queued while in batch mode, and otherwise sent
            /// immediately on its own.
            /// </summary>
            private void LogMetric(IPerformanceMetric metric)
            {
                if (this.mBatchMode)
                {
                    this.mPerformanceMetricsList.Add(metric);
                }
                else
                {
                    this.mLogService.LogPerformance(metric).IgnoreErrors();
                }
            }

            public override void StartBatch()
            {
                // Calling StartBatch again before EndBatch keeps the existing queue, and nothing
                // is sent until EndBatch runs.
                this.mBatchMode = true;
            }

            public override void EndBatch()
            {
                // An empty batch sends nothing, but batch mode is still switched off below.
                if (this.mPerformanceMetricsList.Count > 0)
                {
                    this.mLogService.LogPerformance(this.mPerformanceMetricsList).IgnoreErrors();
                    // The queue is emptied after the send so that a later EndBatch does not send
                    // this batch's metrics again.
                    this.mPerformanceMetricsList.Clear();
                }

                this.mBatchMode = false;
            }

            private abstract class LogMetricBase : IPerformanceMetric
            {
                private string mMetricName;
                /// <summary>
                /// Keys written here and by the subclass constructors form the JSON payload, and
                /// ToJson hands out this same dictionary instance.
                /// </summary>
                protected Dictionary<string, object> mJsonDictionary = new Dictionary<string, object>();

                /// <summary>
                /// The base constructor runs before the subclass body, so the common keys go in
                /// first and subclass keys such as "frameTime" are added afterward. If a key were
                /// written twice, the later write would win.
                /// </summary>
                protected LogMetricBase(string metricName, LogBuilderBase builder)
                {
                    this.mMetricName = metricName;
                    this.mJsonDictionary["category"] = builder.Category;
                    this.mJsonDictionary["gamePhase"] = builder.GamePhase;
                    this.mJsonDictionary["appVersion"] = builder.AppVersion;
                    this.mJsonDictionary["memUsageMB"] = builder.MemoryUsageMB;
                    this.mJsonDictionary["sessionId"] = builder.SessionId;
                    // Optional fields are added only when set. For example, a builder with
                    // CarrierName null produces no "carrierName" key at all, rather than a null
                    // value.
                    if (builder.DeviceModel != null)
                        this.mJsonDictionary["deviceModel"] = builder.DeviceModel;
                    if (builder.ClientId != null)
                        this.mJsonDictionary["clientId"] = builder.ClientId.Value;
                    if (builder.DeviceMemoryMB != null)
                        this.mJsonDictionary["deviceMemoryMB"] = builder.DeviceMemoryMB.Value;
                    if (builder.CarrierName != null)
                        this.mJsonDictionary["carrierName"] = builder.CarrierName;
                }

                public string Metric
                {
                    get { return this.mMetricName; }
                }

                public Dictionary<string, object> ToJson()
                {
                    // Returns the live dictionary, so any change the receiver makes to it also
                    // shows up in this metric.
                    return this.mJsonDictionary;
                }
            }

            private class LogPerformanceMetric : LogMetricBase
            {
                /// <summary>
                /// Sent under the name "analytics_performance" with the common fields plus frame
                /// time and sample count.
                /// </summary>
                public LogPerformanceMetric(LogPerformanceBuilder builder)
                    : base("analytics_performance", builder)
                {
                    this.mJsonDictionary["frameTime"] = builder.FrameTime;
                    this.mJsonDictionary["numberOfSamples"] = builder.NumberOfSamples;
                }
            }

            private class LogLoadTimeMetric : LogMetricBase
            {
                public LogLoadTimeMetric(LogLoadTimeBuilder builder)
                    : base("analytics_load_time", builder)
                {
                    this.mJsonDictionary["loadTime"] = builder.LoadTime;
                }
            }

            private class LogCrashMetric : LogMetricBase
            {
                public LogCrashMetric(LogCrashBuilder builder)
                    : base("analytics_crash", builder)
                {
                    this.mJsonDictionary["crashInfo"] = builder.CrashInfo;
                    this.mJsonDictionary["sessionDuration"] = builder.SessionDuration;
                }
            }
        }
    }
}
