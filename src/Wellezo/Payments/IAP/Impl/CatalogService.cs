/*
 * Downloads a product catalog with HTTP GET, checks its HMAC-SHA256 digest against a shared key,
 * and turns its entries into CatalogProduct values. FetchProducts starts the download through
 * FetchCatalogAndRetry. That method either hands CreateRequestAndSend to a RetryHelper configured
 * from InAppPurchaseSettings, or runs its own loop that resends only after timeouts. An
 * unsuccessful web result becomes a RequestFailed result. Otherwise the response text goes to
 * ParseProducts, which validates the JSON step by step and returns either products with their
 * generation time or a specific error. Every failure path also reports through logService, wrapped
 * in ServiceUtils.IgnoreErrors.
 */
using System;
using Wellezo.Core.Net;
using UnityEngine;
using Wellezo.Core.Tasks;
using System.Collections.Generic;
using Wellezo.Core.JsonUtil;
using Wellezo.Core.Util;
using System.Text;
using mset = Wellezo.Core;
using Wellezo.Core.ZLogger;
using System.Threading.Tasks;
using Wellezo.Dravalin.Services.Common;
using Wellezo.Dravalin.Services.Log;

namespace Wellezo.Payments.IAP.Impl
{
    public class CatalogService : CatalogServiceBase 
    {
        /// <summary>
        /// Counts resends after the first attempt in the timeout-only loop. With 3, consecutive
        /// timeouts lead to at most four sends: retryCount 0, 1, 2 and 3.
        /// </summary>
        private const int MaxRetries = 3;
        private readonly IWebClient webClient;
        private readonly ILogService logService;
        private readonly InAppPurchaseSettings inAppPurchaseSettings;
        /// <summary>
        /// The url, timeout and shared key are read by every request and by the digest check, and
        /// they also appear in log entries.
        /// </summary>
        private string url;
        private TimeSpan timeout;
        private string sharedKey;
 
        /// <summary>
        /// Only stores its dependencies; no request is made until FetchProducts is called.
        /// </summary>
        public CatalogService(IWebClient webClient, string url, TimeSpan timeout, string sharedKey, ILogService logService
            , InAppPurchaseSettings inAppPurchaseSettings)
        {
            this.webClient = webClient;
            this.url = url;
            this.timeout = timeout;
            this.sharedKey = sharedKey;
            this.logService = logService;
            this.inAppPurchaseSettings = inAppPurchaseSettings;
        }

        #region CatalogServiceBase implementation
        public override Task<FetchCatalogProductsResult> FetchProducts()
        {
            // The continuation maps a web result to a catalog result. An unsuccessful result
            // becomes RequestFailed and carries its ErrorInfo; a successful one is parsed.
            return FetchCatalogAndRetry().CallbackOrLogErrors(Log<CatalogService>.Instance, "FetchProducts", 
                fetchTask =>
                {
                    if (!fetchTask.Result.IsSuccessful)
                    {
                        ServiceUtils.IgnoreErrors(logService.Log("warn"
                            , new Dictionary<string, string>()
                            {
                                { "code", "s3_catalog_failure" },
                                { "message", "s3_request_failed" },
                                { "result", fetchTask.Result.ToString() },
                                { "url", url }
                            }));
                        return new FetchCatalogProductsResult(
                            FetchCatalogProductsError.RequestFailed, "Web request error.",
                            (ErrorInfo)fetchTask.Result.ErrorInfo);
                    }
                    // A null Response leaves the text null, which ParseProducts reports as
                    // EmptyResponse rather than throwing here.
                    string strResponse = null;
                    if (fetchTask.Result.Response != null)
                    {
                        strResponse = fetchTask.Result.Response.Text;
                    }
                    return ParseProducts(strResponse, fetchTask.Result);
                });
        }

