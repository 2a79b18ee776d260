/*
 * Counts how often each placement is in each state when a reward could be offered, reports those
 * counts once per interval, and records the stages of reward offers and grants through the track
 * service. CanProposeReward keeps one FillRateData per sanitized placement in mFillRates, adds to
 * it on every call, and sends and then resets it once FillRateUpdate has passed.
 * TrackProposeReward and TrackGrantReward map a stage to a result string and log it with the
 * optional failure reason. Dispose only sets a flag, which the two tracking methods check before
 * logging.
 */
using System;
using System.Collections.Generic;
using UnityEngine.Advertisements;
using Wellezo.Ads.UnityAdsWrapper.Adapters;
using Wellezo.Core.ZLogger;
using WellezoLogger = Wellezo.Core.ZLogger.Log<Wellezo.Ads.UnityAdsWrapper.Implementations.WatchToEarnTrackerService>;

namespace Wellezo.Ads.UnityAdsWrapper.Implementations {
	public class WatchToEarnTrackerService : WatchToEarnTrackerServiceBase {
		private readonly UnityAdsSettings mSettings;
		private readonly TrackServiceBase mTrackService;

		private bool mDisposed;
		/// <summary>
		/// Keyed by the sanitized placement id; the default placement (null) is stored under
		/// string.Empty because a Dictionary key cannot be null.
		/// </summary>
		private Dictionary<string, FillRateData> mFillRates = new Dictionary<string, FillRateData>();

		/// <summary>
		/// Counters for one reporting window of one placement: CanProposeRewardCounter counts every
		/// call in the window, the others count calls by the state seen, and TimeLastSent marks
		/// when the window started.
		/// </summary>
		private class FillRateData {
			public DateTime TimeLastSent;
			public int CanProposeRewardCounter;
			public int DisabledCounter;
			public int NoFillCounter;
			public int NotAvailableCounter;
			public int ReadyCounter;
			public int WaitingCounter;

			public FillRateData(DateTime utcNow) {
				Reset(utcNow);
			}

			public void Reset(DateTime utcNow) {
				TimeLastSent = utcNow;
				CanProposeRewardCounter = 0;
				DisabledCounter = 0;
				NoFillCounter = 0;
				NotAvailableCounter = 0;
				ReadyCounter = 0;
				WaitingCounter = 0;
			}
		}

		public WatchToEarnTrackerService(UnityAdsSettings settings, TrackServiceBase trackService) {
			mSettings = settings;
			mTrackService = trackService;
			UtcNowDelegate = Utils.GetUtcNow;
		}

		internal Func<DateTime> UtcNowDelegate { get; set; }

		/// <summary>
		/// Returns true only when the placement state is Ready, but every call is counted toward
		/// its placement's window whatever the state.
		/// </summary>
		public override bool CanProposeReward(string placementId) {
			string sanitizedPlacementId = Utils.SanitizePlacementId(placementId);

			DateTime dateTimeNow = UtcNowDelegate();
			string placementIdInDictionary = sanitizedPlacementId ?? string.Empty;

			FillRateData fillRateData;
			if (!mFillRates.TryGetValue(placementIdInDictionary, out fillRateData)) {
				fillRateData = new FillRateData(dateTimeNow);
				mFillRates.Add(placementIdInDictionary, fillRateData);
			}

			PlacementState placementState = AdvertisementWrapper.GetPlacementState(sanitizedPlacementId);

			bool outcome = false;

			switch (placementState) {
				case PlacementState.Disabled:
					fillRateData.DisabledCounter++;
					break;
				case PlacementState.NoFill:
					fillRateData.NoFillCounter++;
					break;
				case PlacementState.NotAvailable:
					fillRateData.NotAvailableCounter++;
					break;
				case PlacementState.Ready:
					fillRateData.ReadyCounter++;
					outcome = true;
					break;
				case PlacementState.Waiting:
					fillRateData.WaitingCounter++;
					break;
			}

			fillRateData.CanProposeRewardCounter++;

			// Track the accumulated fill rate data once per FillRateUpdate interval.
			if (fillRateData.TimeLastSent.Add(mSettings.FillRateUpdate) < dateTimeNow) {
				// The comparison above is strict. With the default five-minute FillRateUpdate and
				// a window starting at 10:00:00, a call at 10:05:00 does not report but one at
				// 10:05:01 does, and that call's own state is already in the counts. Ready,
				// no-fill and waiting counts go into the taxonomy, the disabled count into
				// details, and the call total is the count.
				Taxonomy taxonomy = new Taxonomy(Taxonomy.ParamEnforcer.UseNamedParameters,
				                                 kingdom: "can_propose_reward",
				                                 phylum: fillRateData.ReadyCounter.ToString(),
				                                 clazz: fillRateData.NoFillCounter.ToString(),
				                                 family: sanitizedPlacementId,
				                                 genus: fillRateData.WaitingCounter.ToString());
				mTrackService.LogCount(subsystem: "w2e", count: fillRateData.CanProposeRewardCounter, taxonomy: taxonomy, details: fillRateData.DisabledCounter.ToString());
				// Resetting to the current call time starts the next window here, so windows
				// follow the calls rather than a fixed clock.
				fillRateData.Reset(dateTimeNow);
			}

			return outcome;
		}

