using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Advertisements;
using Wellezo.Ads.UnityAdsWrapper.Adapters;
using Wellezo.Core.ZLogger;
using WellezoLogger = Wellezo.Core.ZLogger.Log<Wellezo.Ads.UnityAdsWrapper.Implementations.UnityAdsService>;

namespace Wellezo.Ads.UnityAdsWrapper.Implementations {
	public class UnityAdsService : UnityAdsServiceBase {
		// -------- ADS EVENTS TO TRACK --------

		// "ad_became_ready" tracks "true" events when there is an actual transition between false to true.
		// It contains how much time the ad was not ready.

		// "ad_became_unready" tracks "false" events when there is an actual transition between true to false.
		// It contains how much time the ad was ready.

		// "show_ad":
		// result "requested" is tracked when the attempt is initiated and follows the normal flow
		// result "started" signifies that the ad has actually started showing

		private readonly UnityAdsSettings mSettings;
		private readonly TrackServiceBase mTrackService;
		private readonly MonoBehaviour mMonoBehaviour;
		private bool mInitialized;
		private bool mDisposed;
		private Dictionary<string, AdState> mAdsNotReady = new Dictionary<string, AdState>();
		private HashSet<string> mAdsNotAvailable = new HashSet<string>();
		private bool mIsReadyFailureTrackedOnce;
		private MonoBehaviour mCreatedMonoBehaviour;
		private GameObject mCreatedGameObject;

		public UnityAdsService(UnityAdsSettings settings, TrackServiceBase trackService) {
			mSettings = settings;
			mTrackService = trackService;
			UtcNowDelegate = Utils.GetUtcNow;

			if (mSettings.MonoBehaviour != null) {
				mMonoBehaviour = mSettings.MonoBehaviour;
			} else {
				GameObject gameObject = settings.GameObject;
				if (gameObject == null) {
					gameObject = new GameObject("UnityAdsWrapper dispatcher");
					mCreatedGameObject = gameObject;
					if (Application.isPlaying) {
						UnityEngine.Object.DontDestroyOnLoad(gameObject);
					}
				}
				mMonoBehaviour = gameObject.AddComponent<UnityAdsServiceMonoBehaviour>();
				mCreatedMonoBehaviour = mMonoBehaviour;
			}
		}

		public override event EventHandler<AdIsReadyEventArgs> AdIsReadyStateChanged;

		private class UnityAdsServiceMonoBehaviour : MonoBehaviour {
		}

		internal Func<DateTime> UtcNowDelegate { get; set; }

		private class AdState {
			public bool IsReady;
			public DateTime DateTimeStateChange;
		}

		public override bool IsDefaultAdReady() {
			return IsAdReady(null);
		}

		public override bool IsAdReady(string placementId) {
			if (CheckDisposed()) {
				string errorMessage = "UnityAdsService.IsAdReady() failed because the service is disposed.";
				WellezoLogger.Error(errorMessage);
				mTrackService.WrappedLogCount(failureRequested: "is_ad_ready", result: "disposed", note: errorMessage);
				return false;
			}

			if (!mInitialized) {
				string errorMessage = "UnityAdsService.IsAdReady() failed because the service has not been initialized.";
				if (!mIsReadyFailureTrackedOnce) {
					mTrackService.WrappedLogCount(failureRequested: "is_ad_ready", result: "failed", note: errorMessage);
					mIsReadyFailureTrackedOnce = true;
				}
				return false;
			}

			if (!AdvertisementWrapper.isInitialized) {
				string errorMessage = "UnityAdsService.IsAdReady() failed because UnityAds is still not initialized.";
				WellezoLogger.Error(errorMessage);
				if (!mIsReadyFailureTrackedOnce) {
					mTrackService.WrappedLogCount(failureRequested: "is_ad_ready", result: "failed", note: errorMessage);
					mIsReadyFailureTrackedOnce = true;
				}
				return false;
			}

			return UpdateAdReadyState(placementId);
		}