        /// <summary>
        /// The checks run in a fixed order: empty text, JSON that is not an object, a missing
        /// "catalog", and a digest mismatch. Each one returns early with its own error. After those
        /// checks, a bad entry is logged and skipped rather than failing the whole catalog. The
        /// result argument may be null when called through the one-argument base overload, and then
        /// the raw text is logged instead.
        /// </summary>
        public override FetchCatalogProductsResult ParseProducts(string strResponse, Wellezo.Core.Net.WebResult result)
        {
            if (String.IsNullOrEmpty(strResponse))
            {
                ServiceUtils.IgnoreErrors(logService.Log("warn"
                    , new Dictionary<string, string>()
                    {
                        { "code", "s3_catalog_failure" },
                        { "message", "s3_response_null_or_empty" },
                        { "result", result == null ? strResponse : result.ToString() },
                        { "url", url }
                    }));
                return new FetchCatalogProductsResult(FetchCatalogProductsError.EmptyResponse, null);
            }
            
            // The "as" cast yields null when the top-level JSON is an array or a scalar instead of
            // an object, which also lands in InvalidResponse.
            Dictionary<string, object> json = Json.Deserialize(strResponse) as Dictionary<string, object>;
            if (json == null)
            {
                ServiceUtils.IgnoreErrors(logService.Log("warn"
                    , new Dictionary<string, string>()
                    {
                        { "code", "s3_catalog_failure" },
                        { "message", "s3_catalog_invalid" },
                        { "result", result == null ? strResponse : result.ToString() },
                        { "url", url }
                    }));
                return new FetchCatalogProductsResult(FetchCatalogProductsError.InvalidResponse, null);
            }
            
            List<CatalogProduct> productList = new List<CatalogProduct>();
            
            //extract digest and compare it with sharedKey
            string digest = json.GetString("digest");
            
            //Extract timestamp and convert it to datetime
            long? generatedTimestampMs = json.GetNullableLong("generatedTimestamp");
            // The generatedTimestamp field holds milliseconds, so it is divided by 1000.0 to pass
            // seconds with a fraction: 1500 becomes 1.5. When the field is missing, the local
            // current time is used instead.
            DateTime generatedDateTime = (generatedTimestampMs != null) ? TimeUtil.TimestampToDateTime(generatedTimestampMs.Value / 1000.0) : System.DateTime.Now;
            
            // The digest is checked against this parsed list after it has been serialized again,
            // not against the raw response text.
            List<object> catalogJson = json.GetListOrDefault("catalog");//to compute catalog hash
            
            if (catalogJson == null)
            {
                Log<CatalogService>.Error ("Catalog cannot be null.  strResponse = {0}", strResponse);
                ServiceUtils.IgnoreErrors(logService.Log("error"
                    , new Dictionary<string, string>()
                    {
                        { "code", "s3_catalog_failure" },
                        { "message", "s3_catalog_empty" },
                        { "result", result == null ? strResponse : result.ToString() },
                        { "url", url }
                    }));
                return new FetchCatalogProductsResult(FetchCatalogProductsError.EmptyResponse);
            }
            
            // A match therefore needs the server's digest to cover this exact serialized form of
            // the catalog array.
            string catalogString = Json.Serialize(catalogJson);

            // A missing digest leaves digest null, which never equals the computed hex string, so
            // it ends in InvalidDigest.
            if (!this.VerifyCatalog(catalogString, digest, sharedKey)) {
                Log<CatalogService>.Error ("Invalid catalog digest. Check client shared key in settings.  Catalog string = {0}", catalogString);
                ServiceUtils.IgnoreErrors(logService.Log("error"
                    , new Dictionary<string, string>()
                    {
                        { "code", "s3_catalog_failure" },
                        { "message", "s3_catalog_invalid_digest" },
                        { "catalog_string", catalogString },
                    }));
                return new FetchCatalogProductsResult(FetchCatalogProductsError.InvalidDigest, null);
            }
            
            //extract product details
            foreach (var res in catalogJson)
            {
                // Entries that are not JSON objects are logged with the whole catalog string and
                // skipped.
                Dictionary<string, object> itemInfo = res as Dictionary<string, object>;
                if (itemInfo == null)  
                {
                    Log<CatalogService>.Error ("Could not cast object to Dictionary<string, object>. {0}", catalogString);
                    ServiceUtils.IgnoreErrors(logService.Log("error"
                        , new Dictionary<string, string>()
                        {
                            { "code", "s3_catalog_failure" },
                            { "message", "s3_catalog_object_not_dictionary" },
                            { "catalog_string", catalogString }
                        }));
                    continue; 
                }
                
                CatalogProduct product = new CatalogProduct();
                product.Id = itemInfo.GetString("id");
                product.Name = itemInfo.GetString("name");
                product.UsdAmount = itemInfo.GetDecimal("usd_amount");
                product.GameSkuId = itemInfo.GetInt("game_sku_id");
                product.Category = itemInfo.GetString("category");
                product.ImageUrl = itemInfo.GetString("icon_url");
                product.ProductId = itemInfo.GetString("product_id");
                product.Priority = itemInfo.GetInt("priority");
                product.Tags = itemInfo.GetListOrDefault<string>("tags");
                product.Metadata = itemInfo.GetDictionaryOrDefault("metadata");
                
                // Populate core adjustments.
                product.Adjustments = new Dictionary<string, long>();
                var coreAdjustments = itemInfo.GetDictionaryOrDefault("adjustments");
                Action<string, long> appendToAdjustments = (key, value) => { product.Adjustments.Add(key, value); };
                coreAdjustments.SafeForEach(appendToAdjustments);
                
                // Products failing IsValid are logged with their Id and dropped; the remaining
                // entries are still processed.
                if (product.IsValid())
                {
                    productList.Add(product);
                }
                else
                {
                    Log<CatalogService>.Error("CatalogProduct is not valid. Id={0}, CatalogString={1}", product.Id, catalogString);
                    ServiceUtils.IgnoreErrors(logService.Log("error"
                        , new Dictionary<string, string>()
                        {
                            { "code", "s3_catalog_failure" },
                            { "message", "s3_catalog_product_invalid" },
                            { "product_id", product.Id },
                            { "catalog_string", catalogString },
                        }));
                }
            }

            // NoProducts means the catalog array was present and verified, but no entry survived;
            // this includes an empty array.
            if (productList.Count == 0)
            {
                return new FetchCatalogProductsResult(FetchCatalogProductsError.NoProducts);
            }
            
            return new FetchCatalogProductsResult(productList, generatedDateTime);
        }

