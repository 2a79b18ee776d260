/*
 * Holds the in-app purchase configuration: app and region identity, store choice, the cached
 * catalog location, and the delays, multipliers and retry counts used for store start-up, catalog
 * fetches and transactions. Instances come from the nested Builder, whose field defaults pass into
 * the private fields through SetValues. Builder(InAppPurchaseSettings) copies an existing
 * instance, so a caller can change a few values and Build again. Store, ActiveStoreName,
 * CatalogUrl and CatalogFile are not stored but recomputed on every read from IsPlayTest,
 * AndroidStoreOverride, WellezoAppId and DeviceInfo. The serialization callbacks do nothing.
 */
using System;
using System.IO;
using Wellezo.Core.UnityUtil;
using Wellezo.Core.Util;
using UnityEngine;

namespace Wellezo.Payments.IAP
{
#pragma warning disable 0414
    
    [Serializable]
    public class InAppPurchaseSettings : ISerializationCallbackReceiver
    {
        private Environment contentEnvironment;

        private Environment environment;

        private string clientSharedKey;

        [System.Obsolete("This variable is no longer used")]
        public string GameCode;

        private string gameVersion;

        private string googlePublicKey;

        private string developerNamespace;

        private string wellezoAppId;

        private string country;

        private string region;

        private bool isPlayTest;

        private string locale;

        private string currency;

        /// <summary>
        /// Null means no override, and Store then falls back to the device platform; IsPlayTest
        /// still takes precedence over any value here.
        /// </summary>
        private AndroidStore? androidStoreOverride;

        /// <summary>
        /// Full path of the cached catalog file, not a directory; the default Builder puts it under
        /// Application.persistentDataPath.
        /// </summary>
        private string cachedCatalogFilePath;

        /// <summary>
        /// Defaults to "IAPCatalogCache" in the Builder.
        /// </summary>
        private string cachedCatalogPreferencesKey;

        [Obsolete("This variable is no longer used")]
        public int LogBatchSize = 5;

        [Obsolete("This variable is no longer used")]
        public TimeSpan LogFlushTimer = TimeSpan.FromSeconds(15);

        [Obsolete("This variable is no longer used")]
        public bool LogBatchMode;

        /// <summary>
        /// Placeholders are app id, then "&lt;os&gt;-&lt;store&gt;", then form factor, for example
        /// "catalog/{app}/android-google_play-phone.json" after lowercasing. A setting: the game's
        /// server points it at its own catalogue.
        /// </summary>
        public static string CatalogUrlFormat = "https://catalog-assets.example/catalog/{0}/{1}-{2}.json";
        /// <summary>
        /// Arguments are OS, store name and form factor joined by hyphens, with no app id and no
        /// extension; CatalogFile lowercases the result, for example "android-google_play-phone".
        /// </summary>
        private const string CatalogFileFormat = "{0}-{1}-{2}";
        /// <summary>
        /// Replaces CatalogUrlFormat in CatalogUrl when IsPlayTest is true; unlike CatalogUrlFormat
        /// it is a constant and cannot be changed at runtime.
        /// </summary>
        private const string TestCatalogUrlFormat = "https://test-catalog-assets.example/catalog/{0}/{1}-{2}.json";

        /// <summary>
        /// Like storeFetchProductsTimeout, this has only a getter below, so it can be set only
        /// through a Builder.
        /// </summary>
        private TimeSpan storeInitTimeout;

        private TimeSpan storeFetchProductsTimeout;

        private TimeSpan catalogRetryInitialDelay;

        private double catalogRetryIntervalMultiplier;

        private int catalogMaxRetries;

        private TimeSpan catalogMaxRetryDelay;

        private TimeSpan catalogTimeout;

        private TimeSpan storeCatalogRetryInitialDelay;

        private double storeCatalogRetryIntervalMultiplier;

        private int storeCatalogMaxRetries;

        private TimeSpan storeCatalogMaxRetryDelay;

        private TimeSpan storeCatalogTimeout;

        private TimeSpan storeInitRetryInitialDelay;

        private double storeInitRetryIntervalMultiplier;

        private TimeSpan storeInitMaxRetryDelay;

        private TimeSpan refreshCatalogDelay;

        private TimeSpan transactionRetryInitialDelay;

        private TimeSpan transactionRetryInterval;

