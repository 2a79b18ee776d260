/*
 * Defines the payload for placement readiness changes and the abstract ad service contract:
 * initialize, query readiness, show an ad with a result callback, and dispose.
 */
using System;

namespace Wellezo.Ads.UnityAdsWrapper {
	public class AdIsReadyEventArgs : EventArgs {
		/// <summary>
		/// In UnityAdsService this is the sanitized id, which is null for the default placement.
		/// </summary>
		public readonly string PlacementId;
		public readonly bool IsReady;

		public AdIsReadyEventArgs(string placementId, bool isReady) {
			PlacementId = placementId;
			IsReady = isReady;
		}
	}

	public abstract class UnityAdsServiceBase : IDisposable {
		public abstract event EventHandler<AdIsReadyEventArgs> AdIsReadyStateChanged;
		public abstract bool Initialize();
		public abstract bool IsDefaultAdReady();
		public abstract bool IsAdReady(string placementId);

		public delegate void AdResultDelegate(AdResult result);

		public abstract AttemptId ShowAd(string placementId, AdResultDelegate adResultCallback);

		public abstract void Dispose();
	}
}
