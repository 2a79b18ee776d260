/*
 * Keeps the list of pending purchase requests in memory and mirrors it to one JSON file under the
 * app's persistent data folder. Add and the Delete methods rewrite the whole file after each
 * change, while Clear only empties memory until the next save. Load rebuilds the list from the
 * file, taking each request's item from its stored copy or else from the purchaser's product
 * lookup, and drops failed requests that have expired. Load replaces the in-memory list with what
 * the file holds; if reading throws, the file is deleted and the list starts empty.
 */
using System;
using System.Collections.Generic;
using Wellezo.Payments.IAP;
using Wellezo.Payments.IAP.Impl;
using UnityEngine;
using System.IO;
using Wellezo.Core.JsonUtil;
using Wellezo.Core.Util;
using Wellezo.Core.ZLogger;
using Wellezo.Dravalin.Services.Log;
using System.Linq;
using Wellezo.Dravalin.Services.Common;

namespace Wellezo.Payments.IAP
{
	public class PurchaseRequests
    {
        #region Public Members
        /// <summary>
        /// Newest requests sit at the front because Add inserts at index 0, but
        /// GetLastPurchaseRequest re-sorts this list in place by start time.
        /// </summary>
        public List<PurchaseRequest> data;
        #endregion

        #region Private Members
        private InAppPurchaserBase inAppPurchase;
        private readonly ILogService logService;
        private string path;
        #endregion

        #region Constructors
        public PurchaseRequests(InAppPurchaserBase inAppPurchase, ILogService logService)
        {
            this.inAppPurchase = inAppPurchase;
            this.logService = logService;
            // The path is fixed for the install, so every instance reads and writes the same file.
            path = Path.Combine(Application.persistentDataPath, "purchase_requests.json");
            data = new List<PurchaseRequest>();
        }
        #endregion

        #region API
        public void Add(PurchaseRequest purchaseRequest)
        {
            // Inserting at the front keeps the most recent request first. Saving at once means the
            // request is on disk even if the app stops right after Add.
            data.Insert(0, purchaseRequest);
            Save();
        }

        public void Clear()
        {
            // Only memory is cleared; the file keeps the old requests until the next Save rewrites
            // it.
            data.Clear();
        }
        #endregion

        #region File interaction methods
        /* Save the json-formatted collection in a file. 
             * One file will be used to store all the PurchaseRequests.
             */
        public void Save() 
        {
            // Each request is written under the same keys Load reads back. The purchasable item is
            // embedded only when it is present. The start time is stored as text in the current
            // culture's default format and parsed back with DateTime.TryParse.
            IList<Dictionary<string, object>> list = new List<Dictionary<string, object>>();
            foreach (PurchaseRequest purchaseRequest in data)
            {
                Dictionary<string, object> result = new Dictionary<string, object>();
                result.Add("request_id", purchaseRequest.RequestId);
                result.Add("product_id", purchaseRequest.ProductId);
                result.Add("metadata", purchaseRequest.Metadata);
                result.Add("start_time", purchaseRequest.StartTime.ToString());
                result.Add("failed", purchaseRequest.Failed);
                if(purchaseRequest.PurchasableItem != null)
                {
                    result.Add("purchasable_item", purchaseRequest.PurchasableItem.ToDictionary());
                }

                list.Add(result);
            }
            var json = Json.Serialize(list);

            // A write failure is logged locally and to the log service but not rethrown, so the
            // in-memory list stays current even when the file is stale.
            try
            {
                File.WriteAllText(path, json);
            }
            catch(Exception e)
            {
                Log<PurchaseRequests>.Error(e, "Could not save purchase requests to local storage");
                logService.Log("error", new Dictionary<string, string> {
                    {"code", "purchase_requests_load_failed"},
                    {"exception_type", e.GetType().FullName},
                    {"message", e.Message},
                    {"stacktrace", e.StackTrace},
                    {"path", path}
                }).IgnoreErrors();
            }
        }

        /// <summary>
        /// Removal uses PurchaseRequest.Equals, so the first request with the same RequestId is
        /// removed. The file is rewritten even when nothing matched.
        /// </summary>
        public void Delete(PurchaseRequest purchaseRequest)
        {
            data.Remove(purchaseRequest);
            Save();
        }