        #endregion

        /// <summary>
        /// Chooses the retry strategy from settings. IndefiniteRetriesWithDelay delegates to
        /// RetryHelper with the configured count, delays, multiplier and dispatcher; any other
        /// state uses the timeout-only loop, whose outcome is exposed through a
        /// TaskCompletionSource.
        /// </summary>
        private Task<Wellezo.Core.Net.WebResult> FetchCatalogAndRetry()
        {
            if (this.inAppPurchaseSettings.CatalogRetryHelperState == CatalogRetryHelper.IndefiniteRetriesWithDelay)
            {
                var retryHelper = new RetryHelper<Wellezo.Core.Net.WebResult>(
                    this.CreateRequestAndSend,
                    this.inAppPurchaseSettings.CatalogMaxRetries, 
                    this.inAppPurchaseSettings.CatalogRetryInitialDelay, 
                    this.inAppPurchaseSettings.CatalogRetryIntervalMultiplier, 
                    this.inAppPurchaseSettings.CatalogMaxRetryDelay, 
                    null, 
                    this.inAppPurchaseSettings.ThreadDispatcher);
                return retryHelper.RunTask();
            }
            else
            {
                TaskCompletionSource<Wellezo.Core.Net.WebResult> tcs = new TaskCompletionSource<Wellezo.Core.Net.WebResult>();
                // Starts the loop at retryCount 0, which marks the first send.
                this.FetchCatalogAndRetry(tcs, 0);
                return tcs.Task;
            }
        }