		// You can initialize a UnityAds service multiple times ..
		// Why? We don't know when an unexpected IAV issue might occur not knowing if the initialization has properly succeeded or not succeeded
		public override bool Initialize() {
			if (CheckDisposed()) {
				string errorMessage_Disposed = "UnityAdsService.Initialize() failed because the service is disposed.";
				WellezoLogger.Error(errorMessage_Disposed);
				mTrackService.WrappedLogCount(failureRequested: "initialize_library", result: "disposed", note: errorMessage_Disposed);
				return false;
			}

			var isInitialized = AdvertisementWrapper.isInitialized;
			if (isInitialized != mInitialized) {
				string errorMessage = string.Format("There is a mismatch between UnityAds and UnityAdsService initialization. UnityAds: {0} - Service: {1}", isInitialized, mInitialized);
				WellezoLogger.Error(errorMessage);
				mTrackService.WrappedLogCount(failureRequested: "initialize_library", result: "failed", note: errorMessage);
			} else if (mInitialized) {
				return true;
			}

			//Native code handles Android/iOS only, otherwise an exception is thrown
			if (!AdvertisementWrapper.isSupported) {
				string errorMessage = "UnityAdsService.Initialize() failed because the platform is not supported.";
				WellezoLogger.Error(errorMessage);
				mTrackService.WrappedLogCount(failureRequested: "initialize_library", result: "failed", note: errorMessage);
				return false;
			}

			int gameID = 0;
			#if UNITY_ANDROID
			gameID = mSettings.AndroidUnityGameId;
			#elif UNITY_IOS
			gameID = mSettings.iOSUnityGameId;
			#endif

			if (gameID == 0) {
				string errorMessage = "Unity GameID has not been set correctly for this platform.";
				WellezoLogger.Error(errorMessage);
				mTrackService.WrappedLogCount(failureRequested: "initialize_library", result: "failed", note: errorMessage);
				return false;
			}

			// You can force the use of test ads in a build by testMode: true.
			AdvertisementWrapper.Initialize(gameID.ToString(), mSettings.TestMode);
			mTrackService.WrappedLogCount(failureRequested: "initialize_library", result: "succeeded");

			// Populate the AdsNotReady list with all the known PlacementIDs:
			//	 * the default (Unnamed) Video Placement
			//	 * as well as the PlacementIds defined by client code
			// This means our state code will assume the expected Placements are not ready, until actually informed otherwise
			UpdateAdReadyState(null);

			if (mSettings.AllPlacementIds != null) {
				foreach (string placementId in mSettings.AllPlacementIds) { //the PlacementIds defined by client code
					UpdateAdReadyState(placementId);
				}
			}

			// The ready state is refreshed periodically so that the AdIsReadyStateChanged event
			// is raised soon after a placement changes its state.
			mMonoBehaviour.StartCoroutine(AdReadyUpdateCoroutine());

			mInitialized = true;
			return true;
		}

		private IEnumerator AdReadyUpdateCoroutine() {
			while (!mDisposed) {
				UpdateAdReadyStates();

				yield return new WaitForSeconds((float)mSettings.IsAdReadyRefreshRate.TotalSeconds);
			}
		}

		private void UpdateAdReadyStates() {
			foreach (string placementId in mAdsNotReady.Keys) {
				UpdateAdReadyState(placementId);
			}
		}

		private bool UpdateAdReadyState(string unsanitizedPlacementId) {
			string sanitizedPlacementId = Utils.SanitizePlacementId(unsanitizedPlacementId);
			PlacementState currentPlacementState = AdvertisementWrapper.GetPlacementState(sanitizedPlacementId);
			bool isReady = currentPlacementState == PlacementState.Ready;

			// NotAvailable and Disabled are tracked once and are not considered a state change
			if (currentPlacementState == PlacementState.NotAvailable || currentPlacementState == PlacementState.Disabled) {
				if (mAdsNotAvailable.Add(sanitizedPlacementId)) {
					string track = (currentPlacementState == PlacementState.NotAvailable ? "ad_unavailable" : "ad_disabled");
					mTrackService.WrappedLogCount(failureRequested: "is_ad_ready", result: track, placementId: sanitizedPlacementId);
				}
				return false;
			}

			// PlacementId is the key in the dictionary; the default placement (null) is stored under string.Empty
			string placementIdInDictionary = sanitizedPlacementId ?? string.Empty;
			AdState adState;
			if (!mAdsNotReady.TryGetValue(placementIdInDictionary, out adState)) {
				adState = new AdState();
				adState.IsReady = false;
				adState.DateTimeStateChange = UtcNowDelegate();
				mAdsNotReady.Add(placementIdInDictionary, adState);
			}

			if (isReady != adState.IsReady) {
				DateTime dateTimeNow = UtcNowDelegate();
				TimeSpan adStateTimeSpan = dateTimeNow.Subtract(adState.DateTimeStateChange);
				string timeSpan = adStateTimeSpan.TotalSeconds.ToString("G17");

				string trackFailureRequested = (isReady ? "ad_became_ready" : "ad_became_unready");
				mTrackService.WrappedLogCount(failureRequested: "is_ad_ready", result: trackFailureRequested, note: timeSpan, placementId: sanitizedPlacementId);

				adState.IsReady = isReady;
				adState.DateTimeStateChange = dateTimeNow;

				if (AdIsReadyStateChanged != null) {
					var eventArgs = new AdIsReadyEventArgs(sanitizedPlacementId, isReady);
					AdIsReadyStateChanged(this, eventArgs);
				}
			}

			return isReady;
		}

