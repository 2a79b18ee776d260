/*
 * Builds and holds one process-wide instance of each service package, each created on the first
 * read of its static property. Getters pull their dependencies through other getters. Reading
 * TrackPackage, for example, first builds ServicesCommon, which builds Net and ServicesSettings,
 * and Net in turn builds NetSettings and ThreadDispatcher. Awake forces much of this chain by
 * building the in-app purchase package, subscribes to the authentication notification and creates
 * the ads package if none exists. HandleAuthenticate turns the current legacy session into a
 * ServiceSession, installs it on the ServicesCommon client and re-raises it through
 * ServicePackageAuthenticate.
 */
using UnityEngine;
using System;

using Wellezo.Core.CustomCoroutines;
using Wellezo.Core.Net;
using Wellezo.Core.UnityUtil;
using Wellezo.Core.Util;
using Wellezo.Dravalin.Services.Common;
using Wellezo.Metrics.Analytics;
using Wellezo.Payments.IAP;
using Wellezo.Dravalin.Services.Track;
using Wellezo.Dravalin.Services.Graph;
using Wellezo.Dravalin.Services.Log;
using Wellezo.Ads.UnityAdsWrapper;
using Wellezo.Ads.UnityAdsWrapper.Adapters.Implementations;
using Wellezo.Core.ZLogger;

/**
 * This class serves as the primary bootstrapping class for instantiating
 * and configuring all Wellezo.Dravalin packages that we wish to use within a
 * given project.
 */
public class DRAVALINPackageManager : MonoBehaviour
{
	private const string kLogGroup = "DRAVALINPackageManager";

    #region Static Members

    // Wellezo.Core.CustomCoroutines
    private static Coroutines _coroutines;
    /// <summary>
    /// Like every backing field here, this is static, so all manager instances and all callers
    /// share one object per package. It stays null until its getter first completes without an
    /// exception.
    /// </summary>
    private static CoroutinesPackage _coroutinesPackage;

    // Wellezo.Dravalin.Services.Common
    private static UnityDeviceInfoDetector _deviceInfoDetector;

    // Wellezo.Core.Net
    private static INetPackage _net;
    private static NetSettings _netSettings;

    // Wellezo.Core.UnityUtil
    private static UnityPreferences _preferences;

    // Wellezo.Dravalin.Services.Common
    private static ServicesCommonPackage _servicesCommon;
    private static ServicesSettings _servicesSettings;

    // Wellezo.Dravalin.Services.Common AppAuth
    private static ServicesCommonPackage _servicesCommonAppAuth;
    /// <summary>
    /// Settings for a second ServicesCommonPackage that shares Net with the first but uses the
    /// server URL's internal path instead of the host URI.
    /// </summary>
    private static ServicesSettings _servicesSettingsAppAuth;

    // Wellezo.Core.UnityUtil
    private static IThreadDispatcher _threadDispatcher;

    // Wellezo.Dravalin.Services.Track
    private static ITrackPackage _trackPackage;
    /// <summary>
    /// Cached from TrackPackage.Service on the first successful read; later reads return this
    /// cached object without asking the package again.
    /// </summary>
    private static ITrackService _trackService;

    // Wellezo.Metrics.Analytics
    private static AnalyticsPackageBase _analytics;

    // Wellezo.Dravalin.Services.Graph
    private static GraphPackageBase _graphService;
    
    // Wellezo.Dravalin.Services.Log
    private static LogServicePackageBase _log;

    #endregion // Static Members


    #region Static Properties

    /// <summary>
    /// Raised at the end of HandleAuthenticate, after the ServicesCommon client holds the new
    /// session; the bool is the autoFlag received from the notification.
    /// </summary>
    public static event Action<ServiceSession, bool> ServicePackageAuthenticate;

    public static void RaiseServicePackageAuthenticate( ServiceSession session, bool autoFlag ){
        // Checks for subscribers first, because invoking an event with no handlers throws a
        // NullReferenceException.
        if( ServicePackageAuthenticate != null )
            ServicePackageAuthenticate( session, autoFlag );
    }