        private int transactionMaxRetries;

        /// <summary>
        /// Neither SetValues nor either Builder constructor copies this field. Each new instance
        /// therefore starts at IndefiniteRetriesWithDelay, and a value set here is lost when
        /// settings are rebuilt through a Builder.
        /// </summary>
        [System.Obsolete("The CatalogRetryHelperState property is deprecated.  While currently still functional, the capability to change the behavior to something other than retries with delay will be removed in the future.")]
        public CatalogRetryHelper CatalogRetryHelperState = CatalogRetryHelper.IndefiniteRetriesWithDelay;

        /// <summary>
        /// Equivalent to building from a default Builder, so it picks up every Builder default,
        /// including the cache path under Application.persistentDataPath.
        /// </summary>
        [System.Obsolete("Use this class' Builder.")]
        public InAppPurchaseSettings()
            : this(new InAppPurchaseSettings.Builder())
        {
        }

        /// <summary>
        /// Reached only through Build and the parameterless constructor; all field values come from
        /// the Builder.
        /// </summary>
        private InAppPurchaseSettings(InAppPurchaseSettings.Builder builder)
        {
            this.SetValues(builder);
        }

        [System.Obsolete("Please use PackageInfo's version number instead.")]
        internal string ApiVersion = "3.0.0";

        public Environment ContentEnvironment
        {
            get { return this.contentEnvironment; }
            set { this.contentEnvironment = value; }
        }

        public Environment Environment
        {
            get { return this.environment; }
            set { this.environment = value; }
        }

        public string ClientSharedKey
        {
            get { return this.clientSharedKey; }
            set { this.clientSharedKey = value; }
        }

        /// <summary>
        /// The getter always returns the same fixed name, and the setter discards its value.
        /// </summary>
        [Obsolete("This property is no longer used because, as the only valid name for the game object is PluginCallbackBridge.")]
        public string CallbackGameObjectName
        {
            get { return "PluginCallbackBridge"; }
            set { }
        }

        public string GameVersion
        {
            get { return this.gameVersion; }
            set { this.gameVersion = value; }
        }

        public string GooglePublicKey
        {
            get { return this.googlePublicKey; }
            set { this.googlePublicKey = value; }
        }

        public string DeveloperNamespace
        {
            get { return this.developerNamespace; }
            set { this.developerNamespace = value; }
        }

        public string WellezoAppId
        {
            get { return this.wellezoAppId; }
            set { this.wellezoAppId = value; }
        }

        public string Country
        {
            get { return this.country;  }
            set { this.country = value; }
        }

        public string Region
        {
            get { return this.region;  }
            set { this.region = value; }
        }

        public bool IsPlayTest
        {
            get { return this.isPlayTest;  }
            set { this.isPlayTest = value; }
        }

        public String Locale
        {
            get { return locale; }
            set { locale = value; }
        }

        public String Currency
        {
            get { return currency; }
            set { currency = value; }
        }

        public AndroidStore? AndroidStoreOverride
        {
            get { return androidStoreOverride; }
            set { androidStoreOverride = value; }
        }

        public string CachedCatalogFilePath
        {
            get { return cachedCatalogFilePath; }
            set { cachedCatalogFilePath = value; }
        }

        public string CachedCatalogPreferencesKey
        {
            get { return cachedCatalogPreferencesKey; }
            set { cachedCatalogPreferencesKey = value; }
        }

        /// <summary>
        /// Chooses the store by priority. IsPlayTest gives Simulator whatever the override says;
        /// otherwise an override of GooglePlay or Amazon wins; otherwise an Amazon device gives
        /// Amazon and every other platform gives GooglePlay. For example, with IsPlayTest false, an
        /// Amazon override gives Amazon on any device, while a null override on a non-Amazon device
        /// gives GooglePlay. An override value other than the two handled cases falls through to
        /// the platform check.
        /// </summary>
        internal Store Store
        {
            get
            {
                if (this.IsPlayTest)
                {
                    return Store.Simulator;
                }

                if (this.AndroidStoreOverride.HasValue)
                {
                    switch (this.AndroidStoreOverride.Value)
                    {
                        case AndroidStore.GooglePlay:
                            return Store.GooglePlay;
                        case AndroidStore.Amazon:
                            return Store.Amazon;
                    }
                }

                if (DeviceInfo.Platform == Platform.Amazon)
                {
                    return Store.Amazon;
                }
                else
                {
                    return Store.GooglePlay;
                }
            }
        }

