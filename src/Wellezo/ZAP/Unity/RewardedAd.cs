using System;

namespace Wellezo.ZAP.Unity {
	/// <summary>
	/// An RewardedAd is a video offer that is shown to the user.  The user
	/// chooses whether to watch the video or not.  If the user successfully
	/// watches the video in its entirety, the client of this interface should
	/// grant the user the reward offered by the RewardedAd.
	/// </summary>
	public class RewardedAd : IDisposable {
		/// <summary>
		/// The ad is registered under its native handle so that native messages can be routed back
		/// to this instance. A Zero handle is not registered.
		/// </summary>
		public RewardedAd(String slotName) {
			this.Handle = NativeInterface.CreateRewardedAd(slotName);
			ExistingRewardeds.Add(this.Handle, this);
		}

		/// <summary>
		/// These events carry no data. Dismissal and the memory-threshold failure have their own
		/// delegate types because they read a second message field.
		/// </summary>
		public event EventHandler AdLoaded, AdDisplayed, AdClicked, AdFailedToDisplay, AdFailedToLoad;

		/// <summary>
		/// didReceiveCredit is true only when the native message's second field is exactly "1".
		/// </summary>
		public delegate void HandlerAdDismissedWithResult(object sender, bool didReceiveCredit);
		public event HandlerAdDismissedWithResult AdDismissedWithResult;

		/// <summary>
		/// The `true` argument makes any use of this event a compile error. The event is never
		/// raised, because dismissal goes to AdDismissedWithResult.
		/// </summary>
		[Obsolete("AdDismissed is deprecated, please update your code from listening to rewardedAd.AdDismissed to rewardedAd.AdDismissedWithResult " +
			"and change your delegate signature from void HandleAdDismissed (object sender, System.EventArgs e) to void HandleAdDismissed (object sender, bool didReceiveCredit)", true)]
		public event EventHandler AdDismissed;

		public delegate void HandlerAdFailedMemoryThreshold(object sender, string stage);
		public event HandlerAdFailedMemoryThreshold AdFailedMemoryThreshold;

		/// <summary>
		/// Finalizer that does nothing but warn that Dispose() was not called.
		/// Any place that the finalizer is executing is a failure to release
		/// an RewardedAd after it is finished.
		/// </summary>
		~RewardedAd() {
			// This finalizer only logs. The native ad is released only through Dispose.
			Logger.LogWarning("Dispose() has not been called.  This RewardedAd object is leaking.");
		}

