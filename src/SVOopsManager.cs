/*
 * Fetches the "oops" configuration from two sources, a remote file over HTTP and a per-player
 * storage blob, and keeps each as text in its own static string. Both downloads start when
 * experiments are first pulled and again when user blob data is restored, and that restore also
 * brings back the stored targeted version. GetOopsConfiguration prefers the blob text, parses it
 * as a JSON list and picks the highest-versioned entry above the last handled version that passes
 * the platform, whitelist and country filters. A targeted result is returned only when its version
 * equals the stored targeted version.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Legacy.Wellezo.Dravalin;
using Legacy.Wellezo.Dravalin.ZMiniJSON;
using UnityEngine;

public class SVOopsManager : MonoBehaviour, IUserBlobCallbacks2
{
    // -----------------------------------

    #region Logging
    private const string kLogGroup = "SVOopsManager";
    #endregion

    // -----------------------------------

    #region Private Properties

    //declared private to support integration with user blob    
    static private int _targetedOopsVersion = -1;

    #endregion
    
    #region Public Properties

    /// <summary>
    /// Rebuilt on each read from the asset manager's remote path for the required app version, with
    /// "oops" appended.
    /// </summary>
    public static string URL
    {
        get
        {
            string arrVersionPath = SVAssetManager.GetRemoteOopsS3URI(WellezoConstants.AppVersionRequiredByOops);
            return arrVersionPath + "oops";
        }
    }

    #endregion
    
    
    // -----------------------------------

    #region Unity

    public void Start()
    {
        TormeVexNotifications.ExperimentsFirstPulled += this.HandleExperimentsFirstPulled;
    }

    /// <summary>
    /// Unsubscribes so the notification no longer reaches a destroyed component.
    /// </summary>
    public void OnDestroy()
    {
        TormeVexNotifications.ExperimentsFirstPulled -= this.HandleExperimentsFirstPulled;
    }

    /// <summary>
    /// Both coroutines run side by side and write separate fields, so their completion order does
    /// not change which text GetOopsConfiguration prefers.
    /// </summary>
    private void HandleExperimentsFirstPulled()
    {
        StartCoroutine(this.DownloadLatestOops());
        StartCoroutine(this.DownloadOopsBlob());
    }
    
    public static int getTargetedOopsVersion()
    {
      return _targetedOopsVersion;
    }
    
    #endregion

    #region User Blob

    /// <summary>
    /// Registration makes the game manager call RestoreFromBlobData and GetBlobDataToSave;
    /// SVGameManager.Instance must already be set when this component wakes.
    /// </summary>
    public void Awake()
    {
        SVGameManager.Instance.RegisterComponentForUserBlob(this);
    }

    /// <summary>
    /// A missing key keeps the current version. The downloads are started here as well, so they can
    /// run again after the experiments notification has started them.
    /// </summary>
    public void RestoreFromBlobData(Dictionary<string, object> dict)
    {
        //the integration with the user blob supports changes we need to publish at a time where we need the OOPS
        
        _targetedOopsVersion = dict.GetOrDefault("targetedOopsVersion", _targetedOopsVersion);
        StartCoroutine(this.DownloadLatestOops());
        StartCoroutine(this.DownloadOopsBlob());
    }

    /// <summary>
    /// Only the targeted version is persisted; the downloaded texts are fetched again each session.
    /// </summary>
    public BlobSaveDictionary GetBlobDataToSave()
    {
        return new BlobSaveDictionary()
        {
            {"targetedOopsVersion",_targetedOopsVersion},   
        };
    }

    /// <summary>
    /// A player ID of zero ends the coroutine without a request. Otherwise it waits frame by frame
    /// for the storage manager to exist and initialize, then requests only if the runtime setting
    /// OopsCheckForBlob is true, which defaults to false.
    /// </summary>
    private IEnumerator DownloadOopsBlob()
    {
        long playerID = SVGameManager.PlayerID;
        
        // The player has not asyncInit'ed, so we are not ready to process this request yet.
        if (playerID != 0L)
        {
            while (MobileStorageManager.Instance == null || MobileStorageManager.Instance.IsInitialized == false)
            {
                yield return null;
            }
            
            bool checkForOopsBlob = false;
            checkForOopsBlob = SVZRuntime.GetOrDefault("OopsCheckForBlob", checkForOopsBlob);
        
            if (checkForOopsBlob)
            {
                // The result arrives through the callbacks; only the success path sets the blob
                // text.
                MobileStorageManager.Instance.GetBlob(
                    "oops",
                    WellezoConvert.ToStringInvariant(playerID),
                    this.GetOopsSuccessCallback, this.GetOopsFailedCallback);
            }
        }
    }
    

    #endregion
    
    #region Private Methods
    
    private IEnumerator DownloadLatestOops()
    {
        // We should now render OOPS on live as well.
        string oopsURI = URL;

        // A random query value makes each request URL differ, such as "...oops?t=12345", so a
        // cached response is not reused.
        oopsURI += "?t=" + UnityEngine.Random.Range(0, int.MaxValue);
        HTTP.Request request = new HTTP.Request("get", oopsURI);
        request.Send();

        while (!request.isDone)
        {
            yield return null;
        }

        yield return request;

        if (request.response != null)
        {
            // Check for an invalid response.
            if (request.response.status >= 400
                || request.response.Text.StartsWith("<!"))
            {
                oopsText = string.Empty;
                yield break;
            }

            // Decompress the oops file.
            try
            {
                // The decoded bytes are copied one position to the right into an array one byte
                // longer, so 10 decoded bytes fill indexes 1 to 10. Indexes 0 and 1 are then
                // replaced by the two bytes SVBlobIO.Unfold returns for the first decoded byte
                // before the contents are read.
                byte[] decodedResponse = Convert.FromBase64String(request.response.Text);
                SVBlobIO_InMemory blob = new SVBlobIO_InMemory();
                blob.CompressedContents = new byte[decodedResponse.Length + 1];
                Array.Copy(decodedResponse, 0, blob.CompressedContents, 1, decodedResponse.Length);

                byte[] tmp = SVBlobIO.Unfold(blob.CompressedContents[1]);
                blob.CompressedContents[0] = tmp[0];
                blob.CompressedContents[1] = tmp[1];
                oopsText = blob.Contents;
            }
            // The downloaded oops file wasn't compressed
            catch
            {
                // Any exception, such as text that is not valid Base64, makes the raw response
                // text the result.
                oopsText = request.response.Text;
            }

            // If no text was produced, oopsText may still be null. It is forced to empty here so an
            // arrival is still recorded.
            if (oopsText == null)
            {
                oopsText = string.Empty;
            }
        }
        else
        {
            oopsText = string.Empty;
            yield break;
        }
    }

    /// <summary>
    /// True once either text is set, even to empty; both stay null until a download or blob
    /// callback finishes.
    /// </summary>
    public static bool HasOopsConfigurationArrived()
    {
        return oopsText != null || oopsBlobText != null;
    }

    public static SVOopsConfiguration GetOopsConfiguration(string playerId, string country, int lastHandledVersion, bool whitelistEnabled = true)
    {
        // Blob text wins whenever it is non-empty; the remote file text is used otherwise.
        string oopsString = oopsBlobText;

        if (string.IsNullOrEmpty(oopsString))
        {
            oopsString = oopsText;
        }

        if (string.IsNullOrEmpty(oopsString))
        {
            return null;
        }

        // The top level must be a JSON array; any other shape returns null.
        List<object> deserialized = Json.Deserialize(oopsString) as List<object>;
        if (deserialized == null)
        {
            return null;
        }

        SVOopsConfiguration result = null;
        foreach (object item in deserialized)
        {
            Dictionary<string, object> dictionary = item as Dictionary<string, object>;
            if (dictionary == null)
            {
                continue;
            }

            // The entry needs a true "amazon" flag on Amazon devices and a true "android" flag on
            // any other manufacturer, or it is skipped.
            string manufacturer = SVPlugin.GetManufacturer();
            string manufacturerKey = manufacturer == WellezoConstants.Amazon ? "amazon" : "android"; 
            bool platformEnabled = dictionary.GetOrDefault(manufacturerKey, false);

            // Enforce platform first. These OOPS are not without some overhead.
            if (!platformEnabled)
            {
                continue;
            }

            // The whitelist is checked only when whitelistEnabled is true; a missing, empty or
            // non-list whitelist lets the entry through, otherwise the player id must equal one
            // entry's invariant string.
            if (dictionary.ContainsKey("whitelist") && whitelistEnabled)
            {
                List<object> zidList = dictionary["whitelist"] as List<object>;
                if (zidList != null && zidList.Count > 0)
                {
                    bool zidFound = false;
                    foreach (object itemZid in zidList)
                    {
                        string zidString = WellezoConvert.ToStringInvariant(itemZid);
                        if (string.IsNullOrEmpty(zidString))
                        {
                            continue;
                        }

                        if (zidString != playerId)
                        {
                            continue;
                        }

                        zidFound = true;
                        break;
                    }

                    if (!zidFound)
                    {
                        continue;
                    }
                }
            }

            // The country list is always applied, with the same rule: missing or empty passes,
            // otherwise one entry must equal the given country.
            if (dictionary.ContainsKey("countryList"))
            {
                List<object> countryList = dictionary["countryList"] as List<object>;
                if (countryList != null && countryList.Count > 0)
                {
                    bool countryFound = false;
                    foreach (object itemCountry in countryList)
                    {
                        string countryString = WellezoConvert.ToStringInvariant(itemCountry);
                        if (string.IsNullOrEmpty(countryString))
                        {
                            continue;
                        }

                        if (countryString != country)
                        {
                            continue;
                        }

                        countryFound = true;
                        break;
                    }

                    if (!countryFound)
                    {
                        continue;
                    }
                }
            }

            // Look for an OopsConfiguration proto override.
            var eosOverride = GetOopsConfigurationEOSOverride();
            // Do not process beyond this point if this OOPS was already seen.
            SVOopsConfiguration configuration = new SVOopsConfiguration(dictionary, eosOverride);
            if (configuration == null)
            {
                continue;
            }

            // With lastHandledVersion 3 and entries of versions 2, 5 and 4, version 2 is skipped
            // here, 5 is kept, and 4 is skipped by the next check, so 5 is returned. On equal
            // versions the first entry seen is kept.
            if (configuration.Version <= lastHandledVersion)
            {
                continue;
            }

            if (result != null && configuration.Version <= result.Version)
            {
                continue;
            }

            result = configuration;
        }

        // A targeted result is dropped unless its version equals the stored targeted version; with
        // the default of -1 no targeted result is returned.
        if (result != null && result.isTargetedOops == true) {
          int targetedOopsVersion = SVOopsManager.getTargetedOopsVersion();
          if (targetedOopsVersion != result.Version) {
              //we don't have an uninteruptible purchase, last oops seen
              result = null;
          }
        }
        
        return result;
    }

    /// <summary>
    /// Callback for successfully retrieving configuration for an OOPS via the sync flow.
    /// </summary>
    /// <param name="blobDataResponse"></param>
    private void GetOopsSuccessCallback( List<string> targetZids, Dictionary<string, object> blobDataResponse)
    {
        // The casts expect the response to hold an "oops" map of per-id maps. For each id with a
        // "status_code" other than "0.0" and a "data.blob" string, the blob is Base64-decoded,
        // zlib-decompressed and read as UTF-8, and the loop stops at the first one found.
        Dictionary<string, object> blobMapping = (Dictionary<string, object>)blobDataResponse["oops"];
        foreach (string zid in blobMapping.Keys)
        {
            Dictionary<string, object> blob = (Dictionary<string, object>)blobMapping[zid];
            if (blob.ContainsKey("status_code") && WellezoConvert.ToStringInvariant(blob["status_code"]) != "0.0")
            {
                if (blob.ContainsKey("data"))
                {
                    Dictionary<string, object> blobData = (Dictionary<string, object>)blob["data"];
                    if (blobData.ContainsKey("blob"))
                    {
                        byte[] decodedData = Convert.FromBase64String((string)blobData["blob"]);
                        byte[] unZippedData = SVZip.ConvertBytesZlib(decodedData, Ionic.Zlib.CompressionMode.Decompress);
                        oopsBlobText = Encoding.UTF8.GetString(unZippedData, 0, unZippedData.Length);
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// A failure leaves the blob text unchanged, so selection uses the remote file text unless an
    /// earlier blob was received.
    /// </summary>
    private void GetOopsFailedCallback(string statusCode, string statusDetail)
    {
    }

    public static void DeleteOopsBlob()
    {
        // Blob text is emptied before the delete request, so selection falls back to the remote
        // file at once whatever the request's outcome; empty text still counts as arrived.
        oopsBlobText = string.Empty;
        MobileStorageManager.Instance.DeleteBlob("oops", WellezoConvert.ToStringInvariant(SVGameManager.PlayerID), DeleteOopsSuccessCallback, DeleteOopsErrorCallback);
    }

    private void SaveOopsSuccessCallback(List<string> targetZids, Dictionary<string, object> blobData)
    {
    }

    private void SaveOopsErrorCallback(string statusCode, string statusDetail)
    {
    }

    private static void DeleteOopsSuccessCallback(List<string> targetZids, Dictionary<string, object> blobData)
    {
    }

    private static void DeleteOopsErrorCallback(string statusCode, string statusDetail)
    {
    }

    //Overrides  Oops Currency and amount
    private static Dictionary<string, object> GetOopsConfigurationEOSOverride()
    {
        string keyCurrency = "currency";
        string keyAmount = "amount";
        Dictionary<string, object> overrides = new Dictionary<string, object>(0);
        // Returns null when the setting is missing or empty, and an empty map when its JSON is not
        // an object, which the configuration constructor ignores.
        ProtoSetting oopsConfFromEOS = PelneVexDatabase.GetSetting("OopsConfiguration");
        if (oopsConfFromEOS == null || string.IsNullOrEmpty(oopsConfFromEOS.stringValue))
        {
            return null;
        }
        Dictionary<string, object> newOopsConf = Json.Deserialize(oopsConfFromEOS.stringValue) as Dictionary<string, object>;
        if (newOopsConf != null)
        {
            string currency = newOopsConf.GetOrDefault(keyCurrency, string.Empty);
            int amount = newOopsConf.GetOrDefault(keyAmount, 0);
            // Both keys are always added, so a setting without "amount" overrides the amount with
            // 0 and one without "currency" overrides it with an empty string.
            overrides.Add(keyCurrency, currency);
            overrides.Add(keyAmount, amount);

        }
        return overrides;
    }

    #endregion

    #region Private Members

    /// <summary>
    /// Remote file text: null until the download finishes, and empty after an invalid or missing
    /// response.
    /// </summary>
    private static string oopsText;
    /// <summary>
    /// Blob text from the per-player storage blob, set by the success callback and emptied by
    /// DeleteOopsBlob.
    /// </summary>
    private static string oopsBlobText;

    #endregion
}