        /// <summary>
        /// Maps the chosen store to the lowercase token placed in CatalogUrl and CatalogFile; a
        /// store without a case throws NotImplementedException, which then escapes from both of
        /// those properties.
        /// </summary>
        internal string ActiveStoreName
        {
            get
            {
                switch (this.Store)
                {
                    case Store.Apple: return "apple";
                    case Store.GooglePlay: return "google_play";
                    case Store.Amazon: return "amazon";
                    case Store.Microsoft: return "microsoft";
                    case Store.Facebook: return "facebook";
                    case Store.Simulator: return "simulator";
                    default: throw new System.NotImplementedException();
                }
            }
        }

        /// <summary>
        /// Returns the platform enum's name as is; lowercasing happens in CatalogUrl and
        /// CatalogFile, not here.
        /// </summary>
        internal String GetOS()
        {
            // The catalog URL should display "android" instead of "amazon"
            return (DeviceInfo.Platform == Platform.Amazon ? "android" : DeviceInfo.Platform.ToString());
        }

        /// <summary>
        /// Builds the catalog address afresh on every read, so it follows later changes to
        /// IsPlayTest, AndroidStoreOverride and WellezoAppId. For example, take app id "Demo", a
        /// platform named Android, no override and a form factor named Phone. The arguments are
        /// "Demo", "Android-google_play" and Phone, and lowercasing gives
        /// ".../catalog/demo/android-google_play-phone.json". A null WellezoAppId is formatted as
        /// an empty string, leaving an empty path segment.
        /// </summary>
        internal string CatalogUrl
        {
            get
            {
                string OS = GetOS();
                string storeName = this.ActiveStoreName;

                string formatToUse = CatalogUrlFormat;
                if (IsPlayTest)
                {
                    formatToUse = TestCatalogUrlFormat;
                }

                // The middle placeholder receives OS and store name joined with a hyphen, so only
                // three arguments are supplied; a format string that references a fourth
                // placeholder throws FormatException.
                string url = string.Format(formatToUse, this.WellezoAppId, OS + "-" + storeName, DeviceInfo.FormFactor);
                // Lowercases the entire URL, including the app id and any host or path text in the
                // format, so mixed-case values are never sent as typed.
                url = url.ToLower();
                return url;
            }
        }

        /// <summary>
        /// Uses the same OS, store and form factor tokens as CatalogUrl, but without the app id;
        /// IsPlayTest changes it only through the store name, which becomes "simulator".
        /// </summary>
        public string CatalogFile
        {
            get 
            {
                string OS = this.GetOS();
                string storeName = this.ActiveStoreName;
                return string.Format(CatalogFileFormat, OS, storeName, DeviceInfo.FormFactor).ToLower();
            }
        }

        /// <summary>
        /// Set only from the Builder, where it defaults to null.
        /// </summary>
        public ThreadDispatcherBase ThreadDispatcher { get; private set; }

        /// <summary>
        /// Read-only here; changing either timeout means building new settings through a Builder.
        /// </summary>
        public TimeSpan StoreInitTimeout { get { return storeInitTimeout; } }
        public TimeSpan StoreFetchProductsTimeout { get { return storeFetchProductsTimeout; } }

        public TimeSpan CatalogRetryInitialDelay
        {
            get { return this.catalogRetryInitialDelay; }
            set { this.catalogRetryInitialDelay = value; }
        }

        public double CatalogRetryIntervalMultiplier
        {
            get { return this.catalogRetryIntervalMultiplier; }
            set { this.catalogRetryIntervalMultiplier = value; }
        }

        public int CatalogMaxRetries
        {
            get { return this.catalogMaxRetries; }
            set { this.catalogMaxRetries = value; }
        }

        public TimeSpan CatalogMaxRetryDelay
        {
            get { return this.catalogMaxRetryDelay; }
            set { this.catalogMaxRetryDelay = value; }
        }

        public TimeSpan CatalogTimeout
        {
            get { return this.catalogTimeout; }
            set { this.catalogTimeout = value; }
        }

