/*
 * Unity component that turns messages from native ad code into C# events. Each handler forwards
 * its message string, tagged with a fixed message kind, to a static dispatcher on BannerAd,
 * InterstitialAd, PrestitialAd, RewardedAd, Credit, AdsRunner or CustomContentLoader. The
 * dispatchers parse the text themselves. In PrestitialAd and RewardedAd, the part before the first
 * colon identifies the native handle, which is looked up in a weak-reference map. Nothing is
 * raised when that wrapper has been disposed or collected. Because these private methods are
 * reached only by name, renaming one silently stops its event.
 */
using System;
using UnityEngine;

namespace Wellezo.ZAP.Unity
{
    // This class exists to receive messages from the native ZAP libraries and
    // raise the appropriate C# event.
    //
    // This class is instantiated by the native library, and does not appear in
    // any C# source.  It must be present to load, though, so do not remove.
    internal class NativeMessageReceiver : MonoBehaviour {
        /// <summary>
        /// DontDestroyOnLoad keeps this receiver alive across scene loads, so native messages still
        /// find it after a scene change.
        /// </summary>
        private void Awake() {
            DontDestroyOnLoad(gameObject);
        }

        /// <summary>
        /// Banner handlers pass the message through unchanged; BannerAd decides how to parse it.
        /// </summary>
        private void OnBannerAdDisplayed(String message) {
            BannerAd.RaiseEventForNativeMessage(message, BannerAd.NativeMessageType.AdDisplayed);
        }

        private void OnBannerAdClicked(String message) {
            BannerAd.RaiseEventForNativeMessage(message, BannerAd.NativeMessageType.AdClicked);
        }

        private void OnBannerAdFailedToDisplay(String message) {
            BannerAd.RaiseEventForNativeMessage(message, BannerAd.NativeMessageType.AdFailedToDisplay);
        }

        /// <summary>
        /// For the ad types whose dispatcher is shown, the memory-threshold message carries the
        /// stage text after the first colon, and that text is handed to the AdFailedMemoryThreshold
        /// handler.
        /// </summary>
        private void OnBannerAdFailedMemoryThreshold(String message) {
            BannerAd.RaiseEventForNativeMessage(message, BannerAd.NativeMessageType.AdFailedMemoryThreshold);
        }

        /// <summary>
        /// Interstitial handlers cover loading, skipping and dismissal in addition to the banner
        /// kinds, with one handler per NativeMessageType value.
        /// </summary>
        private void OnInterstitialAdLoaded(String message) {
            InterstitialAd.RaiseEventForNativeMessage(message, InterstitialAd.NativeMessageType.AdLoaded);
        }

        private void OnInterstitialAdDisplayed(String message) {
            InterstitialAd.RaiseEventForNativeMessage(message, InterstitialAd.NativeMessageType.AdDisplayed);
        }

        private void OnInterstitialAdClicked(String message) {
            InterstitialAd.RaiseEventForNativeMessage(message, InterstitialAd.NativeMessageType.AdClicked);
        }

        private void OnInterstitialAdDismissed(String message) {
            InterstitialAd.RaiseEventForNativeMessage(message, InterstitialAd.NativeMessageType.AdDismissed);
        }

        private void OnInterstitialAdSkipped(String message) {
            InterstitialAd.RaiseEventForNativeMessage(message, InterstitialAd.NativeMessageType.AdSkipped);
        }

        private void OnInterstitialAdFailedToLoad(String message) {
            InterstitialAd.RaiseEventForNativeMessage(message, InterstitialAd.NativeMessageType.AdFailedToLoad);
        }

        private void OnInterstitialAdFailedToDisplay(String message) {
            InterstitialAd.RaiseEventForNativeMessage(message, InterstitialAd.NativeMessageType.AdFailedToDisplay);
        }

        private void OnInterstitialAdFailedMemoryThreshold(String message) {
            InterstitialAd.RaiseEventForNativeMessage(message, InterstitialAd.NativeMessageType.AdFailedMemoryThreshold);
        }

        /// <summary>
        /// These handlers have no access modifier, which makes them private by default, the same as
        /// the others.
        /// </summary>
        void OnPrestitialAdLoaded(String message)
        {
            PrestitialAd.RaiseEventForNativeMessage(message, PrestitialAd.NativeMessageType.AdLoaded);
        }

        void OnPrestitialAdDisplayed(String message)
        {
            PrestitialAd.RaiseEventForNativeMessage(message, PrestitialAd.NativeMessageType.AdDisplayed);
        }

        void OnPrestitialAdClicked(String message)
        {
            PrestitialAd.RaiseEventForNativeMessage(message, PrestitialAd.NativeMessageType.AdClicked);
        }

