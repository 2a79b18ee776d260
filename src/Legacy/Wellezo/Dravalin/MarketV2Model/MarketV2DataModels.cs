/*
 * Turns JSON that is already decoded into dictionaries, lists, strings and numbers into typed
 * result objects for market queries, and builds a range argument for GET queries.
 * ResponseContainer reads a status code and the first error block found at any depth. It passes
 * its data payload to the payload type's own LoadJson through DataModelHelpers. Most result
 * classes walk a list of entries, drop those that fail to load, and append the rest to lists that
 * LoadJson never clears, so a reused instance keeps its earlier results. Nested models such as
 * followers and styles load the same way, one entry at a time.
 */
using UnityEngine;
using System;
using System.Text;
using System.Collections.Generic;
using Legacy.Wellezo.Dravalin;

/// <summary>
/// Everything here is POCO's for various responses to queries.
/// </summary>
namespace Legacy.Wellezo.Dravalin.MarketV2Model
{
   /// <summary>
   /// Wraps one service reply as StatusCode, ErrorData and a Data payload of type T. T must be able
   /// to load itself from decoded JSON and must have a parameterless constructor.
   /// </summary>
   public class ResponseContainer<T> where T : ILoadJson, new()
   {
      public struct ErrorDataInfo
      {
          public string Category;
          public MarketV2ErrorCode Code;
          public string Message;
          public string Detail;
          
          public override string ToString()
          {
              // Joins the four fields with " : ". Code prints as its enum member name, or as the
              // bare number when no member has that value.
              return string.Format("{0} : {1} : {2} : {3}",  Category, Code, Message, Detail);
          }
      }
      
      public string StatusCode;
      public ErrorDataInfo ErrorData;
      public T Data;
      
      /// <summary>
      /// Loads a string JSON object into a response container.
      /// </summary>
      /// <returns>The js.</returns>
      /// <param name="json">Json.</param>
      public static ResponseContainer<T> FromJson(string json)
      {
         // Null or empty text gives null rather than an empty container, so callers must
         // null-check the result.
         if (string.IsNullOrEmpty(json))
         {
            return null;
         }
         
         // JSON whose top level is not an object, such as an array, casts to null here. The
         // overload below then returns null for it.
         Dictionary<string, object> obj = Legacy.Wellezo.Dravalin.ZMiniJSON.Json.Deserialize(json) as Dictionary<string, object>;
         return FromJson(obj);
      }
      
      /// <summary>
      /// Loads a Dictionary JSON object into a response container.
      /// </summary>
      /// <returns>The js.</returns>
      /// <param name="json">Json.</param>
      public static ResponseContainer<T> FromJson(Dictionary<string, object> json)
      {
         if (json == null)
         {
            return null;
         }
         
         ResponseContainer<T> response = new ResponseContainer<T>();
         // A missing status_code leaves StatusCode null.
         response.StatusCode = json.GetOrDefault("status_code", (string)null);
         // ErrorData is a struct, so it is passed by ref to let the search fill the container's
         // own field. When no error block is found, it keeps its default of null strings and code
         // 0.
         UnburyErrorData(json.GetDictionary("error_data"), ref response.ErrorData);
                  
         object dataObj = null;
         // Data stays default(T), which is null for class payloads, when the reply has no data
         // key. A data key that holds null still goes to LoadJsonOrDefault.
         if (json.TryGetValue("data", out dataObj))
         {
            T dataModel;
            DataModelHelpers.LoadJsonOrDefault(dataObj, out dataModel);
            response.Data = dataModel;
         }
         return response;
      }
      
      /// <summary>
      /// Slurps up error data from nested dictionary structures by checking schema.
      /// </summary>
      /// <returns><c>true</c>, if error data was unburied, <c>false</c> otherwise.</returns>
      /// <param name="dictionary">Dictionary.</param>
      /// <param name="errorData">Error data.</param>
      private static bool UnburyErrorData(Dictionary<string, object> dictionary, ref ErrorDataInfo errorData)
      {
          // A null argument ends this branch with false. This includes a value from the parent
          // level that was a list, string or number, because those cast to null.
          if (dictionary == null)
          {
              return false;
          }
          
          // A level counts as an error block only when category, code and message are all present.
          // Detail is optional and stays null when absent.
          if (dictionary.ContainsKey("category") &&
              dictionary.ContainsKey("code") &&
              dictionary.ContainsKey("message"))
          {
              errorData.Category = dictionary.GetOrDefault("category", (string)null);
              // The code is read as a long, with 0 when missing, and narrowed to int before the
              // enum cast.
              errorData.Code = (MarketV2ErrorCode)(int)dictionary.GetOrDefault("code", 0L);
              errorData.Message = dictionary.GetOrDefault("message", (string)null);
              errorData.Detail = dictionary.GetOrDefault("detail", (string)null);
              return true;
          }
          
          // Otherwise the search goes depth-first through each value, and the first nested block
          // that matches wins. The order among sibling keys follows the Dictionary's enumeration.
          foreach (var kvp in dictionary)
          {
              if (UnburyErrorData(kvp.Value as Dictionary<string, object>, ref errorData))
              {
                  return true;
              }
          }
          
          return false;
      }
   }