        public TimeSpan StoreCatalogRetryInitialDelay
        {
            get { return this.storeCatalogRetryInitialDelay; }
            set { this.storeCatalogRetryInitialDelay = value; }
        }

        public double StoreCatalogRetryIntervalMultiplier
        {
            get { return this.storeCatalogRetryIntervalMultiplier; }
            set { this.storeCatalogRetryIntervalMultiplier = value; }
        }

        public int StoreCatalogMaxRetries
        {
            get { return this.storeCatalogMaxRetries; }
            set { this.storeCatalogMaxRetries = value; }
        }

        public TimeSpan StoreCatalogMaxRetryDelay
        {
            get { return this.storeCatalogMaxRetryDelay; }
            set { this.storeCatalogMaxRetryDelay = value; }
        }

        public TimeSpan StoreCatalogTimeout
        {
            get { return this.storeCatalogTimeout; }
            set { this.storeCatalogTimeout = value; }
        }

        public TimeSpan StoreInitRetryInitialDelay
        {
            get { return this.storeInitRetryInitialDelay; }
            set { this.storeInitRetryInitialDelay = value; }
        }

        public double StoreInitRetryIntervalMultiplier
        {
            get { return this.storeInitRetryIntervalMultiplier; }
            set { this.storeInitRetryIntervalMultiplier = value; }
        }

        public TimeSpan StoreInitMaxRetryDelay
        {
            get { return this.storeInitMaxRetryDelay; }
            set { this.storeInitMaxRetryDelay = value; }
        }

        public TimeSpan RefreshCatalogDelay
        {
            get { return this.refreshCatalogDelay; }
            set { this.refreshCatalogDelay = value; }
        }

        public TimeSpan TransactionRetryInitialDelay
        {
            get { return this.transactionRetryInitialDelay; }
            set { this.transactionRetryInitialDelay = value; }
        }

        public TimeSpan TransactionRetryInterval
        {
            get { return this.transactionRetryInterval; }
            set { this.transactionRetryInterval = value; }
        }

        public int TransactionMaxRetries
        {
            get { return this.transactionMaxRetries; }
            set { this.transactionMaxRetries = value; }
        }

        /// <summary>
        /// Copies every Builder field into this instance, so later edits to the Builder do not
        /// alter it, although ThreadDispatcher still refers to the same object. Obsolete public
        /// fields such as GameCode and the Log fields are not part of the Builder and keep their
        /// defaults.
        /// </summary>
        private void SetValues(InAppPurchaseSettings.Builder newSettings)
        {
            this.contentEnvironment = newSettings.ContentEnvironment;
            this.environment = newSettings.Environment;
            this.clientSharedKey = newSettings.ClientSharedKey;
            this.gameVersion = newSettings.GameVersion;
            this.googlePublicKey = newSettings.GooglePublicKey;
            this.developerNamespace = newSettings.DeveloperNamespace;
            this.wellezoAppId = newSettings.WellezoAppId;
            this.country = newSettings.Country;
            this.region = newSettings.Region;
            this.isPlayTest = newSettings.IsPlayTest;
            this.locale = newSettings.Locale;
            this.currency = newSettings.Currency;
            this.androidStoreOverride = newSettings.AndroidStoreOverride;
            this.cachedCatalogFilePath = newSettings.CachedCatalogFilePath;
            this.cachedCatalogPreferencesKey = newSettings.CachedCatalogPreferencesKey;

            // The timeout and retry values below are not validated, so zero, negative or very
            // large TimeSpans and counts pass through unchanged.
            this.storeInitTimeout = newSettings.StoreInitTimeout;
            this.storeFetchProductsTimeout = newSettings.StoreFetchProductsTimeout;
            this.catalogRetryInitialDelay = newSettings.CatalogRetryInitialDelay;
            this.catalogRetryIntervalMultiplier = newSettings.CatalogRetryIntervalMultiplier;
            this.catalogMaxRetries = newSettings.CatalogMaxRetries;
            this.catalogMaxRetryDelay = newSettings.CatalogMaxRetryDelay;
            this.catalogTimeout = newSettings.CatalogTimeout;
            this.storeCatalogRetryInitialDelay = newSettings.StoreCatalogRetryInitialDelay;
            this.storeCatalogRetryIntervalMultiplier = newSettings.StoreCatalogRetryIntervalMultiplier;
            this.storeCatalogMaxRetries = newSettings.StoreCatalogMaxRetries;
            this.storeCatalogMaxRetryDelay = newSettings.StoreCatalogMaxRetryDelay;
            this.storeCatalogTimeout = newSettings.StoreCatalogTimeout;
            this.storeInitRetryInitialDelay = newSettings.StoreInitRetryInitialDelay;
            this.storeInitRetryIntervalMultiplier = newSettings.StoreInitRetryIntervalMultiplier;
            this.storeInitMaxRetryDelay = newSettings.StoreInitMaxRetryDelay;
            this.refreshCatalogDelay = newSettings.RefreshCatalogDelay;
            this.transactionRetryInitialDelay = newSettings.TransactionRetryInitialDelay;
            this.transactionRetryInterval = newSettings.TransactionRetryInterval;
            this.transactionMaxRetries = newSettings.TransactionMaxRetries;
            this.ThreadDispatcher = newSettings.ThreadDispatcher;
        }

