using System;
using System.Collections.Generic;

#if UNITY_EDITOR
using UnityEditor;

#endif
using UnityEngine;

namespace Legacy.Wellezo.Dravalin
{
public class WellezoAuth
{
	private static DapiClientV2 dapi;
	private static WellezoUsersessionManager userSession;
	private static WellezoUserKeyStore keyStore;

	[System.Diagnostics.Conditional("DIAG")]
	private static void Diag(string formatStr, params object[] args)
	{
	}

	public delegate void LogoutExceptHandler(ZDKSNID snid);
	public static event Action mPreAuth;
	public static event Action mPostAuth;

	public delegate void SetMobileAppTrackerUserIDHandler(string userId);
	public static event SetMobileAppTrackerUserIDHandler OnSetMobileAppTrackerUserID;
	public static void RaiseSetMobileAppTrackerUserID(string userId)
	{
		if (OnSetMobileAppTrackerUserID != null)
		{
			OnSetMobileAppTrackerUserID(userId);
		}
	}

	public delegate void NetworkMapForUserHandler(string networkUserId, ZDKSNID networkId);
	public static event NetworkMapForUserHandler OnNetworkMapForUser;
	public static void RaiseNetworkMapForUser(string networkUserId, ZDKSNID networkId)
	{
		if (OnNetworkMapForUser != null)
		{
			OnNetworkMapForUser(networkUserId, networkId);
		}
	}

	public static event LogoutExceptHandler OnLogoutExcept;
	public static void RaiseLogoutExcept(ZDKSNID snid)
	{
		if (OnLogoutExcept != null)
		{
			OnLogoutExcept(snid);
		}
	}

	public static void Initialize(DapiClientV2 dapiClient, WellezoUsersessionManager userSessionManager,
		WellezoUserKeyStore userKeyStore)
	{
		dapi = dapiClient;
		userSession = userSessionManager;
		keyStore = userKeyStore;
		mPreAuth = null;
		mPostAuth = null;
		OnLogoutExcept = null;
		OnNetworkMapForUser = null;
		OnSetMobileAppTrackerUserID = null;
	}

	public static void RegisterPreAuthDelegate(Action action)
	{
		mPreAuth += action;
	}

	public static void RegisterPostAuthDelegate(Action action)
	{
		mPostAuth += action;
	}

	public static void Authenticate(WellezoUsersessionCallback callback)
	{
		if (mPreAuth != null)
		{
			mPreAuth();
		}

		var userkey = keyStore.RetrieveStoredUserKey(false);

		var authCallback = new WellezoUsersessionCallback(delegate(
			WellezoUsersession data,
			string errorMessage)
		{
			if (data == null)
			{
				dapi.SetToPublic();
				callback(null, errorMessage);
			}
			else
			{
				EnsurePlayerId(data, new WellezoUsersessionCallback(delegate(
					WellezoUsersession data2,
					string errorMessage2)
				{
					if (data2 == null)
					{
						dapi.SetToPublic();
						callback(null, errorMessage2);
					}
					else
					{
						RaiseSetMobileAppTrackerUserID(data2.Zid.ToStringInvariant());
						callback(data2, null);
					}

					if (mPostAuth != null)
					{
						mPostAuth();
					}
				}));
			}
		});

		if (userkey == null)
		{
			userkey = keyStore.RetrieveStoredUserKey(true);
			RegisterDevice(userkey, authCallback);
			return;
		}

		var userKeyData = keyStore.RetrieveStoredUserKeyData();

		if (userKeyData.snid != ZDKSNID.Anonymous ||
			userKeyData.userId == null ||
			userKeyData.zid == 0 ||
			userKeyData.token == null)
		{
			RegisterDevice(userkey, authCallback);
			return;
		}

		var session = new WellezoUsersession(userKeyData.snid, WellezoConstants.AppId);

		session.Zid = userKeyData.zid;
		session.SessionToken = userKeyData.token;
		session.Expires = userKeyData.expires;
		session.UserId = userKeyData.userId;
		session.PlayerId = userKeyData.playerId;

		RaiseNetworkMapForUser(userKeyData.zid.ToStringInvariant(), session.SnId);

		IssueTokenHelper(
			userkey,
			userKeyData.userId,
			userKeyData.zid.ToStringInvariant(),
			userKeyData.playerId,
			ZDKSNID.Anonymous,
			authCallback);
	}