		/// <summary>
		/// Call when you are finished with this RewardedAd to release the
		/// native memory it holds.
		/// </summary>
		public void Dispose() {
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Precache the destination URI for the RewardedAd.
		/// </summary>
		public void Precache() {
			NativeInterface.PrecacheRewardedAd(this.Handle);
		}

		public void Show() {
			NativeInterface.ShowRewardedAd(this.Handle);
		}

		public bool Available {
			get { return NativeInterface.RewardedAdIsAvailable(this.Handle); }
		}

		/// <summary>
		/// Get the reward granted to the user, or null if no reward is granted.
		/// Only valid once the video has entirely been watched.  Availability of
		/// the reward before it is granted is at the whim of the implementation.
		/// </summary>
		public Reward Reward {
			get {
				// A Zero native handle becomes null here, so this property never returns the
				// shared NoReward instance.
				NativeInterface.NativeHandle handle = NativeInterface.RewardedAdReward(this.Handle);
				return handle == NativeInterface.NativeHandle.Zero ? null : Reward.FindOrCreateReward(handle);
			}
		}

		/// <summary>
		/// Get the URL where the offerer's logo may be found, or null if no
		/// offerer logo is given.  The image at this URL may have any size, and
		/// as such you must scale it yourself to fit in your UI.
		/// </summary>
		public string OfferImageUrl {
			get { return NativeInterface.RewardedAdOfferImageUrl(this.Handle); }
		}

		/// <summary>
		/// Relay information about the offer to the advertising backend
		/// that the user was offered the opportunity to view this RewardedAd.
		/// You must call this method exactly once for each RewardedAd presented
		/// to the user, and do so at a time when the user had a clear
		/// choice to (1) view the RewardedAd, or (2) decline.
		/// <para/>
		/// If you display a Yes/No dialog to the user and offer a video to
		/// watch, you should call this function as soon as the dialog appears.
		/// <para/>
		/// If, on the other hand, you present the RewardedAd on program
		/// startup, or otherwise prompt the user to watch a video without
		/// giving them an opportunity to decline, you should call
		/// DidNotOfferAd() instead.
		/// </summary>
		public void DidOfferAd() {
			// DidOfferAd and DidNotOfferAd are alternatives: exactly one of them should be called
			// per presentation.
			NativeInterface.DidOfferRewardedAd(this.Handle);
		}

		/// <summary>
		/// Tell the advertising backend that the user did *NOT* see this
		/// Rewarded's offer before the Rewarded was shown.  You must call
		/// one of either this method or DidOfferAd() exactly once for
		/// each RewardedAd presented to the user.  If you present the
		/// RewardedAd to the user at program startup, or otherwise present it
		/// without giving the user a clear opportunity to decline, then you
		/// should call this method.
		/// </summary>
		public void DidNotOfferAd() {
			NativeInterface.DidNotOfferRewardedAd(this.Handle);
		}

		/// <summary>
		/// This enum has no AdSkipped, unlike PrestitialAd. The members must match the RewardedAd
		/// handlers in NativeMessageReceiver.
		/// </summary>
		internal enum NativeMessageType {
			AdLoaded, AdDisplayed, AdClicked, AdDismissed,
			AdFailedToDisplay, AdFailedToLoad, AdFailedMemoryThreshold,
		}

		/// <summary>
		/// A weak-reference map of existing RewardedAd objects.  The surface
		/// C++ implementation uses opaque NativeHandles, and we need a mapping
		/// back to C# event-handling objects in order to raise them.
		/// </summary>
		private static WeakReferenceMap<RewardedAd> ExistingRewardeds =
			new WeakReferenceMap<RewardedAd>();

		private NativeInterface.NativeHandle Handle;
		private bool disposed = false;

		/// <summary>
		/// Shared implementation of IDisposable.
		/// </summary>
		private void Dispose(bool disposing) {
			if (disposed) return;
			// After destruction the handle is removed from the map, so late native messages for it
			// are dropped.
			NativeInterface.DestroyRewardedAd(this.Handle);
			ExistingRewardeds.Remove(this.Handle);
			disposed = true;
		}

		internal static void RaiseEventForNativeMessage(String message, NativeMessageType type) {
			// The message is read as "handle[:extra]". For example, "1234:1" on dismissal raises
			// AdDismissedWithResult with true.
			String[] components = message.Split(':');
			NativeInterface.NativeHandle handle = NativeInterface.NativeHandle.CreateWithNativeMessage(components[0]);
			// This is null for disposed, collected or unregistered ads. The message is then
			// ignored.
			RewardedAd rewarded = ExistingRewardeds.Get(handle);
			if (rewarded != null) {
				switch (type) {
				case NativeMessageType.AdLoaded:
					if (rewarded.AdLoaded != null) rewarded.AdLoaded(rewarded, EventArgs.Empty);
					break;
				case NativeMessageType.AdDisplayed:
					if (rewarded.AdDisplayed != null) rewarded.AdDisplayed(rewarded, EventArgs.Empty);
					break;
				case NativeMessageType.AdClicked:
					if (rewarded.AdClicked != null) rewarded.AdClicked(rewarded, EventArgs.Empty);
					break;
				// The dismissal message must have a second ':' field. Without one, components[1]
				// throws.
				case NativeMessageType.AdDismissed:
					if (rewarded.AdDismissedWithResult != null) rewarded.AdDismissedWithResult(rewarded, components[1].Equals("1"));
					break;
				case NativeMessageType.AdFailedToDisplay:
					if (rewarded.AdFailedToDisplay != null) rewarded.AdFailedToDisplay(rewarded, EventArgs.Empty);
					break;
				case NativeMessageType.AdFailedToLoad:
					if (rewarded.AdFailedToLoad != null) rewarded.AdFailedToLoad(rewarded, EventArgs.Empty);
					break;
				// The second field names the stage and is passed through unchanged. This case also
				// needs the ':' field.
				case NativeMessageType.AdFailedMemoryThreshold:
					if (rewarded.AdFailedMemoryThreshold != null) rewarded.AdFailedMemoryThreshold(rewarded, components[1]);
					break;
				default:
					break;
				}
			}
		}

	} // end of class RewardedAd

} // end of namespace Wellezo.ZAP.Unity