    // Wellezo.Core.CustomCoroutines
    public static Coroutines Coroutines
    {
        get
        {
            // A failed getter leaves its field null, and any exception is swallowed, so the
            // property returns null and the next read tries again. The same pattern holds for the
            // other guarded getters below.
            if (_coroutines == null)
            {
                try
                {
                    _coroutines = CoroutinesPackage.Coroutines;
                }
                catch (Exception) { }
            }
            return _coroutines;
        }
    }

    // Wellezo.Core.CustomCoroutines
    public static CoroutinesPackage CoroutinesPackage
    {
        get
        {
            if (_coroutinesPackage == null)
            {
                try
                {
                    // Depends on ThreadDispatcher and runs coroutines through a single Unity
                    // adapter.
                    _coroutinesPackage = new CoroutinesPackage(ThreadDispatcher, new ICoroutineAdapter[] { UnityCoroutines.CreateAdapter() });
                }
                catch (Exception) { }
            }
            return _coroutinesPackage;
        }
    }

    // Wellezo.Dravalin.Services.Common
    public static UnityDeviceInfoDetector DeviceInfoDetector
    {
        get
        {
            if (_deviceInfoDetector == null)
            {
                try
                {
                    _deviceInfoDetector = new UnityDeviceInfoDetector();
                }
                catch (Exception) { }
            }
            return _deviceInfoDetector;
        }
    }

    // Wellezo.Core.Net
    public static INetPackage Net
    {
        get
        {
            if (_net == null)
            {
                try
                {
                    // The web client and the package both receive the NetSettings object returned
                    // by the getter.
                    _net = new NetPackage(new UnityWebClient(NetSettings), ThreadDispatcher, NetSettings);
                }
                catch (Exception) { }
            }
            return _net;
        }
    }

    // Wellezo.Core.Net
    public static NetSettings NetSettings
    {
        get
        {
            // Unlike the other getters this has no try block, so it never returns null; an
            // exception from the constructor reaches the caller.
            if (_netSettings == null)
            {
                _netSettings = new NetSettings();
            }
            return _netSettings;
        }
    }

    // Wellezo.Core.UnityUtil
    public static UnityPreferences Preferences
    {
        get
        {
            if (_preferences == null)
            {
                try
                {
                    _preferences = new UnityPreferences();
                }
                catch (Exception) { }
            }
            return _preferences;
        }
    }

    // Wellezo.Dravalin.Services.Common
    public static ServicesCommonPackage ServicesCommon
    {
        get
        {
            if (_servicesCommon == null)
            {
                try
                {
                    // Any exception from Net, ServicesSettings or this constructor is swallowed,
                    // leaving the field null so the next read rebuilds.
                    _servicesCommon = new ServicesCommonPackage(Net, ServicesSettings);
                }
                catch (Exception) { }
            }
            return _servicesCommon;
        }
    }

    // Wellezo.Dravalin.Services.Common
    public static ServicesSettings ServicesSettings
    {
        get
        {
            if (_servicesSettings == null)
            {
                try
                {
                    _servicesSettings = new ServicesSettings(Legacy.Wellezo.Dravalin.WellezoConstants.AppId, Legacy.Wellezo.Dravalin.WellezoConstants.PbrHostURI, (float)10);
                }
                catch (Exception) { }
            }
            return _servicesSettings;
        }
    }

    // Wellezo.Dravalin.Services.Common AppAuth
    public static ServicesCommonPackage ServicesCommonAppAuth
    {
        get
        {
            if (_servicesCommonAppAuth == null)
            {
                try
                {
                    _servicesCommonAppAuth = new ServicesCommonPackage(Net, ServicesSettingsAppAuth);
                }
                catch (Exception) { }
            }
            return _servicesCommonAppAuth;
        }
    }

    // Wellezo.Dravalin.Services.Common AppAuth
    public static ServicesSettings ServicesSettingsAppAuth
    {
        get
        {
            if (_servicesSettingsAppAuth == null)
            {
                try
                {
                    // Uses the same app id and the same 10 as the main settings, but the base
                    // address is the server URL plus /internal/.
                    _servicesSettingsAppAuth = new ServicesSettings(Legacy.Wellezo.Dravalin.WellezoConstants.AppId, Legacy.Wellezo.Dravalin.WellezoConstants.ServerUrl + "/internal/", (float)10);
                }
                catch (Exception) { }
            }
            return _servicesSettingsAppAuth;
        }
    }