        /// <summary>
        /// Checks only that GameVersion and ClientSharedKey are non-null, so empty strings pass. A
        /// default Builder leaves both null, so settings built without setting them report false.
        /// </summary>
        public bool IsValid()
        {
            return this.GameVersion != null && this.ClientSharedKey != null;
        }

        /// <summary>
        /// Public fields carry the defaults: set the ones needed and call Build, which may be
        /// called repeatedly and gives a separate settings instance each time.
        /// </summary>
        public class Builder
        {
            public string ClientSharedKey = null;
            public string GameVersion = null;
            public string GooglePublicKey = null;
            public string DeveloperNamespace = null;
            public string WellezoAppId = null;
            public string Country = null;
            public string Region = null;
            public bool IsPlayTest = false;
            public AndroidStore? AndroidStoreOverride = null;
            public string CachedCatalogFilePath = null;

            public ThreadDispatcherBase ThreadDispatcher = null;

            public Environment ContentEnvironment = Environment.Production;
            public Environment Environment = Environment.Production;

            public string Locale = "en_US";
            public string Currency = "USD";
            public string CachedCatalogPreferencesKey = "IAPCatalogCache";

            /// <summary>
            /// By default, store start-up waits up to 15 seconds and product fetches up to 10
            /// seconds.
            /// </summary>
            public TimeSpan StoreInitTimeout = TimeSpan.FromSeconds(15);
            public TimeSpan StoreFetchProductsTimeout = TimeSpan.FromSeconds(10);

            /// <summary>
            /// Uses new TimeSpan(hours, minutes, seconds). The catalog defaults are a 1 second
            /// first delay, multiplier 2, 3 retries, a 1 minute delay cap and a 10 second timeout.
            /// </summary>
            public TimeSpan CatalogRetryInitialDelay = new TimeSpan(0, 0, 1);
            public double CatalogRetryIntervalMultiplier = 2;
            public int CatalogMaxRetries = 3;
            public TimeSpan CatalogMaxRetryDelay = new TimeSpan(0, 1, 0);
            public TimeSpan CatalogTimeout = new TimeSpan(0, 0, 10);

            /// <summary>
            /// The store catalog defaults match the catalog ones except the first delay, which is 5
            /// seconds.
            /// </summary>
            public TimeSpan StoreCatalogRetryInitialDelay = new TimeSpan(0, 0, 5);
            public double StoreCatalogRetryIntervalMultiplier = 2;
            public int StoreCatalogMaxRetries = 3;
            public TimeSpan StoreCatalogMaxRetryDelay = new TimeSpan(0, 1, 0);
            public TimeSpan StoreCatalogTimeout = new TimeSpan(0, 0, 10);

            /// <summary>
            /// Store start-up retries begin at 1 second with multiplier 2 and cap at 5 minutes; no
            /// retry count is defined for them here.
            /// </summary>
            public TimeSpan StoreInitRetryInitialDelay = TimeSpan.FromSeconds(1);
            public double StoreInitRetryIntervalMultiplier = 2;
            public TimeSpan StoreInitMaxRetryDelay = TimeSpan.FromMinutes(5);

            public TimeSpan RefreshCatalogDelay = TimeSpan.FromMinutes(5);