	private static void Associate(WellezoUsersession newSession, Action success, Action<string> fail)
	{
		WellezoUsersession oldSession = DapiClientV2.Singleton.CurrentSessionObject;

		WellezoIdentityManager.Singleton.Associate(
			newSession.Zid.ToStringInvariant(), 
			newSession.SnId,
			newSession.UserId, 
			newSession.SessionToken,
			delegate(
				Dictionary<string, object> data, string errorMessage)
			{
				if (data == null)
				{
					fail(errorMessage);
					return;
				}

				Dictionary<string, object> zids = new Dictionary<string, object>((Dictionary<string, object>)data["mappings"]);
				if (zids == null || !zids.ContainsKey(DapiClientV2.Singleton.CurrentSessionObject.Zid.ToStringInvariant()))
				{
					fail("Error associating snzid: " + newSession.Zid + " with " + oldSession.Zid.ToStringInvariant());
					return;
				}

				newSession.PlayerId = oldSession.PlayerId;
				EnsurePlayerId(DapiClientV2.Singleton.CurrentSessionObject,
					delegate(
						WellezoUsersession data2,
						string errorMessage2)
					{
						newSession.PlayerId = DapiClientV2.Singleton.CurrentSessionObject.PlayerId;
						success();
					}
				);
		});

	}

	public static void Connect(ZDKSNID snid, Action<WellezoUsersession, string, string> callback)
	{
		if (DapiClientV2.Singleton.CurrentSessionObject == null || String.IsNullOrEmpty(DapiClientV2.Singleton.CurrentSessionObject.PlayerId))
		{
			callback(null, null, "no anonymous session");
			return;
		}

		var session = WellezoUsersessionManager.Singleton.GetSession(snid, true);

		if (session == null || session.Zid == 0)
		{
			callback(null, null, "no session exists");
			return;
		}

		Action<string> fail = delegate(string message)
		{
			session.Processed = true;
			if (callback != null)
			{
				callback(null, null, message);
			}
		};

		var targetPid = session.PlayerId;
		Action success = delegate()
		{
			session.New = false;
			if (callback != null)
			{
				callback(session, targetPid, null);
			}
		};

		var playerId = DapiClientV2.Singleton.CurrentSessionObject.PlayerId;
		if (playerId == targetPid)
		{
			success();
			return;
		}

		var userkey = keyStore.RetrieveStoredUserKey(true);
		var previousSession = DapiClientV2.Singleton.CurrentSessionObject;
		Associate(session, success, delegate(string errorMessage) {
			userSession.AddSession(previousSession);
			StoreAppUserKeyUserIdAndZidInKeyStore(userkey, previousSession);
			fail(errorMessage ?? "failed to associate");
		});
	}

	private static void RegisterDevice(string userkey, WellezoUsersessionCallback callback)
	{
		dapi.SetToPublic();
		var data = new Dictionary<string, object>();
		data.Add("snid", (int)ZDKSNID.Anonymous);
		data.Add("password", userkey);
		dapi.CallImmediate("auth.registerDevice",
			data,
			delegate(
			DapiResponse response) {
				if (response.Error)
				{
					callback(null, response.ErrorMessage);
				}
				else
				{
					var rv = (Dictionary<string, object>)(response.Data);

					if (rv.ContainsKey("zid") && rv.ContainsKey("userId"))
					{
						var userId = rv["userId"].ToStringInvariant();
						var zid = rv["zid"].ToStringInvariant();
						IssueTokenHelper(userkey, userId, zid, null, ZDKSNID.Anonymous, callback);
					}
					else
					{
						callback(null, "No zid & userId returned from DAPI");
					}
				}
			});
	}