   #region Various POCO Querying Based Models
   /// <summary>
   /// Given a min/max of any serializable object (as long as it's the same type),
   /// let's us effectively write a range query that we can use in GET requests.
   /// </summary>
   public struct QueryRange : IQueryArg
   {
      public string field;
      public object min;
      public object max;
      
      public QueryRange(string field, object min, object max)
      {
         this.field = field;
         this.min = min;
         this.max = max;
      }
      
      /// <summary>
      /// Example: field "price", min 10 and max 50 give "price,10,50". That text is URL-escaped as
      /// a whole and returned after "range=", so its commas stay inside one parameter value.
      /// </summary>
      public string GetQuery()
      {
         var queryString = new StringBuilder();
         queryString.AppendFormat("{0},{1},{2}",
                                  field,
                                  WellezoConvert.ToStringInvariant(min),
                                  WellezoConvert.ToStringInvariant(max));
         
         var query = new StringBuilder();
         query.AppendFormat("range={0}", UnityEngine.WWW.EscapeURL(WellezoConvert.ToStringInvariant(queryString)));
         return query.ToString();
      }
   }
   
   /// <summary>
   /// Debug accessor for the raw data used in making the query.
   /// </summary>
   public class GenericDataModel : ILoadJson
   {
      public Dictionary<string, object> Data;
      
      /// See <see cref="ZSerializer.ILoadJson.LoadJson"/> for more information.
      public bool LoadJson(object json)
      {
         // Any non-null input reports success, even one that is not a dictionary. In that case
         // Data is null.
         Data = json as Dictionary<string, object>;
         return (json != null);
      }
   }

   /// <summary>
   /// Debug accessor for the raw data used in making the query.
   /// </summary>
   public class StringDataModel : ILoadJson
   {
      public string Data;
      
      /// <see cref="ZSerializer.ILoadJson.LoadJson"/> for more information.
      public bool LoadJson(object obj)
      {
         // Always reports success. Input that is not a string leaves Data null.
         Data = obj as string;
         return true;
      }
   }
   #endregion

   #region Fetch Based Models
   public class FetchMultiPlayerItemsResult : ILoadJson
   {
      /// <summary>
      /// Groups every loaded item by its OwnerId. AllItems holds the same items in load order,
      /// across all entries.
      /// </summary>
      public Dictionary<string, List<MarketDataModel>> PlayerIdToItemsResult = new Dictionary<string, List<MarketDataModel>>();
      public List<MarketDataModel> AllItems = new List<MarketDataModel>(0);
      
      /// <see cref="ZSerializer.ILoadJson.LoadJson"/> for more information.
      public bool LoadJson(object obj)
      {
         List<object> requests = obj as List<object>;
         if (requests == null)
         {
            return false;
         }
         
         foreach (var response in requests)
         {
            Dictionary<string, object> marketResponse = response as Dictionary<string, object>;
            if (marketResponse == null)
            {
               continue;
            }
            
            // The entry's own code, or -1 when the key is missing.
            int status_code = marketResponse.GetOrDefault("code", -1);
            List<object> marketArray = marketResponse.GetList<object>("data");
            // Only an entry with a non-200 code and a non-empty data list is skipped here. An
            // entry with a non-200 code and empty or missing data goes on to
            // FetchPlayerItemsResult, which yields no items for it.
            if (status_code != 200 && marketArray != null && marketArray.Count > 0)
            {
               continue;
            }
            
            FetchPlayerItemsResult fetchResult;
            // Each entry is parsed as a whole FetchPlayerItemsResult, so its code and data rules
            // apply per entry. An entry that fails to load adds nothing.
            if (DataModelHelpers.LoadJsonOrDefault(marketResponse, out fetchResult))
            {
               foreach (var item in fetchResult.Items)
               {
                  if (!PlayerIdToItemsResult.ContainsKey(item.OwnerId))
                  {
                     PlayerIdToItemsResult[item.OwnerId] = new List<MarketDataModel>(0);
                  }
                  PlayerIdToItemsResult[item.OwnerId].Add(item);
                  AllItems.Add(item);
               }
            }
         }
         
         return true;
      }
   }

   public class FetchPlayerItemsResult : ILoadJson
   {
      public List<MarketDataModel> Items = new List<MarketDataModel>(0);
      
      /// <see cref="ZSerializer.ILoadJson.LoadJson"/> for more information.
      public bool LoadJson(object obj)
      {
         Dictionary<string, object> json = obj as Dictionary<string, object>;
         if (json == null)
         {
            return false;
         }
         
         int status_code = json.GetOrDefault("code", -1);
         List<object> dataArray = json.GetList<object>("data");
         // With a code other than 200 and empty or missing data, parsing goes on. A missing data
         // list is then read as empty.
         if (status_code != 200 && dataArray != null && dataArray.Count > 0)
         {
            return false;
         }
         
         // Items that fail to load are dropped without failing the whole result.
         foreach (var jsonItem in dataArray ?? new List<object>(0))
         {
            MarketDataModel item;
            if (DataModelHelpers.LoadJsonOrDefault(jsonItem, out item))
            {
               Items.Add(item);
            }
         }
         
         return true;
      }
   }
   