    // Wellezo.Core.UnityUtil
    public static IThreadDispatcher ThreadDispatcher
    {
        get
        {
            if (_threadDispatcher == null)
            {
                try
                {
                    _threadDispatcher = new UnityThreadDispatcher();
                }
                catch (Exception) { }
            }
            return _threadDispatcher;
        }
    }

    // Wellezo.Dravalin.Services.Track
    public static ITrackPackage TrackPackage
    {
        get
        {
            if (_trackPackage == null)
            {
                try
                {
                    // A null ThreadDispatcher makes GenerateHeartBeat throw here, so TrackPackage
                    // stays null. Log calls GenerateHeartBeat separately for its own package.
                    _trackPackage = new TrackPackage(ServicesCommon, ThreadDispatcher.GenerateHeartBeat(), Net, DeviceInfoDetector, ThreadDispatcher, Preferences, Application.persistentDataPath);
                }
                catch (Exception) { }
            }
            return _trackPackage;
        }
    }

    // Wellezo.Dravalin.Services.Track
    public static ITrackService TrackService
    {
        get
        {
            if (_trackService == null)
            {
                try
                {
                    // If TrackPackage is null, reading its Service throws, and the catch turns
                    // that into a null result.
                    _trackService = TrackPackage.Service;
                }
                catch (Exception) { }
            }
            return _trackService;
        }
    }

    // Wellezo.Metrics.Analytics
    public static AnalyticsPackageBase Analytics
    {
        get
        {
            if (_analytics == null)
            {
                try
                {
                    // Analytics depends on Log, ServicesCommon and TrackPackage. If any of them is
                    // null, a member access throws, nothing is assigned, and every later read
                    // retries the whole chain.
                    var builder = new AnalyticsSettings.Builder(Legacy.Wellezo.Dravalin.WellezoConstants.AppId, Legacy.Wellezo.Dravalin.WellezoConstants.GameSkuVersion)
                    {
                        LogServiceFacade = new Wellezo.Metrics.Analytics.ExternalFacades.Implementations.DravalinLogServiceWrapper(DRAVALINPackageManager.Log.Service)
                    };

                    var trackServiceAdapter = new FvteTrackServiceWrapper(ServicesCommon.Client, TrackPackage.Service);

                    _analytics = new AnalyticsPackage(builder.Build(), trackServiceAdapter, Preferences);
                }
                catch (Exception) { }
            }
            return _analytics;
        }
    }

    // Wellezo.Dravalin.Services.Graph
    public static GraphPackageBase Graph
    {
        get
        {
            if (_graphService == null)
            {
                try
                {
                    // Graph reads Analytics, so the first read of Graph can also build the log,
                    // track and common packages.
                    var builder = new GraphSettings.Builder()
                    {
                        Notifier = new GraphNotifierSVZoom(SVZoomClient.Instance, ServicesCommon.Client),
                        TelemetryEnabled = true,
                        AnalyticsPackage = Analytics
                    };

                    _graphService = new GraphPackage(ServicesCommon, builder.Build());
                }
                catch (Exception) { }
            }
            return _graphService;
        }
    }

    // Wellezo.Dravalin.Services.Log
    public static LogServicePackageBase Log
    {
        get
        {
            if( _log == null )
            {
                try
                {
                    _log = new LogServicePackage( ServicesCommon, ThreadDispatcher.GenerateHeartBeat(), DeviceInfoDetector );
                }
                catch( Exception ) {}
            }
            return _log;
        }
    }

    // Wellezo.Payments.IAP
    public static IInAppPurchasePackage InAppPurchasePackage { get; set; }

    // The manager that runs coroutines for code that is not a component itself; set in Awake.
    public static MonoBehaviour CoroutineStarter { get; private set; }

    #endregion // Static Properties

    private InAppPurchaseSettings inAppPurchaseSettings;
    private Wellezo.Core.ZLogger.Logger logger = new Wellezo.Core.ZLogger.Logger( typeof(DRAVALINPackageManager) );

