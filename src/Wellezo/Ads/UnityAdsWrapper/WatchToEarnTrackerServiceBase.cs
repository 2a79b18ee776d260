/*
 * Abstract tracker contract with stage enums for reward offers and grants. Each two-argument
 * overload forwards a null failure reason to the abstract three-argument method.
 */
using System;

namespace Wellezo.Ads.UnityAdsWrapper {
	public abstract class WatchToEarnTrackerServiceBase : IDisposable {
		public abstract bool CanProposeReward(string placementId);

		public enum ProposeRewardStage {
			Displayed,
			FailedToShow,
			Accepted,
			Declined
		}

		public abstract bool TrackProposeReward(string placementId, ProposeRewardStage stage, string failureReason);

		public virtual bool TrackProposeReward(string placementId, ProposeRewardStage stage) {
			return TrackProposeReward(placementId, stage, null /*failureReason*/);
		}

		public enum GrantRewardStage {
			Displayed,
			FailedToShow,
			Granted,
			FailedToGrant
		}

		/// <summary>
		/// Takes the AdResult handed to the show callback, so grant events share its placement and
		/// attempt id.
		/// </summary>
		public abstract bool TrackGrantReward(AdResult adResult, GrantRewardStage stage, string failureReason);

		public virtual bool TrackGrantReward(AdResult adResult, GrantRewardStage stage) {
			return TrackGrantReward(adResult, stage, null /*failureReason*/);
		}
		public abstract void Dispose();
	}
}
