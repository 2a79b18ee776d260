/*
 * Abstract, disposable contract for a package that exposes ad settings, the ad service and the
 * watch-to-earn tracker.
 */
using System;

namespace Wellezo.Ads.UnityAdsWrapper {
	public abstract class UnityAdsPackageBase : IDisposable {
		public abstract UnityAdsSettings UnityAdsSettings { get; }
		public abstract UnityAdsServiceBase UnityAdsService { get; }
		public abstract WatchToEarnTrackerServiceBase WatchToEarnTrackerService { get; }
		public abstract void Dispose();
	}
}
