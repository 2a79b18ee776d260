/*
 * Wraps identity and player-id requests behind one shared instance, which must be created by
 * Initialize before Singleton is read. Each request method builds a string-keyed parameter map,
 * adds optional lists or strings only when they are non-empty, and sends it through the stored
 * DapiClientV2. The reply goes to the callback as (data, null) on success or (null, error) on
 * failure. Callbacks are optional; with none, the request still goes out and the result is
 * dropped. WellezoAuth uses Associate, GetUserPlayerIdsInNetwork and AssignPlayerIdToZid during
 * sign-in.
 */
using System;
using System.Collections.Generic;

namespace Legacy.Wellezo.Dravalin
{
public class WellezoIdentityManager
{
	/// <summary>
	/// Gets the response map with a null message on success, or null data with the server's error
	/// message on failure.
	/// </summary>
	public delegate void WellezoIdentityManagerCallback(Dictionary<string, object> data, string errorMessage);

	private static WellezoIdentityManager instance = null;
	private DapiClientV2 dapi;

	[System.Diagnostics.Conditional("DIAG")]
	private static void Diag(string formatStr, params object[] args)
	{
	}

	private WellezoIdentityManager(DapiClientV2 dapi)
	{
		this.dapi = dapi;
	}

	/// <summary>
	/// Calls after the first return the existing instance and ignore their dapi argument, so the
	/// client cannot be swapped through this method.
	/// </summary>
	public static WellezoIdentityManager Initialize(DapiClientV2 dapi)
	{
		if (instance == null)
		{
			instance = new WellezoIdentityManager(dapi);
		}

		return instance;
	}

	/// <summary>
	/// Throws rather than creating an instance, since there is no client to build one with until
	/// Initialize supplies it.
	/// </summary>
	public static WellezoIdentityManager Singleton
	{
		get
		{
			if (instance == null)
			{
				throw new Exception("Please initialize WellezoIdentityManager before calling the Singleton");
			}
			else
			{
				return instance;
			}
		}
	}
	
	public void GetAllIdentitiesForZid(List<string> zids, List<int> snids = null, WellezoIdentityManagerCallback callback = null)
	{
		var data = new Dictionary<string, object>();

		// zids is always sent, even when it is null or empty; snids is sent only when it has at
		// least one entry.
		data.Add("zids", zids);

		if (snids != null && snids.Count > 0)
		{
			data.Add("snids", snids); 
		}

		dapi.CallImmediate("Identities.get", data, 
			delegate(DapiResponse response) {
				if (response.Error)
				{
					if (callback != null)
					{
						callback(null, response.ErrorMessage);
					}
				}
				else
				{
					// A successful response whose Data is null reaches the callback as (null,
					// null). Callers that test only data, as WellezoAuth does, treat that as a
					// failure.
					var rv = (Dictionary<string, object>)response.Data;

					if (callback != null)
					{
						callback(rv, null);
					}
				}
			});
	}

	// associates an identity with the current userId
	public void Associate(string zid, ZDKSNID snId, string networkUserId, string accessToken, WellezoIdentityManagerCallback callback)
	{
		var data = new Dictionary<string, object>();
 
		var tokenInfo = new Dictionary<string, object>();

		tokenInfo.Add("appId", WellezoConstants.AppId);

		tokenInfo.Add("snId", (int)snId);

		// The zid string goes under userId; networkUserId is sent only in the Facebook branch.
		tokenInfo.Add("userId", zid);

		// for the valid networks, we need to pass them in differently as the session
		// does not include the 'uid' portion which the auth endpoint requires.
		if (snId == ZDKSNID.Facebook)
		{
			// For Facebook, the session is a nested map of the access token and the network user
			// id.
			var validNetworkData = new Dictionary<string, string>();
			validNetworkData.Add ("access_token", accessToken);
			validNetworkData.Add ("user_id", networkUserId);
			tokenInfo.Add("session", validNetworkData);
		}

		else if (snId == ZDKSNID.GameCenter)
		{
		}

		else if (snId == ZDKSNID.Google || snId == ZDKSNID.GoogleGames)
		{
			// Google and GoogleGames send the bare access token, the same as any network not named
			// here, while GameCenter sends no session entry.
			tokenInfo.Add("session", accessToken);
		}

		else
		{
			tokenInfo.Add("session", accessToken);
		}

		// Sent under "token". On success the callback gets the raw response map, and WellezoAuth
		// reads "mappings" from it.
		data.Add("token", tokenInfo);
		
		dapi.CallImmediate("Identities.associate", data, 
			delegate(DapiResponse response) {
				if (response.Error)
				{
					if (callback != null)
					{
						callback(null, response.ErrorMessage);
					}
				}
				else
				{
					var rv = (Dictionary<string, object>)response.Data;

					if (callback != null)
					{
						callback(rv, null);
					}
				}
			});
	}

