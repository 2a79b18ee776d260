/*
 * Builds one UnityAdsService and one WatchToEarnTrackerService over the same settings and track
 * service, and exposes them along with the settings as properties. After Dispose, every property
 * logs an error, records a "disposed" count and returns null instead of its object, so callers
 * must handle null.
 */
using Wellezo.Ads.UnityAdsWrapper.Adapters;
using Wellezo.Ads.UnityAdsWrapper.Implementations;
using Wellezo.Core.ZLogger;
using WellezoLogger = Wellezo.Core.ZLogger.Log<Wellezo.Ads.UnityAdsWrapper.UnityAdsPackage>;

namespace Wellezo.Ads.UnityAdsWrapper {
	public class UnityAdsPackage : UnityAdsPackageBase {

		private readonly UnityAdsSettings mSettings;
		private readonly TrackServiceBase mTrackService;
		private readonly UnityAdsServiceBase mUnityAdsService;
		private readonly WatchToEarnTrackerServiceBase mWatchToEarnTrackerService;
		private bool mDisposed;

		public UnityAdsPackage(UnityAdsSettings settings, TrackServiceBase trackService) {
			mSettings = settings;
			mTrackService = trackService;
			mUnityAdsService = new UnityAdsService(mSettings, trackService);
			mWatchToEarnTrackerService = new WatchToEarnTrackerService(mSettings, trackService);
		}

		public override UnityAdsSettings UnityAdsSettings {
			get {
				if (mDisposed) {
					string errorMessage = "UnityAdsPackage.UnityAdsSettings failed because the package is disposed.";
					WellezoLogger.Error(errorMessage);
					mTrackService.WrappedLogCount(failureRequested: "package", result: "disposed", note: errorMessage);
					return null;
				}
				return mSettings;
			}
		}

		public override UnityAdsServiceBase UnityAdsService {
			get {
				if (mDisposed) {
					string errorMessage = "UnityAdsPackage.UnityAdsService failed because the package is disposed.";
					WellezoLogger.Error(errorMessage);
					mTrackService.WrappedLogCount(failureRequested: "package", result: "disposed", note: errorMessage);
					return null;
				}

				return mUnityAdsService;
			}
		}

		public override WatchToEarnTrackerServiceBase WatchToEarnTrackerService {
			get {
				if (mDisposed) {
					string errorMessage = "UnityAdsPackage.WatchToEarnTrackerService failed because the package is disposed.";
					WellezoLogger.Error(errorMessage);
					mTrackService.WrappedLogCount(failureRequested: "package", result: "disposed", note: errorMessage);
					return null;
				}
				return mWatchToEarnTrackerService;
			}
		}

		/// <summary>
		/// Both services are disposed before the flag is set; a caller that fetched a service
		/// earlier still holds it, now disposed.
		/// </summary>
		public override void Dispose() {
			mUnityAdsService.Dispose();
			mWatchToEarnTrackerService.Dispose();
			mDisposed = true;
		}
	}
}