		public override AttemptId ShowAd(string placementId, AdResultDelegate adResultCallback) {
			if (placementId == string.Empty) {
				// This is necessary as there is a bug in IAV where it would show the default ad
				placementId = null;
			}
			var adResult = new AdResult(mTrackService, placementId, adResultCallback, UtcNowDelegate);
			string attemptId = adResult.AttemptId.ToString();
			mTrackService.WrappedLogCount(failureRequested: "show_ad", result: "requested", placementId: placementId, attemptId: attemptId);

			if (CheckDisposed()) {
				string errorMessage = "UnityAdsService.ShowAd() failed because the service is disposed.";
				WellezoLogger.Error(errorMessage);
				mTrackService.WrappedLogCount(failureRequested: "show_ad", result: "disposed", note: errorMessage, placementId: placementId, attemptId: attemptId);
				return null;
			}

			if (!mInitialized) {
				string errorMessage = "UnityAdsService.ShowAd() failed because UnityAds is not initialized.";
				WellezoLogger.Error(errorMessage);
				mTrackService.WrappedLogCount(failureRequested: "show_ad", result: "failed", note: errorMessage, placementId: placementId, attemptId: attemptId);
				return null;
			}

			if (adResultCallback == null) {
				string errorMessage = "UnityAdsService.ShowAd() failed because the adResultCallback is not set properly.";
				WellezoLogger.Error(errorMessage);
				mTrackService.WrappedLogCount(failureRequested: "show_ad", result: "failed", note: errorMessage, placementId: placementId, attemptId: attemptId);
				return null;
			}

			// since unity show function has dependency of if placement is ready, we can not track ss event for it.
			string sanitizedPlacementId = Utils.SanitizePlacementId(placementId);
			PlacementState placementState = AdvertisementWrapper.GetPlacementState(sanitizedPlacementId);
			if (placementState != PlacementState.Ready) {
				string errorMessage = string.Format("UnityAdsService.ShowAd() failed because an ad is not ready: {0}", placementState);
				WellezoLogger.Error(errorMessage);
				mTrackService.WrappedLogCount(failureRequested: "show_ad", result: "not_ready", note: errorMessage, placementId: placementId, attemptId: attemptId);
				return null;
			}

			var showOptions = new ShowOptions();
			showOptions.resultCallback = adResult.OnResultReceived;
			AdvertisementWrapper.Show(sanitizedPlacementId, showOptions);
			mTrackService.WrappedLogCount(failureRequested: "show_ad", result: "started", placementId: placementId, attemptId: attemptId);
			return adResult.AttemptId;
		}

		public override void Dispose() {
			if (mCreatedMonoBehaviour != null) {
				DestroyUnityObject(mCreatedMonoBehaviour);
				mCreatedMonoBehaviour = null;
			}
			if (mCreatedGameObject != null) {
				DestroyUnityObject(mCreatedGameObject);
				mCreatedGameObject = null;
			}
			mDisposed = true;
		}

		private void DestroyUnityObject(UnityEngine.Object obj) {
			if (Application.isPlaying) {
				UnityEngine.Object.Destroy(obj);
			} else {
				UnityEngine.Object.DestroyImmediate(obj);
			}
		}

		private bool CheckDisposed() {
			return mDisposed;
		}
	}
}
