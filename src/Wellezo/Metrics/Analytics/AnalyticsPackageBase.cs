using System;

namespace Wellezo.Metrics.Analytics
{
    /// <summary>
    /// Analytics package base.
    /// </summary>
    public abstract class AnalyticsPackageBase : IDisposable
    {
        #region API

        /// <summary>
        /// Gets the analytics service.
        /// </summary>
        /// <value>The analytics service.</value>
        public abstract AnalyticsServiceBase AnalyticsService { get; }

        /// <summary>
        /// Gets the analytics hooks.
        /// </summary>
        /// <value>The analytics hooks.</value>
        public abstract AnalyticsHooksBase AnalyticsHooks { get; }

        /// <summary>
        /// Gets the analytics sampler.
        /// </summary>
        /// <value>The analytics sampler.</value>
        public abstract AnalyticsSamplerBase AnalyticsSampler { get; }

        /// <summary>
        /// Gets the analytics telemetry.
        /// </summary>
        /// <value>The analytics telemetry.</value>
        public abstract AnalyticsTelemetryBase AnalyticsTelemetry { get; }

        /// <summary>
        /// Releases the resources held by the analytics package.
        /// </summary>
        public abstract void Dispose();
        #endregion
    }
}
