using Wellezo.Core.Util;
using Wellezo.Metrics.Analytics.ExternalFacades;

namespace Wellezo.Metrics.Analytics
{
    /// <summary>
    /// Analytics package is the analytics package exposed by the Wellezo.Metrics.Analytics assembly.
    /// </summary>
    public class AnalyticsPackage : AnalyticsPackageBase
    {
        #region Internal implementation
        /// <summary>
        /// The shared state.
        /// </summary>
        private readonly SharedState mSharedState;

        /// <summary>
        /// The analytics service.
        /// </summary>
        private readonly AnalyticsService mService;

        /// <summary>
        /// The client hooks.
        /// </summary>
        private readonly AnalyticsHooks mHooks;

        /// <summary>
        /// The analytics sampler.
        /// </summary>
        private readonly AnalyticsSampler mSampler;

        /// <summary>
        /// The analytics telemetry.
        /// </summary>
        private readonly AnalyticsTelemetry mTelemetry;

        /// <summary>
        /// The disposed flag.
        /// </summary>
        private bool mDisposed;
        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="AnalyticsPackage"/> class.
        /// </summary>
        /// <param name="settings">Settings.</param>
        /// <param name="trackService">Track service.</param>
        /// <param name="preferences">Preferences.</param>
        public AnalyticsPackage(AnalyticsSettings settings, TrackServiceBase trackService, PreferencesBase preferences)
        {
            // The shared state is built first because telemetry and the service both take it.
            mSharedState = new SharedState(settings, trackService, preferences);
            // The hooks must exist before telemetry and the service, which both receive them.
            mHooks = new AnalyticsHooks();
            // The sampler's default comes from settings once; it can be changed later through
            // DefaultTrackNonCritical.
            mSampler = new AnalyticsSampler(settings.TrackNonCritical);
            // Telemetry needs both the shared state and the hooks already built.
            mTelemetry = new AnalyticsTelemetry(mSharedState, mHooks);
            // The service is built last because it depends on all four earlier parts.
            mService = new AnalyticsService(mSharedState, mHooks, mSampler, mTelemetry);
        }
        #endregion

        #region AnalyticsPackageBase implementation

        /// <inheritdoc/>
        public override AnalyticsServiceBase AnalyticsService
        {
            get
            {
                // Every accessor throws after Dispose rather than returning a disposed component.
                CheckNotDisposed();
                return mService;
            }
        }

        /// <inheritdoc/>
        public override AnalyticsHooksBase AnalyticsHooks
        {
            get
            {
                // This returns the concrete hooks typed as the base, so outside callers cannot
                // reach its internal Raise methods.
                CheckNotDisposed();
                return mHooks;
            }
        }

        /// <inheritdoc/>
        public override AnalyticsSamplerBase AnalyticsSampler
        {
            get
            {
                // Sampler subscribers reach it through this accessor.
                CheckNotDisposed();
                return mSampler;
            }
        }

        /// <inheritdoc/>
        public override AnalyticsTelemetryBase AnalyticsTelemetry {
            get {
                // The same disposal guard applies as for the other accessors.
                CheckNotDisposed();
                return mTelemetry;
            }
        }

        /// <inheritdoc/>
        public override void Dispose()
        {
            // A second Dispose returns early, so the components are disposed only once.
            if (mDisposed)
            {
                return;
            }

            // Components are disposed roughly in reverse order of construction, service first, so
            // dependents go before what they use.
            mService.Dispose();
            mTelemetry.Dispose();
            mSampler.Dispose();
            mHooks.Dispose();
            // Shared state goes last because the service and telemetry were built on it.
            mSharedState.Dispose();
            // The flag is set only after all components finish; if one throws, a later Dispose
            // retries the whole sequence.
            mDisposed = true;
        }
        #endregion

        #region Helpers

        /// <summary>
        /// Checks not disposed.
        /// </summary>
        private void CheckNotDisposed()
        {
            if (mDisposed)
            {
                // This uses the fully qualified name because this file does not import System.
                throw new System.ObjectDisposedException("AnalyticsPackage");
            }
        }
        #endregion
    }
}