		public override bool TrackProposeReward(string placementId, ProposeRewardStage stage, string failureReason) {
			// Disposal is checked before the empty-id conversion below, so the disposed entry
			// carries the placement id exactly as passed.
			if (CheckDisposed()) {
				string errorMessage = "WatchToEarnTrackerService.TrackProposeReward() failed because the service is disposed.";
				WellezoLogger.Error(errorMessage);
				mTrackService.WrappedLogCount(failureRequested: "propose_reward", result: "disposed", note: errorMessage, placementId: placementId);
				return false;
			}

			if (placementId == string.Empty) {
				// This is necessary as there is a bug in IAV where it would show the default ad
				placementId = null;
			}

			// Outcome stays true for every defined stage, failure stages included; only an
			// undefined enum value, such as a cast integer, makes it false.
			bool outcome = true;
			bool isFailure = false;
			string result;

			switch (stage) {
				case ProposeRewardStage.Displayed:
					result = "displayed";
					break;
				case ProposeRewardStage.FailedToShow:
					result = "failed_to_show";
					isFailure = true;
					break;
				case ProposeRewardStage.Accepted:
					result = "accepted";
					break;
				case ProposeRewardStage.Declined:
					result = "declined";
					break;
				default:
					failureReason = string.Format("Internal error. Unsupported ProposeRewardStage: {0}. Passed failure: {1}", stage, failureReason);
					WellezoLogger.Error(failureReason);
					result = "internal_error";
					isFailure = true;
					outcome = false;
					break;
			}

			// A reason passed with a non-failure stage is logged as an error but is still sent as
			// the note.
			if (!isFailure && failureReason != null) {
				WellezoLogger.Error("A failure reason was passed with {0}: '{1}'", stage, failureReason);
			}
			mTrackService.WrappedLogCount(failureRequested: "propose_reward", result: result, note: failureReason, placementId: placementId);
			return outcome;
		}

		public override bool TrackGrantReward(AdResult adResult, GrantRewardStage stage, string failureReason) {
			// The null check comes before the disposed check because the disposed entry already
			// reads the placement and attempt ids from adResult.
			if (adResult == null) {
				string errorMessage = "WatchToEarnTrackerService.TrackGrantReward() failed because the passed adResult is null.";
				WellezoLogger.Error(errorMessage);
				mTrackService.WrappedLogCount(failureRequested: "grant_reward", result: "caller_error", note: errorMessage);
				return false;
			}
			string placementId = adResult.PlacementId;
			string attemptId = adResult.AttemptId.ToString();

			if (CheckDisposed()) {
				string errorMessage = "WatchToEarnTrackerService.TrackGrantReward() failed because the service is disposed.";
				WellezoLogger.Error(errorMessage);
				mTrackService.WrappedLogCount(failureRequested: "grant_reward", result: "disposed", note: errorMessage, placementId: placementId, attemptId: attemptId);
				return false;
			}

			bool outcome = true;
			bool isFailure = false;
			string result;

			switch (stage) {
				case GrantRewardStage.Displayed:
					result = "displayed";
					break;
				case GrantRewardStage.FailedToShow:
					result = "failed_to_show";
					isFailure = true;
					break;
				case GrantRewardStage.Granted:
					result = "granted";
					break;
				case GrantRewardStage.FailedToGrant:
					result = "failed_to_grant";
					isFailure = true;
					break;
				default:
					failureReason = string.Format("Internal error. Unsupported GrantRewardStage: {0}. Passed failure: {1}", stage, failureReason);
					WellezoLogger.Error(failureReason);
					result = "internal_error";
					isFailure = true;
					outcome = false;
					break;
			}

			if (!isFailure && failureReason != null) {
				WellezoLogger.Error("A failure reason was passed with {0}: '{1}'", stage, failureReason);
			}
			mTrackService.WrappedLogCount(failureRequested: "grant_reward", result: result, note: failureReason, placementId: placementId, attemptId: attemptId);
			return outcome;
		}

		/// <summary>
		/// Only the flag is set; counters gathered so far in mFillRates are kept and are not sent.
		/// </summary>
		public override void Dispose() {
			mDisposed = true;
		}

		private bool CheckDisposed() {
			return mDisposed;
		}
	}
}
