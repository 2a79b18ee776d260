using System;
using System.Collections.Generic;
using HTTP;
using Legacy.Wellezo.Dravalin.LeaderboardsV2Model;

namespace Legacy.Wellezo.Dravalin
{
	/// <summary>
	/// The leaderboard service at {DapiUrl}/leaderboards/{name}: GET reads a page of scores, POST
	/// .../scores/{playerId} keeps a player's score, DELETE .../scores/{playerId} removes it. Replies are ResponseContainers; every call
	/// reports only through its callback.
	/// </summary>
	public abstract class LeaderboardsV2 : RequestManager
	{
		/// <summary>
		/// The service's status codes ("0" success, "1" failure).
		/// </summary>
		public enum ResultCode
		{
			Success = 0,
			Failure = 1
		}

		public delegate void Callback<T>(CallbackArgs<T> args) where T : ILoadJson, new();

		public class CallbackArgs<T> where T : ILoadJson, new()
		{
			/// <summary>The reply, or null when there was none.</summary>
			public readonly ResponseContainer<T> ResponseContainer;

			/// <summary>Ok when the server answered with status code "0".</summary>
			public readonly Result Result;

			public CallbackArgs(Request request, ResponseContainer<T> container)
			{
				ResponseContainer = container;
				Result = request == null || request.response == null || container == null ? Result.NetworkFail
					: container.StatusCode != "0" ? Result.MethodFail : Result.Ok;
			}

			public override string ToString()
			{
				return ResponseContainer != null ? "status_code " + ResponseContainer.StatusCode : "(no response)";
			}
		}

		static string Url(string leaderboardName)
		{
			return WellezoConstants.DapiUrl.TrimEnd('/') + "/leaderboards/" + Uri.EscapeDataString(leaderboardName ?? string.Empty);
		}

		/// <summary>
		/// A page of the board: count entries from rank start in bucket and tier, periodOffset
		/// periods back; aroundPlayer centres the page on the player, includeExtra and
		/// includeMetaData add each entry's extra data and the board's meta data.
		/// </summary>
		public static void GetLeaderboardData(string leaderboardName, int? bucket, int? start, int? count, string tier, bool aroundPlayer, bool includeExtra, int? periodOffset, bool includeMetaData, Callback<LeaderboardData> callback)
		{
			List<string> query = new List<string>();
			if (bucket.HasValue) query.Add("bucket=" + bucket.Value);
			if (start.HasValue) query.Add("start=" + start.Value);
			if (count.HasValue) query.Add("count=" + count.Value);
			if (!string.IsNullOrEmpty(tier)) query.Add("tier=" + Uri.EscapeDataString(tier));
			if (periodOffset.HasValue) query.Add("periodOffset=" + periodOffset.Value);
			query.Add("aroundPlayer=" + (aroundPlayer ? "true" : "false"));
			query.Add("extra=" + (includeExtra ? "true" : "false"));
			query.Add("meta=" + (includeMetaData ? "true" : "false"));

			Send(new Request("GET", Url(leaderboardName) + "?" + string.Join("&", query)), callback);
		}

		/// <summary>
		/// Keeps the player's score (with its extra data) on the board in bucket and tier; the reply
		/// holds the entry the server stored.
		/// </summary>
		public static void PostScore(string playerId, string leaderboardName, long score, string extra, int bucket, string tier, Callback<LeaderboardPlayerData> callback)
		{
			Dictionary<string, object> body = new Dictionary<string, object> { { "score", score }, { "extra", extra }, { "bucket", bucket }, { "tier", tier } };
			Send(new Request("POST", Url(leaderboardName) + "/scores/" + Uri.EscapeDataString(playerId ?? string.Empty), System.Text.Encoding.UTF8.GetBytes(ZMiniJSON.Json.Serialize(body))), callback);
		}

		/// <summary>
		/// Removes the player's score from the board in bucket.
		/// </summary>
		public static void DeleteScore(string playerId, string leaderboardName, int bucket, Callback<GenericDataModel> callback)
		{
			Send(new Request("DELETE", Url(leaderboardName) + "/scores/" + Uri.EscapeDataString(playerId ?? string.Empty) + "?bucket=" + bucket), callback);
		}

		static void Send<T>(Request request, Callback<T> callback) where T : ILoadJson, new()
		{
			request.Send(r =>
			{
				ResponseContainer<T> container = r.response != null ? ResponseContainer<T>.FromJson(r.response.Text) : null;
				if (callback != null)
				{
					callback(new CallbackArgs<T>(r, container));
				}
			});
		}
	}
}
