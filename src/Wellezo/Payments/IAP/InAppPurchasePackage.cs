/*
 * Builds the in-app purchase stack from the supplied packages and settings and publishes it
 * through the static Instance. The two public constructors differ only in where the log service
 * comes from. Both forward to the private one, which creates the catalog service, purchase
 * service, transaction queue and file catalog serializer, hands them to
 * InAppPurchaser.CreateWithCatalogFromFile, and wraps the resulting purchaser in InAppPurchase.
 * Instance is written at the end of construction and cleared by Dispose, so constructing another
 * package replaces it.
 */
using Wellezo.Core.CustomCoroutines;
using Wellezo.Core.Net;
using Wellezo.Core.Util;
using Wellezo.Payments.IAP.Impl;
using Wellezo.Dravalin.Services.Common;
using Wellezo.Dravalin.Services.Log;
using Wellezo.Dravalin.Services.Track;

namespace Wellezo.Payments.IAP
{
    public class InAppPurchasePackage : InAppPurchasePackageBase, IInAppPurchasePackage
    {
        /// <summary>
        /// Reuses the log package's service, cast to ILogService, for every component built below.
        /// </summary>
        public InAppPurchasePackage(INetPackage netPkg, IServicesCommonPackage commonPkg, ITrackPackage trackPkg, ILogServicePackage logPkg, ServicesSettings servicesSettings, InAppPurchaseSettings settings, IDeviceInfoDetector deviceInfoDetector, PreferencesBase prefs)
            : this(netPkg, commonPkg, trackPkg, (ILogService)logPkg.Service, servicesSettings, settings, deviceInfoDetector, prefs)
        {
        }

        /// <summary>
        /// Builds a fresh LogService from the common package's client and settings and the device
        /// detector, instead of taking one from a log package.
        /// </summary>
        public InAppPurchasePackage(INetPackage netPkg, IServicesCommonPackage commonPkg, ITrackPackage trackPkg, ICoroutinesPackage coPkg, ServicesSettings servicesSettings, InAppPurchaseSettings settings, IDeviceInfoDetector deviceInfoDetector, PreferencesBase prefs)
            : this(netPkg, commonPkg, trackPkg, new LogService(commonPkg.Client, commonPkg.Settings, deviceInfoDetector), servicesSettings, settings, deviceInfoDetector, prefs)
        {
        }

        private InAppPurchasePackage(INetPackage netPkg, IServicesCommonPackage commonPkg, ITrackPackage trackPkg, ILogService logService, ServicesSettings servicesSettings, InAppPurchaseSettings settings, IDeviceInfoDetector deviceInfoDetector, PreferencesBase prefs)
        {
            // Must run first, because every following line reads this.Settings.
            this.Settings = settings;
            // CatalogUrl is evaluated once here, so later changes to IsPlayTest,
            // AndroidStoreOverride or WellezoAppId do not redirect this service.
            var catalogService = new CatalogService(netPkg.WebClient, this.Settings.CatalogUrl, this.Settings.CatalogTimeout, this.Settings.ClientSharedKey, logService, this.Settings);
            var inAppPurchaseService = new InAppPurchaseService(commonPkg.Client, this.Settings, deviceInfoDetector);
            var transactionQueue = new TransactionQueue(settings, logService, trackPkg.Service);
            var catalogSerializer = new FileCatalogSerializer(this.Settings.CachedCatalogFilePath);
            // The same settings object and log service reach the catalog service, queue and
            // purchaser, so they all share one configuration; the serializer is pointed at
            // CachedCatalogFilePath.
            this.InAppPurchaser = Wellezo.Payments.IAP.InAppPurchaser.CreateWithCatalogFromFile(catalogService, inAppPurchaseService, trackPkg.Service, this.Settings, transactionQueue, logService, catalogSerializer, null, commonPkg.Client);
            this.InAppPurchase = new InAppPurchase(this.InAppPurchaser, trackPkg.Service, logService);
            // Assigned only after everything above has succeeded, so a constructor that throws
            // leaves the previous Instance in place.
            InAppPurchasePackage.Instance = this;
        }

        public IInAppPurchase InAppPurchase { get; private set; }

        [System.Obsolete("The instance property is deprecated. Please use the Instance one instead.")]
        public static InAppPurchasePackage instance { get { return InAppPurchasePackage.Instance; } }

        public static InAppPurchasePackage Instance { get; private set; }

        public override InAppPurchaserBase InAppPurchaser { get; protected set; }

        public override InAppPurchaseSettings Settings { get; protected set; }

        /// <summary>
        /// Only clears the static Instance; the purchaser and services built in the constructor are
        /// left as they are.
        /// </summary>
        public override void Dispose()
        {
            InAppPurchasePackage.Instance = null;
        }
    }
}