	// removes the identity and a user/app new identity is created (meaning new zid and playerid)
	public void Disassociate(WellezoIdentityManagerCallback callback)
	{
		var data = new Dictionary<string, object>();
		
		dapi.CallImmediate("Identities.disassociate", data, 
			delegate(DapiResponse response) {
				if (response.Error)
				{
					if (callback != null)
					{
						callback(null, response.ErrorMessage);
					}
				}
				else
				{
					var rv = (Dictionary<string, object>)response.Data;

					if (callback != null)
					{
						callback(rv, null);
					}
				}
			});
	}

	/// <summary>
	/// Sent through dapi.Call rather than CallImmediate. WellezoAuth.GetPlayerIds reads the "list"
	/// entries of the reply.
	/// </summary>
	public void GetUserPlayerIdsInNetwork(List<string> zids = null, List<string> appIds = null, List<string> validNetworkSnids = null, bool useSampleData = false, WellezoIdentityManagerCallback callback = null)
	{
		var data = new Dictionary<string, object>();

		if (zids != null && zids.Count > 0)
		{
			// The zids go out under networkIds; a null or empty list leaves the key out entirely.
			data.Add("networkIds", zids);
		}

		if (appIds != null && appIds.Count > 0)
		{
			data.Add("appIds", appIds); // must be plural of appId apparently
		}

		if (validNetworkSnids != null && validNetworkSnids.Count > 0)
		{
			data.Add("validNetworkSnids", validNetworkSnids);
		}

		// pseudo is always sent: useSampleData true gives 1, and the default false gives 0.
		int pseudo = useSampleData ? 1 : 0;

		data.Add("pseudo", pseudo);
		
		dapi.Call("PlayerId.get", string.Empty, data, true,
			delegate(DapiResponse response) {
				if (response.Error)
				{
					if (callback != null)
					{
						callback(null, response.ErrorMessage);
					}
				}
				else
				{
					var rv = (Dictionary<string, object>)response.Data;

					if (callback != null)
					{
						callback(rv, null);
					}
				}
			});
	}

	/// <summary>
	/// Takes player ids instead of zids and sends them through CallImmediate. Null or empty lists
	/// are left out, and pseudo is always sent.
	/// </summary>
	public void GetNetworkIdsForPlayerIds(List<string> playerIds = null, List<string> validNetworkSnids = null, bool useSampleData = false, WellezoIdentityManagerCallback callback = null)
	{
		var data = new Dictionary<string, object>();

		if (playerIds != null && playerIds.Count > 0)
		{
			data.Add("playerIds", playerIds);
		}

		if (validNetworkSnids != null && validNetworkSnids.Count > 0)
		{
			data.Add("validNetworkSnids", validNetworkSnids);
		}

		int pseudo = useSampleData ? 1 : 0;

		data.Add("pseudo", pseudo);
		
		dapi.CallImmediate("PlayerId.getNetworkIds", data,
			delegate(DapiResponse response) {
				if (response.Error)
				{
					if (callback != null)
					{
						callback(null, response.ErrorMessage);
					}
				}
				else
				{
					var rv = (Dictionary<string, object>)response.Data;

					if (callback != null)
					{
						callback(rv, null);
					}
				}
			});
	}

	/// <summary>
	/// Empty strings count as absent, so a playerId of "" sends no playerId key; the zid goes out
	/// as networkId.
	/// </summary>
	public void AssignPlayerIdToZid(string appId = null, string zid = null, string playerId = null, bool useSampleData = false, WellezoIdentityManagerCallback callback = null)
	{
		var data = new Dictionary<string, object>();

		if (appId != null && appId.Length > 0)
		{
			data.Add("appId", appId);
		}

		if (zid != null && zid.Length > 0)
		{
			data.Add("networkId", zid);
		}

		if (playerId != null && playerId.Length > 0)
		{
			data.Add("playerId", playerId);
		}
		
		int pseudo = useSampleData ? 1 : 0;
		
		data.Add("pseudo", pseudo);
		
		dapi.Call("PlayerId.assign", string.Empty, data, true,
			delegate(DapiResponse response) {
				if (response.Error)
				{
					if (callback != null)
					{
						callback(null, response.ErrorMessage);
					}
				}
				else
				{
					var rv = (Dictionary<string, object>)response.Data;

					if (callback != null)
					{
						callback(rv, null);
					}
				}
			});
	}

	// remove a playerId
	public void RemovePlayerId(string appId = null, string playerId = null, bool useSampleData = false, WellezoIdentityManagerCallback callback = null)
	{
		// Same shape as AssignPlayerIdToZid without a zid: appId and playerId are skipped when
		// null or empty.
		var data = new Dictionary<string, object>();

		if (appId != null && appId.Length > 0)
		{
			data.Add("appId", appId);
		}

		if (playerId != null && playerId.Length > 0)
		{
			data.Add("playerId", playerId);
		}
		
		int pseudo = useSampleData ? 1 : 0;
		
		data.Add("pseudo", pseudo);
		
		dapi.CallImmediate("PlayerId.remove", data,
			delegate(DapiResponse response) {
				if (response.Error)
				{
					if (callback != null)
					{
						callback(null, response.ErrorMessage);
					}
				}
				else
				{
					var rv = (Dictionary<string, object>)response.Data;

					if (callback != null)
					{
						callback(rv, null);
					}
				}
			});
	}

	
}
}