   public class FetchItemsResult : ILoadJson
   {
      public List<MarketDataModel> Items = new List<MarketDataModel>(0);
      
      /// <see cref="ZSerializer.ILoadJson.LoadJson"/> for more information.
      public bool LoadJson(object obj)
      {
         List<object> queries = obj as List<object>;
         if (queries == null)
         {
            return false;
         }
         
         foreach (var queryResponse in queries)
         {
            Dictionary<string, object> item = queryResponse as Dictionary<string, object>;
            if (item == null)
            {
               continue;
            }
            
            // An entry with a code is a wrapped response whose data object is the item, and it is
            // used only when the code is 200 and data is a dictionary. An entry without a code is
            // read as the item itself.
            if (item.ContainsKey("code"))
            {
               int status_code = item.GetOrDefault("code", -1);
               Dictionary<string, object> data = item.GetDictionary("data");
               if (status_code != 200 || data == null)
               {
                  continue;
               }
               
               MarketDataModel decodedItem;
               if (DataModelHelpers.LoadJsonOrDefault(data, out decodedItem))
               {
                  Items.Add(decodedItem);
               }
            }
            else
            {
               MarketDataModel decodedItem;
               if (DataModelHelpers.LoadJsonOrDefault(item, out decodedItem))
               {
                  Items.Add(decodedItem);
               }
            }
         }
         
         return true;
      }
   }
   
   public class FetchFollowersResult : ILoadJson
   {
      public List<MarketFollowerDataModel> Players = new List<MarketFollowerDataModel>(0);
      
      /// <see cref="ZSerializer.ILoadJson.LoadJson"/> for more information.
      public bool LoadJson(object obj)
      {
         List<object> playerInfo = obj as List<object>;
         if (playerInfo == null)
         {
            return false;
         }
         
         // A follower that fails to load is dropped, and the result still reports success.
         foreach (var jsonItem in playerInfo)
         {
            MarketFollowerDataModel player;
            if (DataModelHelpers.LoadJsonOrDefault(jsonItem, out player))
            {
               Players.Add(player);
            }
         }
         
         return true;
      }
   }
   
   public class SearchItemsResult : ILoadJson
   {
      /// <summary>
      /// Items has no initializer, so it stays null until LoadJson runs on a dictionary.
      /// </summary>
      public List<MarketDataModel> Items;

      public bool LoadJson(object obj)
      {
         Dictionary<string, object> json = obj as Dictionary<string, object>;
         if (json == null)
         {
            return false;
         }

         // The item list comes from the markets key of the reply.
         Items = DataModelHelpers.ListFromJsonOrDefault<MarketDataModel>(json.GetList<object>("markets"));
         return true;
      }
   }
   #endregion
   
   #region Callback Related Models
   /// <summary>
   /// Given a playerid string and a time create, this is the object we model
   /// possibly empty responses for queries of followers.
   /// </summary>
   public class MarketFollowerDataModel : ILoadJson
   {
      public string PlayerId;
      public long? CreateTime;
      
      public bool LoadJson(object obj)
      {
         Dictionary<string, object> json = obj as Dictionary<string, object>;
         if (json == null)
         {
            return false;
         }
         
         // The current PlayerId serves as the default, so reloading from a reply without playerId
         // keeps the earlier value. CreateTime, by contrast, becomes null whenever createTime is
         // absent.
         PlayerId = json.GetOrDefault("playerId", PlayerId);
         CreateTime = json.GetNullableInt64("createTime", null);
         return true;
      }
   }
   
   /// <summary>
   /// Style Data is a dictionary of collections of <see cref="System.String"/> and an <see cref="System.Object"/>.
   /// </summary>
   public class MarketStyleDataModel : ILoadJson
   {
      /// <summary>
      /// The outer key is the part of a flat key before its first dot, and the inner key is the
      /// rest.
      /// </summary>
      public Dictionary<string, Dictionary<string, object>> Styles = new Dictionary<string, Dictionary<string, object>>();
      
      public bool LoadJson(object obj)
      {
         Dictionary<string, object> json = obj as Dictionary<string, object>;
         if (json == null)
         {
            return false;
         }
         
         foreach (var kvp in json)
         {
            // The key splits into at most two parts. For example, "fill.color" goes to
            // Styles["fill"]["color"] and "a.b.c" goes to Styles["a"]["b.c"]. Every key is
            // expected to contain a dot, since l[1] must exist.
            var l = kvp.Key.Split(new char[] { '.' }, 2);
            string firstString = l[0];
            string secondString = l[1];
            
            object value = kvp.Value;
            
            if (!Styles.ContainsKey(firstString)) { Styles[firstString] = new Dictionary<string, object>(); }
            // Values are stored as the JSON parser produced them, without further conversion.
            Styles[firstString][secondString] = value;
         }
         
         return true;
      }
   }
   #endregion
}