            /// <summary>
            /// Transactions wait 60 seconds before the first retry and 60 seconds between retries,
            /// for at most 100 retries.
            /// </summary>
            public TimeSpan TransactionRetryInitialDelay = TimeSpan.FromSeconds(60);
            public TimeSpan TransactionRetryInterval = TimeSpan.FromSeconds(60);
            public int TransactionMaxRetries = 100;

            /// <summary>
            /// The default cache path is persistentDataPath/IAP/cachedCatalog.json, joined with the
            /// platform's separator; the directory is only named here, not created.
            /// </summary>
            public Builder()
            {
                this.CachedCatalogFilePath = Path.Combine (Application.persistentDataPath, "IAP");
                this.CachedCatalogFilePath = Path.Combine (this.CachedCatalogFilePath, "cachedCatalog.json");
            }

            /// <summary>
            /// Starts from an existing instance instead of the defaults, so every setting,
            /// CachedCatalogFilePath included, comes from initialSettings; a null initialSettings
            /// throws NullReferenceException on the first read.
            /// </summary>
            public Builder(InAppPurchaseSettings initialSettings)
            {
                this.ContentEnvironment = initialSettings.ContentEnvironment;
                this.Environment = initialSettings.Environment;

                this.ClientSharedKey = initialSettings.ClientSharedKey;
                this.GameVersion = initialSettings.GameVersion;
                this.GooglePublicKey = initialSettings.GooglePublicKey;
                this.DeveloperNamespace = initialSettings.DeveloperNamespace;
                this.WellezoAppId = initialSettings.WellezoAppId;
                this.Country = initialSettings.Country;
                this.Region = initialSettings.Region;
                this.IsPlayTest = initialSettings.IsPlayTest;
                this.Locale = initialSettings.Locale;
                this.Currency = initialSettings.Currency;
                this.AndroidStoreOverride = initialSettings.AndroidStoreOverride;
                this.CachedCatalogFilePath = initialSettings.CachedCatalogFilePath;
                this.CachedCatalogPreferencesKey = initialSettings.CachedCatalogPreferencesKey;
                this.StoreInitTimeout = initialSettings.StoreInitTimeout;
                this.StoreFetchProductsTimeout = initialSettings.StoreFetchProductsTimeout;
                this.CatalogRetryInitialDelay = initialSettings.CatalogRetryInitialDelay;
                this.CatalogRetryIntervalMultiplier = initialSettings.CatalogRetryIntervalMultiplier;
                this.CatalogMaxRetries = initialSettings.CatalogMaxRetries;
                this.CatalogMaxRetryDelay = initialSettings.CatalogMaxRetryDelay;
                this.CatalogTimeout = initialSettings.CatalogTimeout;
                this.StoreCatalogRetryInitialDelay = initialSettings.StoreCatalogRetryInitialDelay;
                this.StoreCatalogRetryIntervalMultiplier = initialSettings.StoreCatalogRetryIntervalMultiplier;
                this.StoreCatalogMaxRetries = initialSettings.StoreCatalogMaxRetries;
                this.StoreCatalogMaxRetryDelay = initialSettings.StoreCatalogMaxRetryDelay;
                this.StoreCatalogTimeout = initialSettings.StoreCatalogTimeout;
                this.StoreInitRetryInitialDelay = initialSettings.StoreInitRetryInitialDelay;
                this.StoreInitRetryIntervalMultiplier = initialSettings.StoreInitRetryIntervalMultiplier;
                this.StoreInitMaxRetryDelay = initialSettings.StoreInitMaxRetryDelay;
                this.RefreshCatalogDelay = initialSettings.RefreshCatalogDelay;
                this.TransactionRetryInitialDelay = initialSettings.TransactionRetryInitialDelay;
                this.TransactionRetryInterval = initialSettings.TransactionRetryInterval;
                this.TransactionMaxRetries = initialSettings.TransactionMaxRetries;
                this.ThreadDispatcher = initialSettings.ThreadDispatcher;
            }

            public InAppPurchaseSettings Build()
            {
                InAppPurchaseSettings settings = new InAppPurchaseSettings(this);

                return settings;
            }
        }

        /// <summary>
        /// Left empty; the interface requires both callbacks, and no field is adjusted around
        /// serialization.
        /// </summary>
        public void OnBeforeSerialize()
        {
        }

        public void OnAfterDeserialize()
        {
        }
    }
#pragma warning restore 0414
}
