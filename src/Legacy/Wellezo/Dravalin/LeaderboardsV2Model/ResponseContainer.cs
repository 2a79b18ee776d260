using System.Collections.Generic;
using Legacy.Wellezo.Dravalin.ZMiniJSON;

namespace Legacy.Wellezo.Dravalin.LeaderboardsV2Model
{
	/// <summary>
	/// A leaderboard service reply: {"status_code": "0", "data": ...}. StatusCode "0" is success.
	/// </summary>
	public class ResponseContainer<T> where T : ILoadJson, new()
	{
		public string StatusCode;
		/// <summary>The reply's error_data as JSON text; null when it has none.</summary>
		public string ErrorData;
		public T Data;

		/// <summary>
		/// Null for null or empty text, or text that is not a JSON object.
		/// </summary>
		public static ResponseContainer<T> FromJson(string json)
		{
			if (string.IsNullOrEmpty(json))
			{
				return null;
			}

			return FromJson(Json.Deserialize(json) as Dictionary<string, object>);
		}

		public static ResponseContainer<T> FromJson(Dictionary<string, object> json)
		{
			if (json == null)
			{
				return null;
			}

			ResponseContainer<T> response = new ResponseContainer<T>();
			response.StatusCode = json.GetOrDefault("status_code", (string)null);
			object errorData;
			if (json.TryGetValue("error_data", out errorData) && errorData != null)
			{
				response.ErrorData = Json.Serialize(errorData);
			}

			object rawData;
			if (json.TryGetValue("data", out rawData))
			{
				T modelData;
				DataModelHelpers.LoadJsonOrDefault<T>(rawData, out modelData);
				response.Data = modelData;
			}

			return response;
		}
	}
}
