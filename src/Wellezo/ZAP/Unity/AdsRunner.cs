using System;
using UnityEngine;

namespace Wellezo.ZAP.Unity {
  /**
    * Facilitates starting the AdsRunner SDK.
    */
  public class AdsRunner {
    /**
      * Delegate for handling SessionStartSuccess receipt
      */
    public delegate void HandlerSessionStartSuccess(SDK sdkName, String message);
    /**
      * Indicates SessionStartSuccess was received
      */
    public static event HandlerSessionStartSuccess SessionStartSuccess;
    /**
      * Delegate for handling SessionStartFailure receipt
      */
    public delegate void HandlerSessionStartFailure(SDK sdkName, String message);
    /**
      * Indicates SessionStartFailure was received
      */
    public static event HandlerSessionStartFailure SessionStartFailure;

    /**
     * Native SDK message types
     */
    internal enum NativeMessageType {
      SessionStartSuccess,
      SessionStartFailure,
    }

    /**
      * Identifies SDK that sent a native message
      */
    public enum SDK {
      zade,
      fuse,
    }

    /**
      * Identifies environment selections understood by native SDKs
      */
    public enum ZAPEnvironment {
      staging,
      production,
    }

    public static readonly string UnitySDKVersion = "5.0.1";
    private static readonly string UnitySDKVersionKey = "client.unityVersion";

    /**
      * Starts the AdsRunner SDK
      * @param context
      * @param appId
      * @param clientId
      */
    [Obsolete("Start(TargetingContext context, string appId, int clientId, bool developmentMode) is deprecated, please replace bool developmentMode with ClientConfigOptions options where you can specify configuration for development Mode", false)]
    public void Start(TargetingContext context, string appId, int clientId) {
      Start(context, appId, clientId, false);
    }
      
    /**
      * Starts the AdsRunner SDK
      * @param context
      * @param appId
      * @param clientId
      * @param developmentMode
      */
    [Obsolete("Start(TargetingContext context, string appId, int clientId, bool developmentMode) is deprecated, please replace bool developmentMode with ClientConfigOptions options where you can specify configuration for development Mode", false)]
    public void Start(TargetingContext context, string appId, int clientId, bool developmentMode) {
      // Wraps the old flag in an options object so both deprecated overloads end in the single
      // options based Start.
      AdClientConfigOptions options = new AdClientConfigOptions();
      options.DevelopmentModeEnabled = developmentMode;
      Start(context, appId, clientId, options);
    }

    public void Start(TargetingContext context, string appId, int clientId, AdClientConfigOptions options) {
      // A null context is allowed and replaced with an empty one, so the version parameter below
      // always has a context to go into.
      if (context == null) {
        context = new TargetingContext();
      }
      // The Unity layer version is sent as a targeting parameter on every start, added to the
      // caller's context, so that context object is changed by this call.
      TargetingParameter SDKVersion = new TargetingParameter(UnitySDKVersionKey, UnitySDKVersion);
      context.AddTargetingParameter(SDKVersion);
      // The native message receiver is created before the native start call, so session start
      // results raised during that call have somewhere to arrive.
      NativeInterface.CreateNativeMessageReceiver();
      NativeInterface.StartAdsRunner(context, appId, clientId, options);
    }

    /**
      * Pre cache rewarded ads for fuse
      */
    public void StartFuseRewardedAds() {
      NativeInterface.StartFuseRewardedAds();
    }

    /**
      * Starts standin ad sdk precache
      */
    public void StartStandInAdLoad() {
      NativeInterface.StartStandInAdLoad();
    }

    /** 
      * Indicates if the memory threshold feature is enabled.
      */
    static bool memoryThresholdEnabled;
    public static bool MemoryThresholdEnabled {
      private get { return memoryThresholdEnabled; }
      // The value is kept here and also pushed to the native side at once, so setting it before
      // Start still reaches the native SDK.
      set { memoryThresholdEnabled = value; NativeInterface.MemoryThresholdEnabled = value; }
    }

    /** 
      * The memory threshold in MB.
      */
    static long memoryThreshold;
    public static long MemoryThreshold {
      private get { return memoryThreshold; }
      // Given in MB and forwarded unchanged to the native side each time it is set.
      set { memoryThreshold = value; NativeInterface.MemoryThreshold = value; }
    }

    /**
      * Pause the AdsRunner SDK if the host app is doing anything where codecs could be stopped / started as this
      * isn't supported on Samsung devices.
      */
    public void Pause() {
      NativeInterface.PauseAdsRunner();
    }

    /**
      * Resume the AdsRunner SDK if the host app resumes.
      */
    public void Resume() {
      NativeInterface.ResumeAdsRunner();
    }

    /**
      * Indicates whether the SDK has been successfully started
      * @return true if SDK has been started
      */
    public bool Started { get {
      return NativeInterface.StartedAdsRunner;
    } }

    /**
      * Indicates whether the SDK is currently paused
      * @return true if SDK is currently paused
      */
    public bool Paused { get {
      return NativeInterface.PausedAdsRunner;
    } }

    /**
      * Sets the environment for the underlying native SDKs
      * environment will be the enum value ZAPEnvironment.toString()
      */
    public void SetEnvironment(ZAPEnvironment environment) {
      // The enum member name is sent as the string, so renaming a ZAPEnvironment member changes
      // what the native SDKs receive.
      NativeInterface.SetEnvironment(environment.ToString());
    }

    /**
      * Returns the version of the underlying native SDKs
      * @return version string of the native SDKs
      */
    public string Version() {
      return NativeInterface.Version();
    }
  
    /**
      * Raises global AdsRunnerSDK event for corresponding native message
      * @param Native SDK message and message type
      */
    internal static void RaiseEventForNativeMessage(string message, NativeMessageType type) {
      // Messages arrive as "sdk:text". A message with no colon leaves parts one long, so reading
      // parts[1] throws.
      string[] parts = message.Split(':');
      SDK sdkName;
      string sdkNameString = parts[0];
      string sdkMessage = parts[1];
      // Any sender name other than "fuse" is reported as zade, so a new native SDK is not lost but
      // is labelled zade until it gets its own case.
      switch(sdkNameString) {
        case "fuse":
          sdkName = SDK.fuse;
          break;
        case "zade":
          sdkName = SDK.zade;
          break;
        default:
          sdkName = SDK.zade;
          break;
      }
      switch(type) {
        case NativeMessageType.SessionStartSuccess:
          if (SessionStartSuccess != null) {
            SessionStartSuccess(sdkName, sdkMessage);
          }
          break;
        case NativeMessageType.SessionStartFailure:
          if (SessionStartFailure != null) {
            SessionStartFailure(sdkName, sdkMessage);
          }
          break;
    }
    }
  }
}
