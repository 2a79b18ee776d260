namespace Wellezo.ZAP.Unity
{
	using System;
	using System.Diagnostics;
	using UnityEngine;

	/// <summary>
	/// Native interface.
	/// <para>This abstraction is to keep the same interface between Android and iOS. It also happens to simplify the interface between Unity
	/// and the Android/iOS native sides and generally makes for a smoother implementation in the Unity C# code. (ie easily debuggable
	/// and one set of well known methods that the C# Unity code can access).</para>
	/// </summary>
	internal static class NativeInterface
	{
		/// <summary>
		/// The Java side sends callbacks to a GameObject with this exact name.
		/// </summary>
		internal static readonly string NativeMessageReceiverObjectName = "WellezoMobileAdsObject";

		/// <summary>
		/// These are fully qualified Java class names resolved through JNI. A rename on the Java
		/// side makes constructing the class fail at run time, not at compile time.
		/// </summary>
		private static readonly string UnityPlayerClass = "com.unity3d.player.UnityPlayer";
		private static readonly string UnityHelperClass = "com.wellezo.sdk.mobileads.unity.UnityHelper";
		private static readonly string UnityTargetingContextClass = "com.wellezo.sdk.mobileads.unity.UnityTargetingContext";
		private static readonly string ClientConfigOptionsClass = "com.wellezo.sdk.mobileads.config.ClientConfigOptions";
		private static readonly string ZapAnonymousAuthorizationClass = "com.wellezo.sdk.mobileads.auth.ZapAnonymousAuthorization";

		/// <summary>
		/// These are Java member names looked up by reflection. Each must match the Java signature
		/// exactly, including argument types and count.
		/// </summary>
		private static readonly string CurrentActivityMethod = "currentActivity";
		private static readonly string GetSharedInstanceMethod = "getSharedInstance";
		private static readonly string StartMethod = "start";
		private static readonly string StartFuseMethod = "startFuseRewardedAds";
		private static readonly string StartStandInAdLoadMethod = "startStandInAdLoad";
		private static readonly string PauseMethod = "pause";
		private static readonly string ResumeMethod = "resume";
		private static readonly string IsStartedMethod = "isStarted";
		private static readonly string IsPausedMethod = "isPaused";
		private static readonly string SetEnvironmentMethod = "setEnvironment";
		private static readonly string VersionMethod = "version";
		private static readonly string CreateBannerViewMethod = "createBannerView";
		private static readonly string SetFrameMethod = "setFrame";
		private static readonly string ShowBannerAdMethod = "showBannerAd";
		private static readonly string ShowInterstitialAdMethod = "showInterstitialAd";
		private static readonly string ShowRewardedAdMethod = "showRewardedAd";
		private static readonly string HideMethod = "hide";
		private static readonly string DestroyBannerAdMethod = "destroyBannerAd";
		private static readonly string DestroyInterstitialAdMethod = "destroyInterstitialAd";
		private static readonly string DestroyPrestitialAdMethod = "destroyPrestitialAd";
		private static readonly string DestroyRewardedAdMethod = "destroyRewardedAd";
		private static readonly string DestroyCreditMethod = "destroyCredit";
		private static readonly string DestroyRewardMethod = "destroyReward";
		private static readonly string CreateRewardedAdMethod = "createRewardedAd";
		private static readonly string IsRewardedAdAvailableMethod = "isAvailable";
		/// <summary>
		/// Interstitial and prestitial availability use helper-specific methods, while the rewarded
		/// check calls plain isAvailable.
		/// </summary>
		private static readonly string IsInterstitialAdAvailableMethod = "isInterstitialAdAvailable";
		private static readonly string IsPrestitialAdAvailableMethod = "isPrestitialAdAvailable";
		/// <summary>
		/// Interstitial and rewarded ads share this single getOfferImageURL call on the helper.
		/// </summary>
		private static readonly string GetOfferImageURLMethod = "getOfferImageURL";
		private static readonly string DidOfferAdMethod = "didOfferAd";
		private static readonly string DidNotOfferAdMethod = "didNotOfferAd";
		private static readonly string RewardedAdRewardMethod = "getReward";
		private static readonly string NotifyCreditProcessedMethod = "notifyCreditProcessed";
		private static readonly string GetCreditFromMapMethod = "getCreditFromMap";
		private static readonly string GetRewardFromMapMethod = "getRewardFromMap";
		private static readonly string CreateInterstitialAdMethod = "createInterstitialAd";
		private static readonly string PrecacheInterstitialAdMethod = "precacheInterstitialAd";
		private static readonly string PrecachePrestitialAdMethod = "precachePrestitialAd";
		private static readonly string PrecacheRewardedAdMethod = "precacheRewardedAd";
		private static readonly string CreatePrestitialAdMethod = "createPrestitialAd";
		private static readonly string ShowIfAvailableMethod = "showIfAvailable";
		/// <summary>
		/// This is java.lang.Object.hashCode. It gives each handle its identity and is the key the
		/// native maps use for credits and rewards.
		/// </summary>
		private static readonly string HashCodeMethod = "hashCode";
		private static readonly string ValidateCreditMethod = "validateCredit";
		private static readonly string RewardTypeMethod = "getRewardType";
		private static readonly string RewardValueMethod = "getRewardValue";
		private static readonly string SetAppNetworkUserIdMethod = "setAppNetworkUserId";
		private static readonly string SetPlayerIdMethod = "setPlayerId";
		private static readonly string SetZLiveIdMethod = "setZLiveId";
		private static readonly string SetZLiveTokenMethod = "setZLiveToken";
		private static readonly string SetFacebookIdMethod = "setFacebookId";
		private static readonly string SetFacebookTokenMethod = "setFacebookToken";
		private static readonly string SetGwfIdMethod = "setGwfId";
		private static readonly string SetGwfTokenMethod = "setGwfToken";
		private static readonly string SetUserAuthInfoMethod = "setUserAuthInfo";
		private static readonly string AddGlobalTargetingParameterMethod = "addGlobalTargetingParameter";
		private static readonly string RemoveGlobalTargetingParameterMethod = "removeGlobalTargetingParameter";
		private static readonly string RemoveAllGlobalTargetingParametersMethod = "removeAllGlobalTargetingParameters";
		private static readonly string EnableLogMethod = "enableLog";
		private static readonly string EnableMemoryLogMethod = "enableMemoryLog";
		private static readonly string EnableMemoryThresholdMethod = "enableMemoryThreshold";
		private static readonly string SetMemoryThresholdValue = "setMemoryThresholdValue";
		private static readonly string SetDevelopmentModeEnabledMethod = "setDevelopmentModeEnabled";
		private static readonly string SetShouldInitFuseRewardedAdsMethod = "setShouldInitFuseRewardedAds";

		private static readonly string CreateCustomContentLoaderMethod = "createCustomContentLoader";
		private static readonly string LoadCustomContentMethod = "loadCustomContent";
		private static readonly string DestroyCustomContentLoaderMethod = "destroyCustomContentLoader";
		private static readonly string TrackFailedToDisplayCustomContentMethod = "trackFailedToDisplayCustomContent";
		private static readonly string TrackDisplayedCustomContentMethod = "trackDisplayedCustomContent";
		private static readonly string DestroyCustomContentMethod = "destroyCustomContent";
		private static readonly string TrackAndHandleClickedCustomContentMethod = "trackAndHandleClickedCustomContent";
		private static readonly string TrackClickedCustomContentMethod = "trackClickedCustomContent";

		/// <summary>
		/// This is only true after CreateNativeMessageReceiver has run once.
		/// </summary>
		private static bool createdMessageReceiver;
		/// <summary>
		/// This stays null until StartAdsRunner runs, and it gates nearly every call below.
		/// </summary>
		private static AndroidJavaClass unityHelperClass;

		/// <summary>
		/// Creates the native message receiver object that the Android side will send messages to the C# Unity code with.
		/// </summary>
		internal static void CreateNativeMessageReceiver()
		{
			// The flag keeps a second receiver from being created, so Android messages sent by
			// name reach exactly one object. The flag is static and never reset. The object is
			// created outside any scene root; the receiver's Awake marks it to survive scene loads.
			if (!NativeInterface.createdMessageReceiver)
			{
				// Instantiate clones the new GameObject, leaving the original empty object in the
				// scene as well as the renamed clone.
				GameObject messageReceiver = (GameObject)UnityEngine.Object.Instantiate(new GameObject());
				// This name must match the receiver name the Android side addresses with
				// UnitySendMessage, otherwise messages are dropped silently.
				messageReceiver.name = NativeMessageReceiverObjectName;
				messageReceiver.AddComponent<NativeMessageReceiver>();
				NativeInterface.createdMessageReceiver = true;
			}
		}

		internal static void StartAdsRunner(TargetingContext context, string wellezoAppId, int wellezoClientId, AdClientConfigOptions options)
		{
			AndroidJavaClass playerClass = new AndroidJavaClass(NativeInterface.UnityPlayerClass);
			// The current Activity is read fresh on every call rather than cached, so it reflects
			// whichever Activity Unity holds at that moment.
			AndroidJavaObject currentActivityObject = (AndroidJavaObject)playerClass.GetStatic<AndroidJavaObject>(NativeInterface.CurrentActivityMethod);
			AndroidJavaClass anonymousAuthClass = new AndroidJavaClass(NativeInterface.ZapAnonymousAuthorizationClass);
			// getSharedInstance is called before the null check on wellezoAppId, so a null app id
			// still reaches Java here.
			AndroidJavaObject anonymousAuth = (AndroidJavaObject)anonymousAuthClass.CallStatic<AndroidJavaObject>(NativeInterface.GetSharedInstanceMethod, wellezoAppId);
			// This assignment is the only place unityHelperClass is set. Every other helper call
			// is a no-op or returns a default until StartAdsRunner has run, and the custom-content
			// tracking methods throw instead. The helper class is assigned even when wellezoAppId
			// is null, so later calls go through although start was skipped.
			NativeInterface.unityHelperClass = new AndroidJavaClass(NativeInterface.UnityHelperClass);
			if (NativeInterface.unityHelperClass != null && wellezoAppId != null)
			{
				// Both context and options must already hold Java objects, from
				// CreateTargetingContext and CreateClientConfigOptions. A null context or options
				// makes the Handle access throw before the call is made.
				NativeInterface.unityHelperClass.CallStatic(NativeInterface.StartMethod, currentActivityObject, anonymousAuth, wellezoAppId, wellezoClientId, context.Handle.NativeObject, options.Handle.NativeObject);
			}
		}

		internal static void StartFuseRewardedAds()
		{
			AndroidJavaClass playerClass = new AndroidJavaClass(NativeInterface.UnityPlayerClass);
			AndroidJavaObject currentActivityObject = (AndroidJavaObject)playerClass.GetStatic<AndroidJavaObject>(NativeInterface.CurrentActivityMethod);
			if (NativeInterface.unityHelperClass != null)
			{
				NativeInterface.unityHelperClass.CallStatic(NativeInterface.StartFuseMethod, currentActivityObject);
			}
		}

		internal static void StartStandInAdLoad()
		{
			AndroidJavaClass playerClass = new AndroidJavaClass(NativeInterface.UnityPlayerClass);
			AndroidJavaObject currentActivityObject = (AndroidJavaObject)playerClass.GetStatic<AndroidJavaObject>(NativeInterface.CurrentActivityMethod);
			if (NativeInterface.unityHelperClass != null)
			{
				NativeInterface.unityHelperClass.CallStatic(NativeInterface.StartStandInAdLoadMethod, currentActivityObject);
			}
		}

		internal static void PauseAdsRunner()
		{
			if (NativeInterface.unityHelperClass != null)
			{
				NativeInterface.unityHelperClass.CallStatic(NativeInterface.PauseMethod);
			}
		}

		internal static void ResumeAdsRunner()
		{
			if (NativeInterface.unityHelperClass != null)
			{
				NativeInterface.unityHelperClass.CallStatic(NativeInterface.ResumeMethod);
			}
		}

		internal static bool StartedAdsRunner
		{
			get
			{
				// This is false when the helper is not yet set up, so an unstarted bridge reads as
				// not started rather than failing.
				bool isStarted = false;

				if (NativeInterface.unityHelperClass != null)
				{
					isStarted = NativeInterface.unityHelperClass.CallStatic<bool>(NativeInterface.IsStartedMethod);
				}

				return isStarted;
			}
		}

		internal static bool PausedAdsRunner
		{
			get
			{
				// This is false before start, so a bridge that never started never reports as
				// paused.
				bool isPaused = false;

				if (NativeInterface.unityHelperClass != null)
				{
					isPaused = NativeInterface.unityHelperClass.CallStatic<bool>(NativeInterface.IsPausedMethod);
				}

				return isPaused;
			}
		}

		internal static void SetEnvironment(string environment)
		{
			// A null environment is ignored instead of being passed to Java.
			if (NativeInterface.unityHelperClass != null && environment != null)
			{
				NativeInterface.unityHelperClass.CallStatic(NativeInterface.SetEnvironmentMethod, environment);
			}
		}

		internal static string Version()
		{
			if (NativeInterface.unityHelperClass != null)
			{
				return NativeInterface.unityHelperClass.CallStatic<string>(NativeInterface.VersionMethod);
			}

			// Null here means the helper is not initialised, not a missing version.
			return null;
		}

		/// <summary>
		/// Creates the banner ad with specified slot name.
		/// </summary>
		/// <returns>The banner ad.</returns>
		/// <param name="slotName">Slot name.</param>
		internal static NativeHandle CreateBannerAd(string slotName)
		{
			// This stays null when the helper is missing or slotName is null. The returned handle
			// then has hash 0, and every later banner call on it does nothing.
			AndroidJavaObject bannerAd = null;

			if (NativeInterface.unityHelperClass != null && slotName != null)
			{
				AndroidJavaClass playerClass = new AndroidJavaClass(NativeInterface.UnityPlayerClass);
				AndroidJavaObject currentActivityObject = (AndroidJavaObject)playerClass.GetStatic<AndroidJavaObject>(NativeInterface.CurrentActivityMethod);
				bannerAd = NativeInterface.unityHelperClass.CallStatic<AndroidJavaObject>(NativeInterface.CreateBannerViewMethod, currentActivityObject, slotName);
			}

			return new NativeHandle(bannerAd);
		}

		/// <summary>
		/// Sets the banner ad frame.
		/// </summary>
		/// <param name="handle">Banner ad.</param>
		/// <param name="x">The x component.</param>
		/// <param name="y">The y component.</param>
		/// <param name="width">Width.</param>
		/// <param name="height">Height.</param>
		internal static void SetBannerAdPosition(NativeHandle handle, int x, int y, int width, int height)
		{
			if (handle.NativeObject != null && NativeInterface.unityHelperClass != null)
			{
				AndroidJavaClass playerClass = new AndroidJavaClass(NativeInterface.UnityPlayerClass);
				AndroidJavaObject currentActivityObject = (AndroidJavaObject)playerClass.GetStatic<AndroidJavaObject>(NativeInterface.CurrentActivityMethod);
				// The frame is set in the units Java expects; no conversion is done here.
				NativeInterface.unityHelperClass.CallStatic(NativeInterface.SetFrameMethod, currentActivityObject, handle.NativeObject, x, y, width, height);
			}
		}

		/// <summary>
		/// Shows the banner ad.
		/// </summary>
		/// <param name="handle">Banner ad.</param>
		internal static void ShowBannerAd(NativeHandle handle)
		{
			if (handle.NativeObject != null && NativeInterface.unityHelperClass != null)
			{
				NativeInterface.unityHelperClass.CallStatic(NativeInterface.ShowBannerAdMethod, handle.NativeObject);
			}
		}

		/// <summary>
		/// Hides the banner ad.
		/// </summary>
		/// <param name="handle">Banner ad.</param>
		internal static void HideBannerAd(NativeHandle handle)
		{
			if (handle.NativeObject != null && NativeInterface.unityHelperClass != null)
			{
				NativeInterface.unityHelperClass.CallStatic(NativeInterface.HideMethod, handle.NativeObject);
			}
		}

		/// <summary>
		/// Destroys the banner ad and releases any resources associated with it.
		/// </summary>
		/// <param name="handle">Banner ad.</param>
		internal static void DestroyBannerAd(NativeHandle handle)
		{
			if (handle.NativeObject != null && NativeInterface.unityHelperClass != null)
			{
				NativeInterface.unityHelperClass.CallStatic(NativeInterface.DestroyBannerAdMethod, handle.NativeObject);
			}
		}

		/// <summary>
		/// Creates the interstitial ad with a specified slot name.
		/// </summary>
		/// <returns>The interstitial ad.</returns>
		/// <param name="slotName">Slot name.</param>
		internal static NativeHandle CreateInterstitialAd(string slotName)
		{
			// This stays null without the helper or a slot name, which makes the handle inert.
			AndroidJavaObject interstitialAd = null;

			if (NativeInterface.unityHelperClass != null && slotName != null)
			{
				AndroidJavaClass playerClass = new AndroidJavaClass(NativeInterface.UnityPlayerClass);
				AndroidJavaObject currentActivityObject = (AndroidJavaObject)playerClass.GetStatic<AndroidJavaObject>(NativeInterface.CurrentActivityMethod);
				interstitialAd = NativeInterface.unityHelperClass.CallStatic<AndroidJavaObject>(NativeInterface.CreateInterstitialAdMethod, currentActivityObject, slotName);
			}

			return new NativeHandle(interstitialAd);
		}

		/// <summary>
		/// Precaches an interstitial ad.
		/// </summary>
		/// <param name="handle">Interstitial ad.</param>
		internal static void PrecacheInterstitialAd(NativeHandle handle)
		{
			if (handle.NativeObject != null && NativeInterface.unityHelperClass != null)
			{
				NativeInterface.unityHelperClass.CallStatic(NativeInterface.PrecacheInterstitialAdMethod, handle.NativeObject);
			}
		}

		/// <summary>
		/// Returns <c>true</c> if the interstitial ad is available to show; otherwise, <c>false</c>.
		/// </summary>
		/// <returns><c>true</c>, if is available was interstitiald, <c>false</c> otherwise.</returns>
		/// <param name="handle">Interstitial ad.</param>
		internal static bool InterstitialAdIsAvailable(NativeHandle handle)
		{
			bool available = false;

			if (handle.NativeObject != null && NativeInterface.unityHelperClass != null)
			{
				available = NativeInterface.unityHelperClass.CallStatic<bool>(NativeInterface.IsInterstitialAdAvailableMethod, handle.NativeObject);
			}

			return available;
		}

		/// <summary>
		/// Shows the interstitial ad.
		/// </summary>
		/// <param name="handle">Interstitial ad.</param>
		internal static void ShowInterstitialAd(NativeHandle handle)
		{
			if (handle.NativeObject != null && NativeInterface.unityHelperClass != null)
			{
				NativeInterface.unityHelperClass.CallStatic(NativeInterface.ShowInterstitialAdMethod, handle.NativeObject);
			}
		}

		/// <summary>
		/// Destroys the interstitial ad.
		/// </summary>
		/// <param name="handle">Interstitial ad.</param>
		internal static void DestroyInterstitialAd(NativeHandle handle)
		{
			if (handle.NativeObject != null && NativeInterface.unityHelperClass != null)
			{
				NativeInterface.unityHelperClass.CallStatic(NativeInterface.DestroyInterstitialAdMethod, handle.NativeObject);
			}
		}

		internal static string InterstitialAdOfferImageUrl(NativeHandle handle)
		{
			string offerImageUrl = null;

			if (handle.NativeObject != null && NativeInterface.unityHelperClass != null)
			{
				offerImageUrl = NativeInterface.unityHelperClass.CallStatic<string>(NativeInterface.GetOfferImageURLMethod, handle.NativeObject);
			}

			return offerImageUrl;
		}

		/// <summary>
		/// Creates the prestitial ad with a specified slot name.
		/// </summary>
		/// <returns>The prestitial ad.</returns>
		/// <param name="slotName">Slot name.</param>
		internal static NativeHandle CreatePrestitialAd(string slotName)
		{
			// This stays null without the helper or a slot name, which makes the handle inert.
			AndroidJavaObject prestitialAd = null;

			if (NativeInterface.unityHelperClass != null && slotName != null)
			{
				AndroidJavaClass playerClass = new AndroidJavaClass(NativeInterface.UnityPlayerClass);
				AndroidJavaObject currentActivityObject = (AndroidJavaObject)playerClass.GetStatic<AndroidJavaObject>(NativeInterface.CurrentActivityMethod);
				prestitialAd = NativeInterface.unityHelperClass.CallStatic<AndroidJavaObject>(NativeInterface.CreatePrestitialAdMethod, currentActivityObject, slotName);
			}

			return new NativeHandle(prestitialAd);
		}

		/// <summary>
		/// Precaches an prestitial ad.
		/// </summary>
		/// <param name="handle">Prestitial ad.</param>
		internal static void PrecachePrestitialAd(NativeHandle handle)
		{
			if (handle.NativeObject != null && NativeInterface.unityHelperClass != null)
			{
				NativeInterface.unityHelperClass.CallStatic(NativeInterface.PrecachePrestitialAdMethod, handle.NativeObject);
			}
		}

		/// <summary>
		/// Returns <c>true</c> if the prestitial ad is available to show; otherwise, <c>false</c>.
		/// </summary>
		/// <returns><c>true</c>, if is available was prestitiald, <c>false</c> otherwise.</returns>
		/// <param name="handle">Prestitial ad.</param>
		internal static bool PrestitialAdIsAvailable(NativeHandle handle)
		{
			bool available = false;

			if (handle.NativeObject != null && NativeInterface.unityHelperClass != null)
			{
				available = NativeInterface.unityHelperClass.CallStatic<bool>(NativeInterface.IsPrestitialAdAvailableMethod, handle.NativeObject);
			}

			return available;
		}

		/// <summary>
		/// Show the prestitial ad if it's available.
		/// </summary>
		/// <param name="handle">Prestitial ad.</param>
		internal static void ShowPrestitialAdIfAvailable(NativeHandle handle)
		{
			if (handle.NativeObject != null && NativeInterface.unityHelperClass != null)
			{
				NativeInterface.unityHelperClass.CallStatic(NativeInterface.ShowIfAvailableMethod, handle.NativeObject);
			}
		}

		/// <summary>
		/// Destroys the prestitial ad.
		/// </summary>
		/// <param name="handle">Prestitial ad.</param>
		internal static void DestroyPrestitialAd(NativeHandle handle)
		{
			if (handle.NativeObject != null && NativeInterface.unityHelperClass != null)
			{
				NativeInterface.unityHelperClass.CallStatic(NativeInterface.DestroyPrestitialAdMethod, handle.NativeObject);
			}
		}

		/// <summary>
		/// Creates the rewarded ad with a specified slot name.
		/// </summary>
		/// <returns>The rewarded ad.</returns>
		/// <param name="slotName">Slot name.</param>
		internal static NativeHandle CreateRewardedAd(string slotName)
		{
			// This stays null without the helper or a slot name, which makes the handle inert.
			AndroidJavaObject rewardedAd = null;

			if (NativeInterface.unityHelperClass != null && slotName != null)
			{
				AndroidJavaClass playerClass = new AndroidJavaClass(NativeInterface.UnityPlayerClass);
				AndroidJavaObject currentActivityObject = (AndroidJavaObject)playerClass.GetStatic<AndroidJavaObject>(NativeInterface.CurrentActivityMethod);
				rewardedAd = NativeInterface.unityHelperClass.CallStatic<AndroidJavaObject>(NativeInterface.CreateRewardedAdMethod, currentActivityObject, slotName);
			}

			return new NativeHandle(rewardedAd);
		}

		/// <summary>
		/// Precaches an rewarded ad.
		/// </summary>
		/// <param name="handle">Rewarded ad.</param>
		internal static void PrecacheRewardedAd(NativeHandle handle)
		{
			if (handle.NativeObject != null && NativeInterface.unityHelperClass != null)
			{
				NativeInterface.unityHelperClass.CallStatic(NativeInterface.PrecacheRewardedAdMethod, handle.NativeObject);
			}
		}

		/// <summary>
		/// Shows the rewarded ad.
		/// </summary>
		/// <param name="handle">Rewarded ad.</param>
		internal static void ShowRewardedAd(NativeHandle handle)
		{
			if (handle.NativeObject != null && NativeInterface.unityHelperClass != null)
			{
				NativeInterface.unityHelperClass.CallStatic(NativeInterface.ShowRewardedAdMethod, handle.NativeObject);
			}
		}

		/// <summary>
		/// Destroys the rewarded ad.
		/// </summary>
		/// <param name="handle">Rewarded ad.</param>
		internal static void DestroyRewardedAd(NativeHandle handle)
		{
			if (handle.NativeObject != null && NativeInterface.unityHelperClass != null)
			{
				NativeInterface.unityHelperClass.CallStatic(NativeInterface.DestroyRewardedAdMethod, handle.NativeObject);
			}
		}


		/// <summary>
		/// Returns <c>true</c> if the rewarded ad is available to show; otherwise, <c>false</c>.
		/// </summary>
		/// <returns><c>true</c>, if is available was rewardedd, <c>false</c> otherwise.</returns>
		/// <param name="handle">Rewarded ad.</param>
		internal static bool RewardedAdIsAvailable(NativeHandle handle)
		{
			bool available = false;

			if (handle.NativeObject != null && NativeInterface.unityHelperClass != null)
			{
				available = NativeInterface.unityHelperClass.CallStatic<bool>(NativeInterface.IsRewardedAdAvailableMethod, handle.NativeObject);
			}

			return available;
		}

		/// <summary>
		/// Gets the reward for a particular rewarded ad.
		/// </summary>
		/// <returns>The reward.</returns>
		/// <param name="handle">Rewarded ad.</param>
		internal static NativeHandle RewardedAdReward(NativeHandle handle)
		{
			AndroidJavaObject reward = null;

			if (NativeInterface.unityHelperClass != null)
			{
				// There is no null check on the handle's object here, unlike the sibling methods,
				// so a null object is passed straight to Java's getReward. The result is wrapped
				// even when null, which gives a handle with hash 0.
				reward = NativeInterface.unityHelperClass.CallStatic<AndroidJavaObject>(NativeInterface.RewardedAdRewardMethod, handle.NativeObject);
			}

			return new NativeHandle(reward);
		}

		internal static string RewardedAdOfferImageUrl(NativeHandle handle)
		{
			string offerImageUrl = null;

			if (handle.NativeObject != null && NativeInterface.unityHelperClass != null)
			{
				offerImageUrl = NativeInterface.unityHelperClass.CallStatic<string>(NativeInterface.GetOfferImageURLMethod, handle.NativeObject);
			}

			return offerImageUrl;
		}

		internal static void DidOfferRewardedAd(NativeHandle handle)
		{
			if (handle.NativeObject != null && NativeInterface.unityHelperClass != null)
			{
				NativeInterface.unityHelperClass.CallStatic(NativeInterface.DidOfferAdMethod, handle.NativeObject);
			}
		}

		internal static void DidNotOfferRewardedAd(NativeHandle handle)
		{
			if (handle.NativeObject != null && NativeInterface.unityHelperClass != null)
			{
				NativeInterface.unityHelperClass.CallStatic(NativeInterface.DidNotOfferAdMethod, handle.NativeObject);
			}
		}

		/// <summary>
		/// Creates an instance of Reward client side and sets the hash code in the NativeHandle to the
		/// hash in the message.
		/// </summary>
		/// <returns>The reward.</returns>
		/// <param name="message">Message from the native side that contains the hash code for this Reward.</param>
		internal static NativeHandle CreateRewardWithNativeMessage(string message)
		{
			// The message is parsed twice, once inside CreateWithNativeMessage for the hash and
			// again here for the map lookup. Both parses must agree, so the handle's hash equals
			// the key used to fetch the Java object. If the map has no entry, NativeObject stays
			// null and the reward getters below return null.
			NativeHandle handle = NativeInterface.NativeHandle.CreateWithNativeMessage(message);
			handle.NativeObject = GetRewardFromHash(Convert.ToInt32(message));
			return handle;
		}

		/// <summary>
		/// Gets the reward type for the specified reward.
		/// </summary>
		/// <returns>The type.</returns>
		/// <param name="handle">Reward.</param>
		internal static string RewardType(NativeHandle handle)
		{
			string rewardType = null;

			if (handle.NativeObject != null && NativeInterface.unityHelperClass != null)
			{
				rewardType = NativeInterface.unityHelperClass.CallStatic<string>(NativeInterface.RewardTypeMethod, handle.NativeObject);
			}

			return rewardType;
		}

		/// <summary>
		/// Gets the reward value for the specidier reward.
		/// </summary>
		/// <returns>The value.</returns>
		/// <param name="handle">Reward.</param>
		internal static string RewardValue(NativeHandle handle)
		{
			string rewardValue = null;

			if (handle.NativeObject != null && NativeInterface.unityHelperClass != null)
			{
				rewardValue = NativeInterface.unityHelperClass.CallStatic<string>(NativeInterface.RewardValueMethod, handle.NativeObject);
			}

			return rewardValue;
		}

		/// <summary>
		/// Destroys the reward.
		/// </summary>
		/// <param name="handle">Reward.</param>
		internal static void DestroyReward(NativeHandle handle)
		{
			if (handle.NativeObject != null && NativeInterface.unityHelperClass != null)
			{
				NativeInterface.unityHelperClass.CallStatic(NativeInterface.DestroyRewardMethod, handle.NativeObject);
			}
		}

		/// <summary>
		/// Creates an instance of Credit client side and sets the hash code in the NativeHandle to the
		/// hash in the message.
		/// </summary>
		/// <returns>The credit.</returns>
		/// <param name="message">Message from the native side that contains the hash code for this Credit.</param>
		internal static NativeHandle CreateCreditWithNativeMessage(string message)
		{
			// This follows the same two-step pattern as rewards. The hash comes from the message,
			// and the Java credit is looked up by that same integer. A missing entry leaves
			// NativeObject null, so ValidateCredit, NotifyCreditGranted and DestroyCredit then do
			// nothing.
			NativeHandle handle = NativeInterface.NativeHandle.CreateWithNativeMessage(message);
			handle.NativeObject = GetCreditFromHash(Convert.ToInt32(message));
			return handle;
		}

		/// <summary>
		/// Validates the credit.
		/// </summary>
		/// <param name="handle">Credit.</param>
		internal static void ValidateCredit(NativeHandle handle)
		{
			if (handle.NativeObject != null && NativeInterface.unityHelperClass != null)
			{
				AndroidJavaClass playerClass = new AndroidJavaClass(NativeInterface.UnityPlayerClass);
				AndroidJavaObject currentActivityObject = (AndroidJavaObject)playerClass.GetStatic<AndroidJavaObject>(NativeInterface.CurrentActivityMethod);
				NativeInterface.unityHelperClass.CallStatic(NativeInterface.ValidateCreditMethod, currentActivityObject, handle.NativeObject);
			}
		}

		/// <summary>
		/// Notifies the credit granted.
		/// </summary>
		/// <param name="handle">Credit.</param>
		internal static void NotifyCreditGranted(NativeHandle handle)
		{
			if (handle.NativeObject != null && NativeInterface.unityHelperClass != null)
			{
				NativeInterface.unityHelperClass.CallStatic(NativeInterface.NotifyCreditProcessedMethod, handle.NativeObject);
			}
		}

		/// <summary>
		/// Gets an instance of the Credit object in the native world
		/// </summary>
		/// <returns>The credit from hash.</returns>
		/// <param name="hashCode">Hash code.</param>
		internal static AndroidJavaObject GetCreditFromHash(int hashCode)
		{
			AndroidJavaObject credit = null;

			if (NativeInterface.unityHelperClass != null)
			{
				credit = NativeInterface.unityHelperClass.CallStatic<AndroidJavaObject>(NativeInterface.GetCreditFromMapMethod, hashCode);
			}

			return credit;
		}

		/// <summary>
		/// Gets an instance of the Reward object in the native world.
		/// </summary>
		/// <returns>The reward from hash.</returns>
		/// <param name="hashCode">Hash code.</param>
		internal static AndroidJavaObject GetRewardFromHash(int hashCode)
		{
			AndroidJavaObject reward = null;

			if (NativeInterface.unityHelperClass != null)
			{
				reward = NativeInterface.unityHelperClass.CallStatic<AndroidJavaObject>(NativeInterface.GetRewardFromMapMethod, hashCode);
			}

			return reward;
		}

		/// <summary>
		/// Destroys the credit.
		/// </summary>
		/// <param name="handle">Credit.</param>
		internal static void DestroyCredit(NativeHandle handle)
		{
			if (handle.NativeObject != null && NativeInterface.unityHelperClass != null)
			{
				NativeInterface.unityHelperClass.CallStatic(NativeInterface.DestroyCreditMethod, handle.NativeObject);
			}
		}

		/// <summary>
		/// Creates a targeting context instance.
		/// </summary>
		/// <returns>The targeting context.</returns>
		internal static NativeHandle CreateTargetingContext()
		{
			// This constructs a Java object directly and does not need unityHelperClass, so it
			// works before StartAdsRunner. That matters because StartAdsRunner needs a context.
			return new NativeHandle(new AndroidJavaObject(NativeInterface.UnityTargetingContextClass));
		}

		/// <summary>
		/// There is nothing to release here. The Java object is freed when the wrapper is
		/// collected.
		/// </summary>
		internal static void DestroyTargetingContext(NativeHandle handle)
		{
			// Intentionally blank.
		}

		internal static void SetAppNetworkUserId(NativeHandle handle, string userId)
		{
			if (handle.NativeObject != null)
			{
				// The identity and targeting setters call the context object itself, not the
				// helper. They therefore work before start, and null values are passed through to
				// Java.
				handle.NativeObject.Call(NativeInterface.SetAppNetworkUserIdMethod, userId);
			}
		}

		internal static void SetPlayerId(NativeHandle handle, string playerId)
		{
			if (handle.NativeObject != null)
			{
				handle.NativeObject.Call(NativeInterface.SetPlayerIdMethod, playerId);
			}
		}

		internal static void SetZLiveId(NativeHandle handle, string zLiveId)
		{
			if (handle.NativeObject != null)
			{
				handle.NativeObject.Call(NativeInterface.SetZLiveIdMethod, zLiveId);
			}

		}

		internal static void SetZLiveToken(NativeHandle handle, string zLiveToken)
		{
			if (handle.NativeObject != null)
			{
				handle.NativeObject.Call(NativeInterface.SetZLiveTokenMethod, zLiveToken);
			}
		}

		internal static void SetFacebookId(NativeHandle handle, string facebookId)
		{
			if (handle.NativeObject != null)
			{
				handle.NativeObject.Call(NativeInterface.SetFacebookIdMethod, facebookId);
			}
		}

		internal static void SetFacebookToken(NativeHandle handle, string facebookToken)
		{
			if (handle.NativeObject != null)
			{
				handle.NativeObject.Call(NativeInterface.SetFacebookTokenMethod, facebookToken);
			}
		}

		internal static void SetGwfId(NativeHandle handle, string gwfId)
		{
			if (handle.NativeObject != null)
			{
				handle.NativeObject.Call(NativeInterface.SetGwfIdMethod, gwfId);
			}
		}

		internal static void SetGwfToken(NativeHandle handle, string gwfToken)
		{
			if (handle.NativeObject != null)
			{
				handle.NativeObject.Call(NativeInterface.SetGwfTokenMethod, gwfToken);
			}
		}

		internal static void SetUserAuthInfo(NativeHandle handle, string snId, string snZid, string snAuthToken)
		{
			if (handle.NativeObject != null)
			{
				handle.NativeObject.Call(NativeInterface.SetUserAuthInfoMethod, snId, snZid, snAuthToken);
			}
		}

		internal static void AddTargetingParameter(NativeHandle handle, TargetingParameter parameter)
		{
			if (handle.NativeObject != null)
			{
				// Key and value are passed as given; duplicate or null keys are left to Java to
				// handle.
				handle.NativeObject.Call(NativeInterface.AddGlobalTargetingParameterMethod, parameter.key, parameter.value);
			}
		}

		internal static void RemoveTargetingParameter(NativeHandle handle, string key)
		{
			if (handle.NativeObject != null)
			{
				handle.NativeObject.Call(NativeInterface.RemoveGlobalTargetingParameterMethod, key);
			}
		}

		internal static void RemoveTargetingParameters(NativeHandle handle)
		{
			if (handle.NativeObject != null)
			{
				handle.NativeObject.Call(NativeInterface.RemoveAllGlobalTargetingParametersMethod);
			}
		}

		/// <summary>
		/// Create a custom content loader
		/// </summary>
		/// <returns>Custom content loader handle.</returns>
		internal static NativeHandle CreateCustomContentLoader()
		{
			AndroidJavaObject loader = null;

			if (NativeInterface.unityHelperClass != null)
			{
				// This returns an inert handle with hash 0 when the helper is not set up.
				loader = NativeInterface.unityHelperClass.CallStatic<AndroidJavaObject>(NativeInterface.CreateCustomContentLoaderMethod);
			}

			return new NativeHandle(loader);
		}

		internal static void LoadCustomContent(NativeHandle handle, string adSlotName)
		{
			if (handle.NativeObject != null && NativeInterface.unityHelperClass != null)
			{
				AndroidJavaClass playerClass = new AndroidJavaClass(NativeInterface.UnityPlayerClass);
				AndroidJavaObject currentActivity = (AndroidJavaObject)playerClass.GetStatic<AndroidJavaObject>(NativeInterface.CurrentActivityMethod);

				// adSlotName is not null-checked, unlike the create methods.
				NativeInterface.unityHelperClass.CallStatic(NativeInterface.LoadCustomContentMethod, currentActivity, handle.NativeObject, adSlotName);
			}
		}

		internal static void DestroyCustomContentLoader(NativeHandle handle)
		{
			if (handle.NativeObject != null && NativeInterface.unityHelperClass != null)
			{
				NativeInterface.unityHelperClass.CallStatic(NativeInterface.DestroyCustomContentLoaderMethod, handle.NativeObject);
			}
		}

		internal static void DestroyCustomContent(NativeHandle handle, string lineItemId)
		{
			// Unlike most methods here, this has no null check on unityHelperClass. Calling it
			// before StartAdsRunner throws NullReferenceException. The handle argument is not
			// passed to Java; only lineItemId is.
			NativeInterface.unityHelperClass.CallStatic(NativeInterface.DestroyCustomContentMethod, lineItemId);
		}

		internal static void TrackDisplayedCustomContent(NativeHandle handle, string lineItemId)
		{
			// This has no guard on unityHelperClass, so StartAdsRunner must have run first. The
			// handle is ignored.
			NativeInterface.unityHelperClass.CallStatic(NativeInterface.TrackDisplayedCustomContentMethod, lineItemId);
		}

		internal static void TrackFailedToDisplayCustomContent(NativeHandle handle, string lineItemId, string errorMessage)
		{
			// This needs unityHelperClass set by StartAdsRunner beforehand. The handle is not
			// used.
			NativeInterface.unityHelperClass.CallStatic(NativeInterface.TrackFailedToDisplayCustomContentMethod, lineItemId, errorMessage);
		}

		internal static void HandleAndTrackClickedCustomContent(NativeHandle handle, string lineItemId, string url)
		{
			// This needs unityHelperClass set by StartAdsRunner beforehand. The handle is not
			// used, and lineItemId and url are passed to Java as given.
			NativeInterface.unityHelperClass.CallStatic(NativeInterface.TrackAndHandleClickedCustomContentMethod, lineItemId, url);
		}

		internal static void TrackClickedCustomContent(NativeHandle handle, string lineItemId, string url)
		{
			// This needs unityHelperClass set by StartAdsRunner beforehand. The handle is not
			// used.
			NativeInterface.unityHelperClass.CallStatic(NativeInterface.TrackClickedCustomContentMethod, lineItemId, url);
		}

		internal static bool LoggingEnabled
		{
			set
			{
				if (NativeInterface.unityHelperClass != null)
				{
					// Setting this before StartAdsRunner is silently lost, because the helper is
					// still null and nothing is stored to replay it.
					NativeInterface.unityHelperClass.CallStatic(NativeInterface.EnableLogMethod, value);
				}
			}
		}

		internal static bool MemoryLoggingEnabled
		{
			set
			{
				if (NativeInterface.unityHelperClass != null)
				{
					// This is silently lost if set before start.
					NativeInterface.unityHelperClass.CallStatic(NativeInterface.EnableMemoryLogMethod, value);
				}
			}
		}

		internal static bool MemoryThresholdEnabled
		{
			set
			{
				if (NativeInterface.unityHelperClass != null)
				{
					// This is silently lost if set before start.
					NativeInterface.unityHelperClass.CallStatic(NativeInterface.EnableMemoryThresholdMethod, value);
				}
			}
		}

		internal static long MemoryThreshold
		{
			set
			{
				if (NativeInterface.unityHelperClass != null)
				{
					// The value is sent as a Java long. It is lost if set before start.
					NativeInterface.unityHelperClass.CallStatic(NativeInterface.SetMemoryThresholdValue, value);
				}
			}
		}

		internal static NativeHandle CreateClientConfigOptions()
		{
			// This constructs a Java object directly, so options can be built before start, and
			// StartAdsRunner requires them.
			return new NativeHandle(new AndroidJavaObject(NativeInterface.ClientConfigOptionsClass));
		}

		internal static void SetShouldInitFuseRewardedAds(NativeHandle handle, bool shouldInit)
		{
			if (handle.NativeObject != null)
			{
				// This calls the options object itself. It only affects start if it is set before
				// StartAdsRunner receives these options.
				handle.NativeObject.Call(NativeInterface.SetShouldInitFuseRewardedAdsMethod, shouldInit);
			}
		}

		internal static void SetDevelopmentModeEnabled(NativeHandle handle, bool enabled)
		{
			if (handle.NativeObject != null)
			{
				handle.NativeObject.Call(NativeInterface.SetDevelopmentModeEnabledMethod, enabled);
			}
		}

		/// <summary>
		/// Handle struct.
		/// </summary>
		internal struct NativeHandle
		{
			// Used internally for the zero handle.
			internal static readonly NativeHandle Zero = new NativeHandle(null);

			/// <summary>
			/// This field is hidden from the debugger view, so inspecting a handle shows only the
			/// hash.
			/// </summary>
			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			private AndroidJavaObject nativeObject;

			private int hash;

			/// <summary>
			/// Initializes this instance with native object. This is done to avoid Windows phone errors with the
			/// default constructor.
			/// </summary>
			/// <param name="nativeObject">Native object.</param>
			internal NativeHandle(AndroidJavaObject nativeObject) : this()
			{
				// The property setter is used instead of the field. The chained this() call has
				// already zeroed every field, which is what lets a struct constructor assign
				// through a property.
				this.NativeObject = nativeObject;
				if (this.NativeObject != null)
				{
					// The Java hashCode is read once, at construction. Reassigning NativeObject
					// later through the setter does not refresh hash, so GetHashCode and Equals
					// keep the value from construction, or the value from the message.
					this.hash = nativeObject.Call<int>(NativeInterface.HashCodeMethod);
				}
				else
				{
					// Set a default hash of 0 if the native object is null.
					this.hash = 0;
				}
			}

			internal AndroidJavaObject NativeObject
			{
				get
				{
					return nativeObject;
				}
				set
				{
					this.nativeObject = value;
				}
			}

			/// <summary>
			/// Creates a NativeHandle from a message that was sent from the native side. In this
			/// scenario the nativeObject is not valid (it is null) because we're sending a handle
			/// from the native side and we really just use the integer hash code to put the native object
			/// into the nativeObjectMap so we can recover it later. Thus we return the zero handle and
			/// convert the message to an integer and set that to the hashed value in the handle.
			/// </summary>
			/// <param name="message">Message.</param>
			internal static NativeHandle CreateWithNativeMessage(string message)
			{
				// The handle starts from Zero, so NativeObject is null and only the hash carries
				// the identity sent from Android. A message that is not an integer makes
				// Convert.ToInt32 throw FormatException, and a value outside the int range throws
				// OverflowException. A null message converts to 0, which is the same hash as Zero.
				NativeHandle handle = NativeHandle.Zero;
				handle.hash = Convert.ToInt32(message);
				return handle;
			}

			/// <summary>
			/// Returns a hash code for this instance. This uses the android objects
			/// hash that is passed to native on creation
			/// </summary>
			/// <returns>A hash code for this instance that is suitable for use in hashing algorithms and data structures such as a hash table.</returns>
			public override int GetHashCode()
			{
				// This returns the cached value without calling into Java, so hashing a handle in
				// a dictionary never crosses the JNI boundary.
				return hash;
			}

			/// <summary>
			/// Determines whether the specified <see cref="System.Object"/> is equal to the current <see cref="Wellezo.ZAP.Unity.NativeInterface+NativeHandle"/>.
			/// </summary>
			/// <param name="obj">The <see cref="System.Object"/> to compare with the current <see cref="Wellezo.ZAP.Unity.NativeInterface+NativeHandle"/>.</param>
			/// <returns><c>true</c> if the specified <see cref="System.Object"/> is equal to the current
			/// <see cref="Wellezo.ZAP.Unity.NativeInterface+NativeHandle"/>; otherwise, <c>false</c>.</returns>
			public override bool Equals(object obj)
			{
				// Equality by Equals compares only the cached hash. Two handles with different
				// Java objects but the same hashCode compare equal, and every null handle equals
				// Zero, since all have hash 0.
				return	(obj is NativeHandle) &&
						(this.hash == ((NativeHandle)obj).hash); 
			}

			/// <summary>
			/// Unlike Equals, == and != compare the AndroidJavaObject references. A handle built by
			/// CreateWithNativeMessage before its object is filled in is == Zero even when its hash
			/// differs. When changing either comparison, keep in mind that callers may rely on one
			/// or the other.
			/// </summary>
			public static bool operator == (NativeHandle a, NativeHandle b)
			{
				return a.NativeObject == b.NativeObject;
			}

			public static bool operator != (NativeHandle a, NativeHandle b)
			{
				return a.NativeObject != b.NativeObject;
			}
		}
	}
}