        void OnPrestitialAdDismissed(String message)
        {
            PrestitialAd.RaiseEventForNativeMessage(message, PrestitialAd.NativeMessageType.AdDismissed);
        }

        /// <summary>
        /// PrestitialAd raises AdSkipped here; RewardedAd has no skipped kind, so it has no
        /// matching handler.
        /// </summary>
        void OnPrestitialAdSkipped(String message)
        {
            PrestitialAd.RaiseEventForNativeMessage(message, PrestitialAd.NativeMessageType.AdSkipped);
        }

        void OnPrestitialAdFailedToLoad(String message)
        {
            PrestitialAd.RaiseEventForNativeMessage(message, PrestitialAd.NativeMessageType.AdFailedToLoad);
        }

        void OnPrestitialAdFailedToDisplay(String message)
        {
            PrestitialAd.RaiseEventForNativeMessage(message, PrestitialAd.NativeMessageType.AdFailedToDisplay);
        }

        void OnPrestitialAdFailedMemoryThreshold(String message)
        {
            PrestitialAd.RaiseEventForNativeMessage(message, PrestitialAd.NativeMessageType.AdFailedMemoryThreshold);
        }

        private void OnRewardedAdLoaded(String message) {
            RewardedAd.RaiseEventForNativeMessage(message, RewardedAd.NativeMessageType.AdLoaded);
        }

        private void OnRewardedAdDisplayed(String message) {
            RewardedAd.RaiseEventForNativeMessage(message, RewardedAd.NativeMessageType.AdDisplayed);
        }

        private void OnRewardedAdClicked(String message) {
            RewardedAd.RaiseEventForNativeMessage(message, RewardedAd.NativeMessageType.AdClicked);
        }

        /// <summary>
        /// RewardedAd reads the second colon-separated field as the credit flag. A value of "1"
        /// raises AdDismissedWithResult with true, and any other value gives false.
        /// </summary>
        private void OnRewardedAdDismissed(String message) {
            RewardedAd.RaiseEventForNativeMessage(message, RewardedAd.NativeMessageType.AdDismissed);
        }

        private void OnRewardedAdFailedToLoad(String message) {
            RewardedAd.RaiseEventForNativeMessage(message, RewardedAd.NativeMessageType.AdFailedToLoad);
        }

        private void OnRewardedAdFailedToDisplay(String message) {
            RewardedAd.RaiseEventForNativeMessage(message, RewardedAd.NativeMessageType.AdFailedToDisplay);
        }

        private void OnRewardedAdFailedMemoryThreshold(String message) {
            RewardedAd.RaiseEventForNativeMessage(message, RewardedAd.NativeMessageType.AdFailedMemoryThreshold);
        }

        /// <summary>
        /// Credit messages go to Credit instead of an ad type.
        /// </summary>
        private void OnCreditAvailable(String message) {
            Credit.RaiseEventForNativeMessage(message, Credit.NativeMessageType.CreditAvailable);
        }

        /// <summary>
        /// This is the only handler that uses RaiseEventWithParameterForNativeMessage, so Credit
        /// treats this message as carrying a parameter.
        /// </summary>
        private void OnValidationComplete(String message) {
            Credit.RaiseEventWithParameterForNativeMessage(message, Credit.NativeMessageType.ValidationComplete);
        }

        /// <summary>
        /// Session start results go to AdsRunner rather than to a single ad object.
        /// </summary>
        private void OnSessionStartSuccess(String message) {
            AdsRunner.RaiseEventForNativeMessage(message, AdsRunner.NativeMessageType.SessionStartSuccess);
        }

        private void OnSessionStartFailure(String message) {
            AdsRunner.RaiseEventForNativeMessage(message, AdsRunner.NativeMessageType.SessionStartFailure);
        }

        /// <summary>
        /// Content loading results go to CustomContentLoader.
        /// </summary>
        private void OnCustomContentLoaded(String message) {
            CustomContentLoader.RaiseEventForNativeMessage(message, CustomContentLoader.NativeMessageType.ContentLoaded);
        }

        private void OnCustomContentFailedToLoad(String message) {
            CustomContentLoader.RaiseEventForNativeMessage(message,CustomContentLoader.NativeMessageType.ContentFailedToLoad);
        }

        /// <summary>
        /// Click-handling results are routed to CustomContentLoader as well, not to an ad type.
        /// </summary>
        private void OnHandledClick(String message) {
            CustomContentLoader.RaiseEventForNativeMessage (message, CustomContentLoader.NativeMessageType.HandledClick);
        }

        private void OnFailedHandleClick(String message) {
            CustomContentLoader.RaiseEventForNativeMessage (message, CustomContentLoader.NativeMessageType.FailedHandleClick);
        }

    } // end of class NativeMessageReceiver

} // end of namespace Wellezo.ZAP.Unity
