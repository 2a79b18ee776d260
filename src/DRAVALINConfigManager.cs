/*
 * Copies remote runtime config values into static tuning fields of the stats, batching, social,
 * HTTP and web request clients, and re-runs the forced-upgrade check when config or experiments
 * change. Awake registers a startup initializer and subscribes handlers to config, game-load,
 * connection and experiment events, and OnDestroy removes those same subscriptions. The
 * initializer applies the values once. Each later ZRuntime change applies them again and starts
 * the upgrade coroutine. Going online asks ZRuntime to check for config right away.
 */
using System.Collections;
using System.Collections.Generic;
using Legacy.Wellezo.Dravalin;
using UnityEngine;

// This is the place where we should intitialize DRAVALIN up here.
public class DRAVALINConfigManager : MonoBehaviour 
{
   void Awake() {
      SVStartupManager.AddInitializer(StartupInitializer);
      SVZRuntime.ZRuntimeChanged += OnZRuntimeChanged;
      TormeVexNotifications.GameDidLoad += OnGameDidLoad;		
      NetStatus.ConnectionEvent += OnConnectionChanged;
      // If no ExperimentManager exists yet when Awake runs, this object never subscribes to its
      // event.
      if(ExperimentManager.Instance != null)
         ExperimentManager.Instance.ExperimentsInitialized += OnExperimentsInitialized;
      // Both experiment events share one handler, so new overrides also refresh the email
      // permission variant and start another upgrade check.
      SVExperimentManagerBase.OnNewExperimentOverrides += OnExperimentsInitialized;
   }

   void OnDestroy()
   {
      SVZRuntime.ZRuntimeChanged -= OnZRuntimeChanged;
      TormeVexNotifications.GameDidLoad -= OnGameDidLoad;		
      NetStatus.ConnectionEvent -= OnConnectionChanged;
      if(ExperimentManager.Instance != null)
         ExperimentManager.Instance.ExperimentsInitialized -= OnExperimentsInitialized;
      SVExperimentManagerBase.OnNewExperimentOverrides -= OnExperimentsInitialized;
   }

   /// <summary>
   /// Yields nothing, so all values are set before the initializer's first step ends.
   /// </summary>
   IEnumerator StartupInitializer()
   {
      UpdateZRuntimeVars();
      yield break;
   }

   private void OnZRuntimeChanged() 
   {
      UpdateZRuntimeVars();
      StartCoroutine(CheckForceUpgrade());
   }

   private void UpdateZRuntimeVars() {
      // Each setting passes the field's current value as the default, so a missing key leaves the
      // field unchanged. For example, with no "StatsCallMaxRetries" key, MaxRetry keeps whatever
      // value it held.
      DAPICallV2_Track.MaxRetry = SVZRuntime.GetOrDefault("StatsCallMaxRetries", DAPICallV2_Track.MaxRetry);
      DAPICallV2_Track.RetryIntervalInc = SVZRuntime.GetOrDefault("StatsCallRetryIntervalInc", DAPICallV2_Track.RetryIntervalInc);
      // Here the default is a literal false rather than the current value, so a missing key resets
      // the flag to false on every refresh.
      DAPICallV2_Track.UseOldFacebookCodePath = SVZRuntime.GetOrDefault("StatsCallOldFacebookCodePath", false);
      
      DapiClientV2.MaxCallsOneBatch = SVZRuntime.GetOrDefault("MaxCallsOneBatch", DapiClientV2.MaxCallsOneBatch);
      DapiClientV2.LogMultiCountLimit = SVZRuntime.GetOrDefault("LogMultiCountLimit", DapiClientV2.LogMultiCountLimit);
      DapiClientV2.DapiCallsToBatch = SVZRuntime.GetOrDefault("DapiBatchLimitStats", DapiClientV2.DapiCallsToBatch);
      DapiClientV2.DapiCallsToBatchNoDrop = SVZRuntime.GetOrDefault("DapiBatchLimitNoDropStats", DapiClientV2.DapiCallsToBatchNoDrop);
      WellezoMiSocial.kFriendsToRequest = SVZRuntime.GetOrDefault("FacebookBatchLimitFriends", WellezoMiSocial.kFriendsToRequest);
      WellezoMiSocial.PlayerIdGetLimit = SVZRuntime.GetOrDefault("DapiBatchLimitPlayerId.get", WellezoMiSocial.PlayerIdGetLimit);
      WellezoMiSocial.ZidsMapLimit = SVZRuntime.GetOrDefault("DapiBatchLimitZids.map", WellezoMiSocial.ZidsMapLimit);
      WellezoMiSocial.ZidsMapKey = SVZRuntime.GetOrDefault("ZidsMapCacheKey", WellezoMiSocial.ZidsMapKey);
      
      HTTP.Request.MaxSimultaneousRequests = SVZRuntime.GetOrDefault("HTTPRequestMaxThreads", HTTP.Request.MaxSimultaneousRequests);
      HTTP.Request.SendTimeout = SVZRuntime.GetOrDefault("HTTPRequestSendTimeOut", HTTP.Request.SendTimeout);
      HTTP.Request.ReceiveTimeout = SVZRuntime.GetOrDefault("HTTPRequestReceiveTimeOut", HTTP.Request.ReceiveTimeout);
      HTTP.Request.MaximumRetry = SVZRuntime.GetOrDefault("HTTPRequestMaxRetry", HTTP.Request.MaximumRetry);
      HTTP.Request.AbortRetryIfWriteSucceeds = SVZRuntime.GetOrDefault("HTTPRequestAbortRetryIfWriteSucceeds", HTTP.Request.AbortRetryIfWriteSucceeds);
      UnityWebRequest.TimeOutSeconds = SVZRuntime.GetOrDefault("UnityWebRequestTimeOutSeconds", UnityWebRequest.TimeOutSeconds);
   }
   /// <summary>
   /// Passes on each item from ShowForceUpgrade's sequence so that sequence runs as a Unity
   /// coroutine on this component.
   /// </summary>
   IEnumerator CheckForceUpgrade ()
   {
      foreach (object o in SVSystemMessageManager.ShowForceUpgrade())
      {
         yield return o;
      }
   }

   private void OnGameDidLoad() {

   }

   private void OnConnectionChanged(bool online) 
   {
      // Offline events do nothing. A config check is also skipped when no ZRuntime instance
      // exists.
      if (online && SVZRuntime.Instance != null) 
	  {
         SVZRuntime.Instance.CheckNow();
      }
   }

   private void OnExperimentsInitialized() 
   {
      // Stores the experiment variant as an integer in a static field that the Facebook social
      // code reads.
      int emailVariant = EosManager.Instance.GetExperimentVariantAsInt("tt_fbperms_email");
      WellezoMiSocialFacebook.FB_Email_Permission_Variant = emailVariant;

      StartCoroutine(CheckForceUpgrade());
   }
}