    /// <summary>
    /// CoroutineStarter is set first, so it is already available to everything that runs later in
    /// this method.
    /// </summary>
    private void Awake(){
        CoroutineStarter = this;
        inAppPurchaseSettings = new InAppPurchaseSettings.Builder()
        {
            ClientSharedKey = Legacy.Wellezo.Dravalin.WellezoConstants.MecoClientReceiptKey,
            GameVersion = SVPlugin.GetBundleVersion(),
            WellezoAppId = Legacy.Wellezo.Dravalin.WellezoConstants.AppId,
			GooglePublicKey = "YOUR_GOOGLE_PLAY_PUBLIC_KEY",

			//Have to always have this but we only populate it for TW
			Locale = "en_US",
			Currency = "USD",
			Country = "US",
			Region = "CA",

            ContentEnvironment = Wellezo.Payments.IAP.Environment.Production
        }.Build();

        // Passing the static getters here builds most of the dependency chain when the component
        // loads rather than on first use. Any package that failed to build is passed in as null.
        InAppPurchasePackage = new InAppPurchasePackage(
            Net,
            ServicesCommon,
            TrackPackage,
            CoroutinesPackage,
            ServicesSettings,
            inAppPurchaseSettings,
            DeviceInfoDetector,
            Preferences );

        // Each manager instance adds its own handler here and removes it in OnDestroy, so a
        // destroyed manager stops handling authentication.
        TormeVexNotifications.Authenticate += HandleAuthenticate;

        // The ads package sits in a static slot. Only a manager whose Awake finds it null builds
        // one, and later instances keep the existing package.
        if (UnityAdsBootstrap.UnityAdsPackage == null)
        {
            // Ad events are tracked through the batched track service. A null TrackPackage makes
            // this access throw out of Awake, since nothing here catches it.
            var trackingAdapter = new DravalinTrackServiceAdapter(DRAVALINPackageManager.TrackPackage.BatchedService);
            var builder = new UnityAdsSettings.Builder
            {
                iOSUnityGameId = 0,
                AndroidUnityGameId = Legacy.Wellezo.Dravalin.WellezoConstants.AdsGameId,
            };
            builder.TestMode = false;
            UnityAdsBootstrap.UnityAdsPackage = new UnityAdsPackage(builder.Build(), trackingAdapter);
        }
    }

    private void OnDestroy(){
        TormeVexNotifications.Authenticate -= HandleAuthenticate;
    }

    /// <summary>
    /// Builds the session from the DapiClientV2 singleton's current session object. When that is
    /// null, the method returns without setting a session or raising the event.
    /// </summary>
    private void HandleAuthenticate( Legacy.Wellezo.Dravalin.WellezoUsersession session, bool autoFlag ){
        Legacy.Wellezo.Dravalin.WellezoUsersession localSession = Legacy.Wellezo.Dravalin.DapiClientV2.Singleton.CurrentSessionObject;

        if( localSession == null )
            return;

        string userKey = Legacy.Wellezo.Dravalin.WellezoUserKeyStore.Singleton.RetrieveStoredUserKey( false );

        // Zid is converted to a string and used for both the Zid and the Snuid; SnId is cast to
        // Snid.
        ServiceSession serviceSession = new ServiceSession( userKey, new Zid(Convert.ToString(localSession.Zid)), (Snid)localSession.SnId, new Snuid( Convert.ToString( localSession.Zid ) ) );
        // A player id is set only when the legacy session carries one.
        if( localSession.PlayerId != null )
            serviceSession.SetPlayerId( new Pid( localSession.PlayerId ) );
		DateTime expires;
		// If Expires is null or cannot be parsed, TryParse leaves expires at DateTime.MinValue,
		// and that value is still passed to SetToken.
		DateTime.TryParse(localSession.Expires, out expires);
        serviceSession.SetToken( localSession.SessionToken, expires );

        IServicesCommonPackage servicesCommonPackage = DRAVALINPackageManager.ServicesCommon;
        // Only the main ServicesCommon client receives the session; the app-auth client is not
        // touched here.
        servicesCommonPackage.Client.SetSession( serviceSession );

        // Handlers run with the new session already set on the client.
        RaiseServicePackageAuthenticate( serviceSession, autoFlag );
    }
}
