/*
 * Exchanges social messages between players through a shared append blob. Outgoing actions append
 * "key:value;" records to a player's blob and send that friend a "checkappendblob" chat message. A
 * polling coroutine fetches the local player's own blob and applies each record through
 * SocialManager, NeighborVisitManager, WelcomeWagonManager or SocialHelpManager. The
 * checkAppendBlob flag, set by chat pings, visit-mode changes, app resume and writes to the
 * player's own blob, requests a fetch, and gettingBlob keeps at most one fetch pending. Polling
 * starts once the game's added entities finish loading outside visit mode.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;

public sealed class FriendAppendBlobManager : MonoBehaviour 
{
	public static FriendAppendBlobManager Instance;
	private const string kLogGroup = "FriendAppendBlobManager";

	/// <summary>
	/// The same blob name is used for every read and write, and both directions work on it.
	/// </summary>
	private static readonly string blobName = "friend_append_log";
	/// <summary>
	/// These keys appear before the ':' in each record; GetBlobSuccessCallback switches on the same
	/// constants, so a change must be made on both sides.
	/// </summary>
	private const string I_LIKE_APPEND_DATA_KEY = "iLike";
	private const string I_UNLIKE_APPEND_DATA_KEY = "iUnlike";
	private const string LIKE_FROM_APPEND_DATA_KEY = "likeFrom";
	private const string UNLIKE_FROM_APPEND_DATA_KEY = "unlikeFrom";
	private const string I_USED_SPEED_SEED_DATA_KEY = "speedSeedUsed";
	private const string I_GOT_SPEED_SEED_DATA_KEY = "speedSeedSent";
	private const string I_GOT_SPEED_SEED_ID_DATA_KEY = "speedSeedSentID";
	private const string I_DISPLAYED_INTRO_DATA_KEY = "displayedSpeedSeedIntro";

	/// <summary>
	/// Set to true after the first pass of the polling loop, whether or not a fetch was issued; it
	/// is never cleared here.
	/// </summary>
	public bool doneSpinningUp = false;
	/// <summary>
	/// True while a GetAppendBlob request is pending. Only the success or error callback clears it,
	/// so no new fetch starts until one of them runs.
	/// </summary>
	private bool gettingBlob = false;
	/// <summary>
	/// Fetch request flag; the coroutine sets it back to false when it issues the fetch.
	/// </summary>
	private bool checkAppendBlob = false;

	/// <summary>
	/// Instance is assigned in the constructor, not in Awake. The exact-type check means only a
	/// FriendAppendBlobManager itself becomes Instance.
	/// </summary>
	public FriendAppendBlobManager()
	{
		if (this.GetType() == typeof(FriendAppendBlobManager))
		{
			FriendAppendBlobManager.Instance = this;
		}
	}

	public void Awake()
	{
		SVEntityChunkManager.LoadAddedEntitiesComplete += OnGameDidLoad;
		SVGameManager.VisitModeChanged += SVGameManager_VisitModeChanged;
	}

	/// <summary>
	/// Any visit-mode switch requests a fetch. The coroutine skips fetching while in visit mode, so
	/// the request stays pending until the player is back home.
	/// </summary>
	private void SVGameManager_VisitModeChanged(bool visitMode)
	{
		this.checkAppendBlob = true;
	}

	private void OnApplicationPause(bool pause)
	{
		// Resuming the app (pause false) requests a fetch so records appended while paused get
		// read.
		if(!pause)
			this.checkAppendBlob = true;
	}
	
	private void OnDestroy()
	{
		SVEntityChunkManager.LoadAddedEntitiesComplete -= OnGameDidLoad;
		SVGameManager.VisitModeChanged -= SVGameManager_VisitModeChanged;
		// The chat handler is only detached when a chat client still exists.
		if ( SVZoomClient.Instance != null )
			SVZoomClient.Instance.ChatMessageReceived -= ZoomCallback;
		
		FriendAppendBlobManager.Instance = null;
	}
	
	private void OnGameDidLoad()
	{
		// Unsubscribing here makes this run at most once per component, so only one polling
		// coroutine is started.
		SVEntityChunkManager.LoadAddedEntitiesComplete -= OnGameDidLoad;
		if (!SVGameManager.VisitMode)
		{
			if ( SVZoomClient.Instance != null )
				SVZoomClient.Instance.ChatMessageReceived += ZoomCallback;
			// Setting the flag before starting the coroutine makes its first pass fetch right away
			// if storage is ready.
			checkAppendBlob = true;
			StartCoroutine(CheckFriendAppendBlob());
		}
	}

	private void ZoomCallback(string from, string what)
	{
		// Chat messages only act as a wake-up signal; the data itself is read from the blob, and
		// the sender is ignored.
		if (what == "checkappendblob")
		{
			checkAppendBlob = true;
		}
	}

	public void TellFriendToCheckAppendBlob(string zid)
	{
		// Pings the friend's ZoomCallback; nothing is sent when there is no chat client.
		if ( SVZoomClient.Instance != null )
			SVZoomClient.Instance.SendChatMessageToFriend (zid, "checkappendblob");
	}

	private IEnumerator CheckFriendAppendBlob()
	{
		// The poll interval defaults to 1 second and can be overridden by the runtime value
		// FriendBlobUpdateTime.
		float updateTime = 1f;
		updateTime = SVZRuntime.GetOrDefault("FriendBlobUpdateTime", updateTime);
		while (true)
		{
			// A fetch needs all four conditions: not visiting, storage initialized, no fetch
			// pending, and a fetch requested. The blob fetched is the local player's own,
			// addressed by PlayerID.
			if (!SVGameManager.VisitMode && MobileStorageManager.Instance.IsInitialized && !gettingBlob && checkAppendBlob)
			{
				// Both flags change before the request, so a callback that runs during the call
				// still finds and clears gettingBlob.
				gettingBlob = true;
				checkAppendBlob = false;
				MobileStorageManager.Instance.GetAppendBlob(FriendAppendBlobManager.blobName, SVGameManager.PlayerID.ToStringInvariant(), true, new MobileStorageOpSuccessHandler(GetBlobSuccessCallback), new MobileStorageOpErrorHandler(GetBlobErrorCallback));
			}
			doneSpinningUp = true;
			yield return new WaitForSeconds(updateTime);
		}
	}

	//------------------------------
	private void GetBlobSuccessCallback(List<string> targetZids, Dictionary<string, object> orderedBlobDataResponse)
	{
		// gettingBlob is cleared first, so every early return below still lets the next poll
		// fetch. The response nests as blobName, then the first target zid, then status_code and
		// data.blob. Processing stops if any level is missing or if status_code renders as "0.0".
		gettingBlob = false;
		if (!orderedBlobDataResponse.ContainsKey(FriendAppendBlobManager.blobName))
			return;

		if (targetZids.Count < 1)
			return;

		Dictionary<string, object> orderedBlobData = (Dictionary<string, object>)orderedBlobDataResponse[FriendAppendBlobManager.blobName];
		
		string targetZid = targetZids[0];
		if (!(orderedBlobData.ContainsKey(targetZid)))
			return;
		
		Dictionary<string, object> blobDataResponse = (Dictionary<string, object>)orderedBlobData[targetZid];
		string status_code = ((object)blobDataResponse["status_code"]).ToStringInvariant();
		if(status_code == "0.0")
		{
			return;
		}

		Dictionary<string, object> data = (Dictionary<string, object>)blobDataResponse["data"];
		if (!(data.ContainsKey("blob")))
		{
			return;
		}
		string blobString = (string)data["blob"];
		
		// Splitting on both ':' and ';' flattens the records into alternating key and value
		// tokens. For example, "likeFrom:42;iLike:7;" becomes [likeFrom, 42, iLike, 7, ""].
		// Because the loop stops at Length-1, the trailing empty token is skipped, and i takes the
		// values 0 and 2. Keys and values therefore must not contain ':' or ';'.
		string[] addKeyValuePairs = blobString.Split(new char[]{':', ';'});
		SocialManager socialManager = SocialManager.Instance;
		if (socialManager != null)
		{
			// Shared across iterations: a speedSeedSent record parses the sender id into it, and
			// the following speedSeedSentID record uses that id. A failed TryParse leaves it at 0.
			long likeFromPlayerID = 0;

			for (int i = 0; i < addKeyValuePairs.Length-1; i+=2)
			{
				bool result = false;
				switch(addKeyValuePairs[i])
				{
					case FriendAppendBlobManager.LIKE_FROM_APPEND_DATA_KEY:
						if (long.TryParse(addKeyValuePairs[i+1], out likeFromPlayerID))
							result = socialManager.AddFriendWhoLikesMe(likeFromPlayerID);
						break;
					case FriendAppendBlobManager.UNLIKE_FROM_APPEND_DATA_KEY:
						if (long.TryParse(addKeyValuePairs[i+1], out likeFromPlayerID))
							result = socialManager.RemoveFriendWhoLikesMe(likeFromPlayerID);
						break;
					case FriendAppendBlobManager.I_LIKE_APPEND_DATA_KEY:
						if (long.TryParse(addKeyValuePairs[i+1], out likeFromPlayerID))
							result = socialManager.AddLikedFriend(likeFromPlayerID);
						break;
					case FriendAppendBlobManager.I_UNLIKE_APPEND_DATA_KEY:
						if (long.TryParse(addKeyValuePairs[i+1], out likeFromPlayerID))
							result = socialManager.RemoveLikedFriend(likeFromPlayerID);
						break;
					// The value of this record is not read; each occurrence counts as one use.
					case FriendAppendBlobManager.I_USED_SPEED_SEED_DATA_KEY:
						NeighborVisitManager.Instance.IncrementUsedSpeedSeed();
						result = true;
						break;
					case FriendAppendBlobManager.I_DISPLAYED_INTRO_DATA_KEY:
						NeighborVisitManager.Instance.SetDisplayedSpeedSeedIntro();
						result = true;
						break;
					// This record only stores the sender id for the next speedSeedSentID record;
					// no action is taken yet.
					case FriendAppendBlobManager.I_GOT_SPEED_SEED_DATA_KEY:
						result = long.TryParse(addKeyValuePairs[i+1], out likeFromPlayerID);
						break;
					case FriendAppendBlobManager.I_GOT_SPEED_SEED_ID_DATA_KEY:
						NeighborVisitManager.Instance.SpeedSeedReceived(likeFromPlayerID, addKeyValuePairs[i+1]);
						result = true;
						break;
					case "welcomeme":
						WelcomeWagonManager.Instance.OnFriendAppendBlobUpdated(addKeyValuePairs[i+1]);
						result = true;
						break;
					case "socialHelpFulfilled":
						SocialHelpManager.Instance.ProcessAppendBlobMessage(addKeyValuePairs[i+1]);
						result = true;
						break;
					// Unknown keys are skipped, and their values are consumed as part of the pair.
					default:
						break;
				}
				if (result)
				{

				}
			}
		}
	}
	//------------------------------
	public bool LikePlayer(string friendPlayerId, System.Action successCallback = null)
	{
		// Returns false without sending anything if the id does not parse as a long.
		long playerId;
		if (long.TryParse(friendPlayerId, out playerId))
		{
			return LikePlayer(playerId, successCallback);
		}
		return false;
	}
	//------------------------------
	public bool LikePlayer(long targetPlayerID, System.Action successCallback = null)
	{
		// Returns false if SocialManager is missing or the player is already liked. Otherwise it
		// returns true as soon as the request is issued, not when it succeeds. It appends
		// "likeFrom:<my id>;" to the target's blob. The local list update, push notification,
		// FriendLiked event and successCallback all wait for the storage success callback.
		SocialManager socialManager = SocialManager.Instance;
		
		if (socialManager == null)
		{
			return false;
		}
		if (!IsLiked(targetPlayerID, socialManager))
		{
			string appendData = FriendAppendBlobManager.LIKE_FROM_APPEND_DATA_KEY + ":" + SVGameManager.PlayerID.ToStringInvariant() + ";";
			
			MobileStorageOpSuccessHandler onSuccess = delegate(List<string> targetZids, Dictionary<string, object> blobData) {
				// While visiting, the like is also written to the player's own blob, and
				// SaveLikeToAppendBlob updates SocialManager on its own success; at home the liked
				// list is updated directly.
				if (SVGameManager.VisitMode)
				{
					SaveLikeToAppendBlob(targetPlayerID);
				}
				else
				{
					socialManager.AddLikedFriend(targetPlayerID);
				}

				if(PushNotificationManager.Instance != null)
				{
					Friend friend = socialManager.GetFriendByPID(targetPlayerID.ToStringInvariant());

					if(friend != null)
					{
						// Predicts the friend's new like count. For example, NeighborVisitManager
						// aside, NumLikes 4 gives 5, and Max keeps the result at 1 or more.
						int numLikes = Mathf.Max(friend.NumLikes + 1, 1);

						string anonymousPlayerName = PushNotificationManager.Instance.GetAnonymousNameForPN();

						Dictionary<string, object> sprintfFormatArgs = new Dictionary<string, object>()
						{
							{"friendName", anonymousPlayerName},
							{"numLikes", numLikes },
							{"likesNoun", "{App,likes_noun," + numLikes + "}" }
						};

						PushNotificationManager.Instance.PushNotification(friend.SNZID, PushNotification.LIKE_PLAYER, friend.LanguageLocale, 
																		"App", "like_player_notif", sprintfFormatArgs, 
																			string.Empty, string.Empty);
					}
				}

				SocialManager.RaiseSocialManagerEvent("FriendLiked");

				if (successCallback != null)
				{
					successCallback();
				}

			};

			MobileStorageOpErrorHandler onError = new MobileStorageOpErrorHandler(LikePlayerErrorCallback);
			MobileStorageManager.Instance.SaveAppendBlob(FriendAppendBlobManager.blobName, appendData,
			                                             targetPlayerID.ToStringInvariant(),
			                                             onSuccess, onError);
			// The ping goes out right after the request is issued, without waiting for the storage
			// success callback.
			TellFriendToCheckAppendBlob( targetPlayerID.ToStringInvariant() );
			StatManager.Instance.TrackCount("game_actions", "social", "like", 1);
			
			return true;
		}
		return false;
	}

	//------------------------------
	private bool IsLiked(long playerId, SocialManager socialManager)
	{
		// While visiting, the visited neighbor's like status comes from NeighborVisitManager
		// instead of SocialManager's list.
		if (SVGameManager.VisitMode && playerId == NeighborVisitManager.NeighborPlayerID)
		{
			return NeighborVisitManager.IsNeighborLikedByMe();
		}
		return socialManager.IsLiked(playerId);
	}
	//------------------------------
	public bool UnlikePlayer(string friendPlayerId, System.Action successCallback = null)
	{
		long playerId;
		if (long.TryParse(friendPlayerId, out playerId))
		{
			return UnlikePlayer(playerId, successCallback);
		}
		return false;
	}
	//------------------------------
	public bool UnlikePlayer(long targetPlayerID, System.Action successCallback = null)
	{
		// Mirrors LikePlayer with unlikeFrom, but it raises no event or push notification, and it
		// calls successCallback right after issuing the request instead of on storage success.
		SocialManager socialManager = SocialManager.Instance;
		
		if (socialManager == null)
		{
			return false;
		}
		if (IsLiked(targetPlayerID, socialManager))
		{
			string appendData = FriendAppendBlobManager.UNLIKE_FROM_APPEND_DATA_KEY + ":" + SVGameManager.PlayerID.ToStringInvariant() + ";";

			MobileStorageOpSuccessHandler onSuccess = delegate(List<string> targetZids, Dictionary<string, object> blobData) {
				if (SVGameManager.VisitMode)
				{
					SaveUnlikeToAppendBlob(targetPlayerID);
				}
				else
				{
					socialManager.RemoveLikedFriend(targetPlayerID);
				}

			};

			MobileStorageOpErrorHandler onError = new MobileStorageOpErrorHandler(LikePlayerErrorCallback);
			MobileStorageManager.Instance.SaveAppendBlob(FriendAppendBlobManager.blobName, appendData,
			                                             targetPlayerID.ToStringInvariant(),
			                                             onSuccess, onError);
			TellFriendToCheckAppendBlob( targetPlayerID.ToStringInvariant() );
			StatManager.Instance.TrackCount("game_actions", "social", "unlike", 1);
			
			if (successCallback != null)
			{
				successCallback();
			}
			
			return true;
		}
		return false;
	}
	//------------------------------
	private void SaveLikeToAppendBlob(long likedPlayerId)
	{
		SocialManager socialManager = SocialManager.Instance;
		// Writes "iLike:<id>;" to the player's own blob, so the parser applies AddLikedFriend
		// again on a later fetch in addition to the direct update on success. The flag requests
		// that fetch once the player is out of visit mode.
		string appendData = FriendAppendBlobManager.I_LIKE_APPEND_DATA_KEY + ":" + likedPlayerId.ToStringInvariant() + ";";

		MobileStorageOpSuccessHandler onSuccess = delegate(List<string> targetZids, Dictionary<string, object> blobData) {
				socialManager.AddLikedFriend(likedPlayerId);
		};

		checkAppendBlob = true;
		MobileStorageOpErrorHandler onError = new MobileStorageOpErrorHandler(AddLikedPlayerErrorCallback);
		MobileStorageManager.Instance.SaveAppendBlob(FriendAppendBlobManager.blobName, appendData,
		                                             SVGameManager.PlayerID.ToStringInvariant(),
		                                             onSuccess, onError);
	}
	//------------------------------
	private void SaveUnlikeToAppendBlob(long unlikedPlayerId)
	{
		SocialManager socialManager = SocialManager.Instance;
		// Counterpart of SaveLikeToAppendBlob: it writes "iUnlike:<id>;", which the parser turns
		// into RemoveLikedFriend.
		string appendData = FriendAppendBlobManager.I_UNLIKE_APPEND_DATA_KEY + ":" + unlikedPlayerId.ToStringInvariant() + ";";

		MobileStorageOpSuccessHandler onSuccess = delegate(List<string> targetZids, Dictionary<string, object> blobData) {
			socialManager.RemoveLikedFriend(unlikedPlayerId);
		};
		
		
		checkAppendBlob = true;
		MobileStorageOpErrorHandler onError = new MobileStorageOpErrorHandler(AddLikedPlayerErrorCallback);
		MobileStorageManager.Instance.SaveAppendBlob(FriendAppendBlobManager.blobName, appendData,
		                                             SVGameManager.PlayerID.ToStringInvariant(),
		                                             onSuccess, onError);
	}
	//------------------------------
	public void VisitPlayer(long targetPlayerID)
	{
		Dictionary<string, string> requestData = new Dictionary<string, string>();
		requestData.Add("visitFrom", SVGameManager.PlayerID.ToStringInvariant());
		StringBuilder stringBuilder = new StringBuilder();
		foreach (KeyValuePair<string, string> pair in requestData)
		{
			// Produces "visitFrom:<my id>;" in the same record format, written to the visited
			// player's blob.
			stringBuilder.Append(pair.Key + ":" + pair.Value + ";");
		}
		string appendData = stringBuilder.ToStringInvariant();
		
		MobileStorageOpSuccessHandler onSuccess = delegate(List<string> targetZids, Dictionary<string, object> blobData) {
		};
		
		MobileStorageOpErrorHandler onError = new MobileStorageOpErrorHandler(VisitPlayerErrorCallback);
		MobileStorageManager.Instance.SaveAppendBlob(FriendAppendBlobManager.blobName, appendData,
		                                             targetPlayerID.ToStringInvariant(),
		                                             onSuccess, onError);
		TellFriendToCheckAppendBlob( targetPlayerID.ToStringInvariant() );
	}
	//------------------------------
	public void SpeedSeedUsed()
	{
		Dictionary<string, string> requestData = new Dictionary<string, string>();
		// Writes "speedSeedUsed:<my id>;" to the player's own blob. The used count rises only when
		// a later fetch parses it and calls IncrementUsedSpeedSeed.
		requestData.Add(FriendAppendBlobManager.I_USED_SPEED_SEED_DATA_KEY, SVGameManager.PlayerID.ToStringInvariant());
		StringBuilder stringBuilder = new StringBuilder();
		foreach (KeyValuePair<string, string> pair in requestData)
		{
			stringBuilder.Append(pair.Key + ":" + pair.Value + ";");
		}
		string appendData = stringBuilder.ToStringInvariant();
		
		MobileStorageOpSuccessHandler onSuccess = delegate(List<string> targetZids, Dictionary<string, object> blobData) {
		};
		
		checkAppendBlob = true;
		MobileStorageOpErrorHandler onError = new MobileStorageOpErrorHandler(SpeedSeedUsedErrorCallback);
		MobileStorageManager.Instance.SaveAppendBlob(FriendAppendBlobManager.blobName, appendData,
		                                             SVGameManager.PlayerID.ToStringInvariant(),
		                                             onSuccess, onError);
	}
	//------------------------------
	public void SetDisplayedSpeedSeedIntro()
	{
		Dictionary<string, string> requestData = new Dictionary<string, string>();
		// Writes the intro marker to the player's own blob; NeighborVisitManager is updated only
		// when a later fetch parses it.
		requestData.Add(FriendAppendBlobManager.I_DISPLAYED_INTRO_DATA_KEY, SVGameManager.PlayerID.ToStringInvariant());
		StringBuilder stringBuilder = new StringBuilder();
		foreach (KeyValuePair<string, string> pair in requestData)
		{
			stringBuilder.Append(pair.Key + ":" + pair.Value + ";");
		}
		string appendData = stringBuilder.ToStringInvariant();
		
		MobileStorageOpSuccessHandler onSuccess = delegate(List<string> targetZids, Dictionary<string, object> blobData) {
		};
		
		checkAppendBlob = true;
		MobileStorageOpErrorHandler onError = new MobileStorageOpErrorHandler(SpeedSeedIntroErrorCallback);
		MobileStorageManager.Instance.SaveAppendBlob(FriendAppendBlobManager.blobName, appendData,
		                                             SVGameManager.PlayerID.ToStringInvariant(),
		                                             onSuccess, onError);
	}
	//------------------------------
	public void SpeedSeedSent(long playerId, string id)
	{
		Dictionary<string, string> requestData = new Dictionary<string, string>();
		// The parser needs speedSeedSent before speedSeedSentID, since the second uses the id
		// parsed from the first, and they are added to the dictionary in that order. For example,
		// the result is "speedSeedSent:<my id>;speedSeedSentID:<id>;" written to the recipient's
		// blob.
		requestData.Add(FriendAppendBlobManager.I_GOT_SPEED_SEED_DATA_KEY, SVGameManager.PlayerID.ToStringInvariant());
		requestData.Add(FriendAppendBlobManager.I_GOT_SPEED_SEED_ID_DATA_KEY, id);
		StringBuilder stringBuilder = new StringBuilder();
		foreach (KeyValuePair<string, string> pair in requestData)
		{
			stringBuilder.Append(pair.Key + ":" + pair.Value + ";");
		}
		string appendData = stringBuilder.ToStringInvariant();
		
		MobileStorageOpSuccessHandler onSuccess = delegate(List<string> targetZids, Dictionary<string, object> blobData) {
		};
		
		MobileStorageOpErrorHandler onError = new MobileStorageOpErrorHandler(SpeedSeedSentErrorCallback);
		MobileStorageManager.Instance.SaveAppendBlob(FriendAppendBlobManager.blobName, appendData,
		                                             playerId.ToStringInvariant(),
		                                             onSuccess, onError);
		TellFriendToCheckAppendBlob( playerId.ToStringInvariant() );
	}
	//------------------------------
	public void GetBlobErrorCallback(string statusCode, string statusDetail)
	{
		// Only clears the pending flag. checkAppendBlob was already consumed, so the failed fetch
		// is retried only when something sets the flag again.
		gettingBlob = false;
	}
	//------------------------------	
	private void AddLikedPlayerErrorCallback(string statusCode, string statusDetail)
	{
	}
	//------------------------------	
	private void LikePlayerErrorCallback(string statusCode, string statusDetail)
	{
	}
	//------------------------------	
	private void VisitPlayerErrorCallback(string statusCode, string statusDetail)
	{
	}
	//------------------------------
	private void SpeedSeedUsedErrorCallback(string statusCode, string statusDetail)
	{
	}
	//------------------------------
	private void SpeedSeedSentErrorCallback(string statusCode, string statusDetail)
	{
	}
	//------------------------------
	private void SpeedSeedIntroErrorCallback(string statusCode, string statusDetail)
	{
	}
	//------------------------------
	public void SendMessage(string toPlayerId,
	                        Dictionary<string, string> requestData,
	                        MobileStorageOpSuccessHandler OnSuccess,
	                        MobileStorageOpErrorHandler OnError)
	{
		// General form of the senders above. Each pair becomes "key:value;" in the recipient's
		// blob, followed by a wake-up ping. A key has an effect there only if it matches a case in
		// GetBlobSuccessCallback, such as welcomeme or socialHelpFulfilled.
		StringBuilder stringBuilder = new StringBuilder();

		foreach (KeyValuePair<string, string> pair in requestData)
		{
			stringBuilder.Append(pair.Key + ":" + pair.Value + ";");
		}

		string theMessage = stringBuilder.ToStringInvariant();

		MobileStorageManager.Instance.SaveAppendBlob(FriendAppendBlobManager.blobName, theMessage, toPlayerId.ToStringInvariant(),
		                                             OnSuccess, OnError);

		TellFriendToCheckAppendBlob ( toPlayerId.ToStringInvariant() );
	}
}