        /// <summary>
        /// Each call sends one new request. The callback either recurses after a timeout or
        /// completes the shared source with the result. If timeouts occur on sends 0, 1 and 2 and a
        /// response arrives on send 3, that response is set; if send 3 also times out, its timeout
        /// result is set.
        /// </summary>
        private void FetchCatalogAndRetry(TaskCompletionSource<Wellezo.Core.Net.WebResult> fetchCompletionSource, int retryCount)
        {
            IWebRequest request = webClient.CreateRequest(WebMethod.Get, url, null);
            request.TimeoutTimeSpan = timeout;
            
            request.Send().CallbackOrLogErrors<Wellezo.Core.Net.WebResult, Wellezo.Core.Net.WebResult>(Log<CatalogService>.Instance, "FetchCatalogAndRetry"
                , sendTask =>
                    {
                        // Only WebError.Timeout triggers a resend; successes and other errors go
                        // straight to the caller. ErrorInfo is checked for null first, so
                        // successful results are not dereferenced.
                        if (retryCount < CatalogService.MaxRetries && sendTask.Result.ErrorInfo != null && sendTask.Result.ErrorInfo.Error.ErrorType == WebError.Timeout)
                        {
                            this.FetchCatalogAndRetry(fetchCompletionSource, retryCount + 1);
                        }
                        else
                        {
                            fetchCompletionSource.SetResult(sendTask.Result);
                        }
                        // This value only completes the callback task; callers observe the outcome
                        // through fetchCompletionSource.
                        return sendTask.Result;
                    }).ContinueWith(callbackTask =>
                    {
                        // Without this continuation, a faulted or canceled callback would leave
                        // the caller's task pending forever. The Try forms are used because
                        // SetResult may already have completed the source.
                        if (callbackTask.IsFaulted)
                        {
                            fetchCompletionSource.TrySetException(callbackTask.Exception.InnerExceptions);
                        }
                        else if (callbackTask.IsCanceled)
                        {
                            fetchCompletionSource.TrySetCanceled();
                        }
                    });
        }
        
        /// <summary>
        /// Performs one send with no retry logic of its own, so RetryHelper gets a fresh request on
        /// each attempt.
        /// </summary>
        private Task<WebResult> CreateRequestAndSend()
        {
            IWebRequest request = webClient.CreateRequest(WebMethod.Get, url, null);
            request.TimeoutTimeSpan = timeout;
            
            return request.Send();
        }

        /// <summary>
        /// Computes HMAC-SHA256 over the UTF-8 data, keyed with the UTF-8 key. BitConverter formats
        /// the bytes as "AB-CD-…", so the dashes are removed to give 64 hex characters. The
        /// comparison ignores case, so lower- and upper-case digests both match. On a mismatch,
        /// both digests are logged and false is returned.
        /// </summary>
        private bool VerifyCatalog(string data, string digest, string key)
        {
            byte[] dataBytes = Encoding.UTF8.GetBytes(data);
            byte[] keyBytes = Encoding.UTF8.GetBytes(key);
            byte[] hashBytes = CryptoUtil.ComputeHMACSHA256Hash(keyBytes, dataBytes);
            string calculated = BitConverter.ToString(hashBytes).Replace("-", string.Empty);
            
            if (calculated.Equals(digest, StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
            
            ServiceUtils.IgnoreErrors(logService.Log("warn"
                , new Dictionary<string, string>()
                {
                    { "code", "s3_catalog_verification_failed" },
                    { "message", "s3_catalog_verification_failed" },
                    { "digest", digest },
                    { "computed_digest", calculated }
                }));
            
            return false;

        }
    }
}
