/*
 * Turns the Lambda service's JSON reply into a status code, the first error record found and a
 * typed data payload, and defines small ILoadJson models for payloads. FromJson(string)
 * deserializes the text with ZMiniJSON and hands the result to the dictionary overload. That
 * overload reads status_code, searches error_data and loads data into T.
 */
using System.Collections.Generic;

using Legacy.Wellezo.Dravalin;

namespace Legacy.Wellezo.Dravalin.LambdaModel
{
    public class ResponseContainer<T>
    where T : ILoadJson, new()
    {
        public struct ErrorDataInfo
        {
            public string Category;
            public LambdaErrorCode Code;
            public string Message;
            public string Detail;

            public override string ToString()
            {
                return string.Format("{0} : {1} : {2} : {3}", this.Category, this.Code, this.Message, this.Detail);
            }
        }

        public string StatusCode;
        public ErrorDataInfo ErrorData;
        public T Data;

        public static ResponseContainer<T> FromJson(string json)
        {
            // Empty text gives null, and so does JSON whose top level is not an object, because
            // the cast below fails.
            if (string.IsNullOrEmpty(json))
            {
                return null;
            }

            Dictionary<string, object> responseDict = ZMiniJSON.Json.Deserialize( json ) as Dictionary<string, object>;
            return ResponseContainer<T>.FromJson(responseDict);
        }

        public static ResponseContainer<T> FromJson(Dictionary<string, object> json)
        {
            if (json == null)
            {
                return null;
            }

            ResponseContainer<T> response = new ResponseContainer<T>();
            
            // A missing status_code leaves StatusCode null, and when data is absent, Data keeps
            // its default value.
            response.StatusCode = json.GetOrDefault("status_code", (string)null);
            UnburyErrorData(json.GetDictionary("error_data"), ref response.ErrorData);

            object rawData;
            if (json.TryGetValue("data", out rawData))
            {
                T modelData;
                DataModelHelpers.LoadJsonOrDefault<T>( rawData, out modelData );
                response.Data = modelData;
            }

            return response;
        }

        private static bool UnburyErrorData(Dictionary<string, object> dictionary, ref ErrorDataInfo errorData)
        {
            if (dictionary == null)
            {
                return false;
            }

            // A dictionary counts as error data once it has category, code and message; detail is
            // optional. Otherwise nested dictionaries are searched depth first and the first match
            // wins, so {"outer":{"category":"c","code":3,"message":"m"}} fills ErrorData from the
            // inner object.
            if (dictionary.ContainsKey("category") && dictionary.ContainsKey("code") && dictionary.ContainsKey("message"))
            {
                errorData.Category = dictionary.GetOrDefault("category", (string)null);
                // The code is read with a long default of 0 and cast to LambdaErrorCode.
                errorData.Code     = (LambdaErrorCode)dictionary.GetOrDefault("code", 0L);
                errorData.Message  = dictionary.GetOrDefault("message", (string)null);
                errorData.Detail   = dictionary.GetOrDefault("detail", (string)null);
                return true;
            }

            foreach (var p in dictionary)
            {
                if (UnburyErrorData(p.Value as Dictionary<string, object>, ref errorData))
                {
                    return true;
                }
            }

            return false;
        }
    }
    
    public class GenericDataModel : ILoadJson
    {
        // Serves as a wildcard so we don't need a concrete object class.
        public Dictionary<string, object> Data;

        public bool LoadJson(object json)
        {
            // Reports success for any non-null value, but Data is null unless the value is a JSON
            // object.
            this.Data = json as Dictionary<string, object>;
            return json != null;
        }
    }

    public class StringDataModel : ILoadJson
    {
        public string Data;
        public bool LoadJson(object obj)
        {
            // Always reports success; Data is null when the value is not a string.
            this.Data = obj as string;
            return true;
        }
    }

    public class BoostResponseModel : ILoadJson {
        public string MarketId;
        public string MessageDetail;
        public string MessageStatusCode;
        
        public bool LoadJson(object obj) {
            var d = obj as Dictionary<string, object>;
            if (d == null) {
                return false;
            }
            // All three keys must be present; otherwise false is returned and the fields stay
            // unset.
            if (d.ContainsKey("id") && d.ContainsKey("message_detail") && d.ContainsKey("message_status_code"))
            {
                this.MarketId = d.GetOrDefault("id", (string)null);
                this.MessageDetail = d.GetOrDefault("message_detail", (string)null);
                this.MessageStatusCode = d.GetOrDefault("message_status_code", (string)null);
                return true;
            }

            return false; // the response is missing required fields
        }
    }
}