	private static void EnsurePlayerId(WellezoUsersession session, WellezoUsersessionCallback callback)
	{
		Action<string> assignPlayerId = delegate(string newId)
		{
			session.PlayerId = newId;
			AssignPlayerId(session, callback);
		};

		var data = new Dictionary<string, Dictionary<string, string>>();
		data[session.Zid.ToStringInvariant()] = new Dictionary<string, string>();
		data[session.Zid.ToStringInvariant()]["zid"] = session.Zid.ToStringInvariant();

		GetPlayerIds(
			data,
				delegate() {
					string id;
					if (!data[session.Zid.ToStringInvariant()].TryGetValue("playerId", out id))
					{
						assignPlayerId(session.Zid.ToStringInvariant());
					}
					else
					{
						if (session.PlayerId != id)
						{
							// did we get something back that is different than we already have?
							session.PlayerId = id;
						}

						if (data[session.Zid.ToStringInvariant()].ContainsKey("needsAssignment"))
						{
							assignPlayerId(id);
						}
						else
						{
							var userKey = keyStore.RetrieveStoredUserKey(true);
							StoreAppUserKeyUserIdAndZidInKeyStore(userKey, session);
							callback(session, null);
						}
					}
				},

				delegate(){
					callback(null, "error getting player ids");
				}
		);
	}

	private static void IssueTokenHelper(string password, string userId, string zid, string playerId, ZDKSNID snid,
		WellezoUsersessionCallback callback)
	{
		dapi.SetToPublic();
		var data = DapiClientV2.ParamsToHash("appId", WellezoConstants.AppId,
			"password", password);
		if (userId != null)
		{
			data.Add("userId", userId);
		}

		if (zid != null)
		{
			data.Add("zid", zid);
		}

		dapi.CallImmediate("auth.issueToken",
				data,
				delegate(
				DapiResponse response) {
					if (response.Error)
					{
						callback(null, response.ErrorMessage);
						return;
					}

					var rv = (Dictionary<string, object>)response.Data;
					var usersession = new WellezoUsersession(snid, WellezoConstants.AppId);
					usersession.Zid = rv.GetOrParseLongOrThrow("zid");
					usersession.SessionToken = rv.GetOrThrow<string>("token");
					usersession.Expires = rv.GetOrThrow<long>("expires").ToStringInvariant();
					usersession.UserId = userId;
					// when we log in we might actually have a playerId
					usersession.PlayerId = playerId ?? zid;

					userSession.AddSession(usersession);

					// this should only be true if we are not logged in and we are doing an associate
					if (playerId == null)
					{
					  AssignPlayerId(usersession, callback);
					}
				  else
					{
						callback(usersession, null);
					}
		});
	}

	private static void StoreAppUserKeyUserIdAndZidInKeyStore(string userKey, WellezoUsersession session)
	{
		var zid = session.Zid;
		var token = session.SessionToken;
		var expires = session.Expires;
		var userId = session.UserId;
		var playerId = session.PlayerId;
		var snId = session.SnId;

		keyStore.StoreAppUserKeyUserIdAndZid(
			WellezoConstants.UserkeyLabel,
			userKey,
			userId,
			zid,
			token,
			playerId,
			expires,
			snId);
	}

	public static void DeleteStoredSessions(WellezoUsersessionCallback callback)
	{
		var previousSession = DapiClientV2.Singleton.CurrentSessionObject;
		var userkey = keyStore.RetrieveStoredUserKey(true);
		RegisterDevice(userkey, delegate(
			WellezoUsersession newSession,
			string errorMessage)
		{
			if (newSession == null)
			{
				// we do not want to clear previous sessions because the register failed
				userSession.AddSession(previousSession);
				callback(null, errorMessage);
				return;
			}

			WellezoMiSocial.Reset();
			userSession.Reset();
			userSession.AddSession(newSession);
			StoreAppUserKeyUserIdAndZidInKeyStore(userkey, newSession);
			EnsurePlayerId(DapiClientV2.Singleton.CurrentSessionObject, delegate(
				WellezoUsersession data2,
				string errorMessage2)
			{
				newSession.PlayerId = DapiClientV2.Singleton.CurrentSessionObject.PlayerId;
				callback(newSession, null);
			});
		});
	}