        /// <summary>
        /// Only the first match is deleted, and nothing is saved when no request matches.
        /// </summary>
        public void Delete(Predicate<PurchaseRequest> predicate)
        {
            var purchaseRequest = data.Find(predicate);
            if(purchaseRequest != null)
            {
                Delete(purchaseRequest);
            }
        }

        public void DeleteById(string requestId)
        {
            Delete((obj) =>
                {
                    return obj.RequestId == requestId;
                });
        }

        public PurchaseRequest Find(Predicate<PurchaseRequest> predicate)
        {
            return data.Find(predicate);
        }

        public PurchaseRequest FindByProductId(string productId)
        {
            return Find((purchaseRequest) =>
                {
                    return purchaseRequest.ProductId == productId;
                });
        }

        /// <summary>
        /// Sorts the stored list in place by ascending start time and returns the latest request.
        /// After this call, data is ordered oldest first instead of newest first.
        /// </summary>
        public PurchaseRequest GetLastPurchaseRequest() 
        {
            if (data.Count > 0)
            {
                data.Sort((x, y) => x.StartTime.CompareTo(y.StartTime));
                return data[data.Count -1];
            }
            return null;
        }
            
        public PurchaseRequest FindById(string requestId)
        {
            return Find((obj) =>
                {
                    return obj.RequestId == requestId;
                });
        }
        #endregion


        #region Data loading helper methods
        /// <summary>
        /// Prefers the item embedded in the saved request. If that is missing or fails validation,
        /// the product id is looked up in the purchaser's item map. When neither source yields an
        /// item, a warning is logged and null is returned.
        /// </summary>
        private PurchasableItem ParseOrFindPurchasableItem(Dictionary<string, object> itemMap, string productId)
        {
            PurchasableItem purchasableItem = null;
            if (itemMap != null)
            {
                purchasableItem = PurchasableItem.FromDictionary(itemMap);
            }
            if (purchasableItem == null && productId != null)
            {
                inAppPurchase.PurchasableItemsByProductId.TryGetValue(productId, out purchasableItem);
            }
            if (purchasableItem == null)
            {
                logService.Log("warn", new Dictionary<string, string> {
                    {"code", "purchase_requests_load_failed"},
                    {"message", "product_does_not_exist"},
                    {"product_id", productId }
                }).IgnoreErrors();
            }
            return purchasableItem;
        }

        /// <summary>
        /// A start time that is missing or cannot be parsed becomes the current time, which
        /// restarts the request's expiry clock.
        /// </summary>
        private DateTime ParseStartTime(string startTimeStr)
        {
            DateTime startTime;
            if (!DateTime.TryParse(startTimeStr, out startTime))
            {
                logService.Log("warn", new Dictionary<string, string> {
                    {"code", "purchase_requests_load_failed"},
                    {"message", "unable_to_parse_start_time"},
                    {"start_time", startTimeStr },
                }).IgnoreErrors();
                startTime = DateTime.Now;
            }
            return startTime;
        }

        /// <summary>
        /// Malformed JSON yields an empty list instead of throwing. A top-level value that is not
        /// an array gives null from the as-cast, and Load's outer catch then handles it when it
        /// tries to iterate.
        /// </summary>
        private List<object> DeserializeJson(string jsonData)
        {
            List<object> jsonObjects = null;
            try
            {
                jsonObjects = Json.Deserialize(jsonData) as List<object>;
            }
            catch (Exception e)
            {
                Log<PurchaseRequests>.Error(e, "json is malformed: {0}", jsonData);
                logService.Log("error", new Dictionary<string, string> {
                    {"code", "purchase_requests_load_failed"},
                    {"exception_type", e.GetType().FullName},
                    {"message", e.Message},
                    {"stacktrace", e.StackTrace},
                    {"data", jsonData}
                }).IgnoreErrors();        
                jsonObjects = new List<object>();
            }
            return jsonObjects;
        }

        private void LogRequestIsNull(object obj)
        {
            logService.Log("warn", new Dictionary<string, string> {
                {"code", "purchase_requests_load_failed"},
                {"message", "request_obj_null"},
                {"object", obj == null ? null : obj.ToString() }
            }).IgnoreErrors();
        }

