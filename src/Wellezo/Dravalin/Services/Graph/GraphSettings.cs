using Wellezo.Core.Util;
using Wellezo.Dravalin.Services.Common;
using Wellezo.Metrics.Analytics;


namespace Wellezo.Dravalin.Services.Graph
{
    /// <summary>
    /// DTO settings object for graph. Use the builder to construct this instance.
    /// </summary>
    public class GraphSettings
    {
        /// <summary>
        /// Builder for GraphSettings
        /// </summary>
        public class Builder
        {
            public AnalyticsPackageBase AnalyticsPackage;
            public bool TelemetryEnabled;
            public string TelemetryUserData;
            public GraphNotifierBase Notifier;

            /// <summary>
            /// Builds and returns the GraphSettings that this builder constructed.
            /// </summary>
            /// <returns>Constructed GraphSettings.</returns>
            public GraphSettings Build()
            {
                // Values are copied at build time. Changing the builder's fields afterwards does
                // not affect a GraphSettings already built, and Build can be called again to make
                // another instance.
                var graphSettings = new GraphSettings
                {
                    AnalyticsPackage = this.AnalyticsPackage,
                    TelemetryEnabled = this.TelemetryEnabled,
                    TelemetryUserData = this.TelemetryUserData,
                    Notifier = this.Notifier
                };

                return graphSettings;
            }
        }

        /// <summary>
        /// Set the analytics package for GraphService to use in logging telemetry or errors
        /// </summary>
        public AnalyticsPackageBase AnalyticsPackage { get; private set; }

        /// <summary>
        /// Set whether to send telemetry through the package.
        /// </summary>
        public bool TelemetryEnabled { get; private set; }

        /// <summary>
        /// This carries no default. If the builder's TelemetryUserData is left unset, it stays null
        /// here.
        /// </summary>
        public string TelemetryUserData { get; private set; }

        /// <summary>
        /// This is copied by reference from the builder, so the built settings and the builder
        /// share the same notifier instance.
        /// </summary>
        public GraphNotifierBase Notifier { get; private set; }
    }
}