	public static void GetPlayerIds(Dictionary<string, Dictionary<string, string>> data, Action reqCb, Action errCb)
	{
		if (DapiClientV2.Singleton.CurrentSessionObject == null)
		{
			errCb();
			return;
		}

		var tmp = new Dictionary<string, Dictionary<string, string>>();
		foreach (var kv in data)
		{
			string zidstr;
			kv.Value.TryGetValue("zid", out zidstr);
			if (string.IsNullOrEmpty(zidstr) || zidstr == "0")
			{
				continue;
			}

			tmp[kv.Value["zid"]] = kv.Value;
		}

		if (tmp.Count <= 0)
		{
			reqCb();
			return;
		}

		var zids = new List<string>(tmp.Count);
		foreach (string s in tmp.Keys)
		{
			zids.Add(s);
		}

		WellezoIdentityManager.Singleton.GetUserPlayerIdsInNetwork(zids: zids, callback: delegate(
			Dictionary<string, object> d,
			string errorMesage)
		{
			try
			{
				if (d == null)
				{
					errCb();
					return;
				}

				if (DapiClientV2.Singleton == null || DapiClientV2.Singleton.CurrentSessionObject == null)
				{
					SVDebugLog.SplunkLogDynamicSampled("WellezoAuth.GetPlayerIds - we have no DAPI session object",
						string.Empty, string.Empty, SVDebugLog.SplunkSampleId.WellezoMiSocial_CacheFriends);
					errCb();
					return;
				}

				var list = d.GetList<object>("list");

				if (list != null)
				{
					foreach (var t in list)
					{
						var playerInfo = t as Dictionary<string, object>;
						if (playerInfo == null)
						{
							continue;
						}

						var networkIdHash = playerInfo.GetDictionary("networkId");

						object zidObj;
						if (networkIdHash == null || !networkIdHash.TryGetValue("zid", out zidObj))
						{
							continue;
						}

						var zid = zidObj == null ? null : zidObj.ToStringInvariant();
						if (string.IsNullOrEmpty(zid) || !tmp.ContainsKey(zid))
						{
							continue;
						}

						var playerIds = playerInfo.GetDictionary("playerIds");
						if (playerIds == null)
						{
							continue;
						}

						var appIdsHash = playerIds.GetDictionary(WellezoConstants.AppId);
						if (appIdsHash == null || !appIdsHash.ContainsKey(zid))
						{
							continue;
						}

						// the sequence for this is actually undefined.
						// previously snzid key was the first element of the hash. it appears in dapi that it is a random order.
						// so we are ranking the playerIds by the sort.

						string basePid = null;
						string pid = null;
						// find the lowest value in the appid hash
						foreach (var appIdsKV in appIdsHash)
						{
							var playerIdHash = appIdsKV.Value as Dictionary<string, object>;
							if (playerIdHash == null)
							{
								continue;
							}

							var newPid = WellezoUtil.GetOrDefault(playerIdHash, "playerId", (string)null);
							if (string.IsNullOrEmpty(newPid))
							{
								continue;
							}

							if (String.IsNullOrEmpty(basePid) || String.Compare(basePid, newPid) > 0)
							{
								basePid = newPid;
							}

							if (appIdsKV.Key == zid)
							{
								pid = newPid;
							}
						}

						if (basePid != pid)
						{
							// if we have to change this, then we will need to assign it at a later time.
							// this should only happen once and could probably be handled better elsewhere
							data[zid]["needsAssignment"] = "true";
							pid = basePid;
						}

						if (DapiClientV2.Singleton == null || DapiClientV2.Singleton.CurrentSessionObject == null)
						{
							continue;
						}

						if (String.IsNullOrEmpty(pid))
						{
							continue;
						}

						data[zid]["playerId"] = pid;
					}
				}

				reqCb();
			}
			catch (Exception)
			{
				errCb();
			}
		});
	}

	private static void AssignPlayerId(WellezoUsersession session, WellezoUsersessionCallback callback)
	{
		if (DapiClientV2.Singleton.CurrentSessionObject == null)
		{
			callback(null, "Current Session is null.");
			return;
		}

		WellezoIdentityManager.Singleton.AssignPlayerIdToZid(
			WellezoConstants.AppId, 
			DapiClientV2.Singleton.CurrentSessionObject.Zid.ToStringInvariant(),
			DapiClientV2.Singleton.CurrentSessionObject.PlayerId,
			callback: delegate(
			Dictionary<string, object> data,
			string errorMessage)
		{
			if (data == null)
			{
				callback(null, errorMessage ?? "Error assigning playerId");
				return;
			}

			var userKey = keyStore.RetrieveStoredUserKey(true);
			StoreAppUserKeyUserIdAndZidInKeyStore(userKey, session);
			userSession.SetPlayerId(DapiClientV2.Singleton.CurrentSessionObject.PlayerId);
			callback(session, null);
		});
	}
}
}