        /// <summary>
        /// Receives the whole file contents, not just the entry that was missing its id.
        /// </summary>
        private void LogMalformedRequest(string jsonData)
        {
            logService.Log("warn", new Dictionary<string, string> {
                {"code", "purchase_requests_load_failed"},
                {"message", "malformed_purchase_request"},
                {"payload", jsonData }
            }).IgnoreErrors();        
        }
        #endregion

        /* Read the json-formatted collection in a file and fill up the data list
         */
        public void Load()
        {
            //Load the JSON encoded data and convert it into a List of PurchaseRequests
            try
            {
                // A missing file reads as an empty array, so the first launch loads an empty list
                // without error.
                string json = File.Exists(path) ? File.ReadAllText(path) : "[]";
                var jsonObjects = DeserializeJson(json);

                List<PurchaseRequest> loadedPurchaseRequests = new List<PurchaseRequest>();
                foreach (var jsonObj in jsonObjects)
                {
                    // Entries that are not JSON objects are skipped with a warning instead of
                    // failing the whole load.
                    var pr = jsonObj as Dictionary<string, object>;
                    if (pr == null)
                    {
                        LogRequestIsNull(jsonObj);
                        continue;
                    }
                    var requestId = pr.GetString("request_id");
                    var productId = pr.GetString("product_id");
                    var failed = pr.GetBool("failed");
                    var purchasableItemMap = pr.GetDictionary("purchasable_item", null);
                    var metadata = pr.GetDictionaryOrDefault("metadata");
                    var startTimeStr = pr.GetString("start_time");
                    var purchasableItem = ParseOrFindPurchasableItem(purchasableItemMap, productId);
                    // The request id is the only required field; entries without one are skipped.
                    if (requestId == null)
                    {
                        LogMalformedRequest(json);
                        continue;
                    }

                    PurchaseRequest purchaseRequest = new PurchaseRequest();
                    purchaseRequest.RequestId = requestId;
                    purchaseRequest.ProductId = productId;
                    purchaseRequest.PurchasableItem = purchasableItem;
                    purchaseRequest.Metadata = metadata;
                    purchaseRequest.StartTime = ParseStartTime(startTimeStr);
                    purchaseRequest.Failed = failed;    

                    // When an item was found, its product id replaces the stored one, so the
                    // request matches the current item.
                    if (purchasableItem != null)
                    {
                        purchaseRequest.ProductId = purchasableItem.ProductId;
                    }

                    // Only failed requests expire. For example, a failed request started 11 days
                    // ago is dropped, while a request of the same age that has not failed is kept.
                    if (purchaseRequest.Failed && purchaseRequest.HasExpired())
                    {
                        logService.Log("info", new Dictionary<string, string> {
                            {"code", "purchase_request_expired"},
                            {"message", "request_expired"},
                            {"request_id", purchaseRequest.RequestId }
                        }).IgnoreErrors();
                        continue; // Don't load expired purchase requests
                    }

                    loadedPurchaseRequests.Add(purchaseRequest);
                }
                // The list is swapped in only after every entry is processed. Expired requests
                // dropped above stay in the file until the next Save rewrites it.
                data = loadedPurchaseRequests;
            }
            catch (Exception e)
            {
                // Any exception while reading or parsing is treated as corrupt data: it is logged,
                // the file is removed, and the list starts empty.
                Log<PurchaseRequests>.Error(e, "Could not load PurchaseRequests from local storage. Local data could be corrupted");
                logService.Log("warn", new Dictionary<string, string> {
                    {"code", "purchase_requests_load_failed"},
                    {"message", e.Message},
                    {"stacktrace", e.StackTrace}
                }).IgnoreErrors();
                
                if (File.Exists(path))
                {
                    // Purchase request data is corrupted, delete it.
                    try
                    {
                        File.Delete(path);
                    }
                    catch (Exception ex)
                    {
                        Log<PurchaseRequests>.Error(ex, "Could not delete file {0} from local storage", path);
                    }
                }
                data = new List<PurchaseRequest>();
            }
        }

        public override string ToString()
        {
            return string.Format("[data={0}, path={1}]", data.GetCollectionAsString(), path);
        }
    }
}
