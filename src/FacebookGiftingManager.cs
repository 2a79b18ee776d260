using System;
using System.Collections.Generic;
using Legacy.Wellezo.Dravalin;
using Legacy.Wellezo.Dravalin.ZLocalization;
using UnityEngine;

/// <summary>
/// Speed seed gifts between Facebook friends: the gifts and gift requests received, sending
/// gifts, thanking with gifts, and the tripled ("3x") sends. Everything goes through the player's
/// Facebook session, as its app requests; without one nothing is sent.
/// </summary>
public class FacebookGiftingManager : MonoBehaviour
{
	/// <summary>
	/// The level from which gifting is open.
	/// </summary>
	public const int LevelGate = 6;

	/// <summary>
	/// Seconds a received gift can be accepted.
	/// </summary>
	public const long GiftExpirySeconds = 7 * 24 * 3600;

	/// <summary>
	/// How many gifts a day one friend's gifts can be accepted.
	/// </summary>
	public const int MaxGiftsAcceptablePerFriend = 1;

	/// <summary>
	/// Seconds after a tripled send before the same friend can get another.
	/// </summary>
	public const long ThreeXCooldownSeconds = 24 * 3600;

	public static FacebookGiftingManager Instance { get; private set; }

	/// <summary>
	/// Raised when gifts were sent: gift type, how many.
	/// </summary>
	public static event Action<string, int> OnGiftSent;

	/// <summary>
	/// Raised when gift requests were sent: request type, how many.
	/// </summary>
	public static event Action<string, int> OnGiftRequestSent;

	/// <summary>
	/// A gift or a gift request received from a friend.
	/// </summary>
	public class Gift
	{
		/// <summary>
		/// The sender's Facebook user id.
		/// </summary>
		public string fromId;

		/// <summary>
		/// "gift", "welcome_gift", "thanks_gift" or "gift_request".
		/// </summary>
		public string type;

		public int count;

		/// <summary>
		/// When it was sent (unix seconds).
		/// </summary>
		public long timestamp;

		public Friend friend;

		public bool isSpecialFirstTime;

		/// <summary>
		/// The app request it came as.
		/// </summary>
		public string requestId;

		public bool IsExpired(long expirySeconds)
		{
			return SVTime.CurrentUnix() > timestamp + expirySeconds;
		}
	}

	private readonly List<Gift> _gifts = new List<Gift>();

	private readonly List<Gift> _requests = new List<Gift>();

	/// <summary>
	/// When each friend (by user id) last got a tripled send.
	/// </summary>
	private readonly Dictionary<string, long> _last3xSend = new Dictionary<string, long>();

	/// <summary>
	/// Friends who got a first-time gift from the player.
	/// </summary>
	private readonly HashSet<string> _firstTimeFriends = new HashSet<string>();

	/// <summary>
	/// The app requests taken as gifts or requests, and how to delete one once it is dealt with.
	/// </summary>
	private readonly HashSet<string> _receivedRequestIds = new HashSet<string>();

	private Action<string> _deleteRequest;

	public static bool IsUnlocked
	{
		get { return SVLevelManager.Instance != null && SVLevelManager.Instance.Level >= LevelGate; }
	}

	private void Awake()
	{
		Instance = this;
		TormeVexNotifications.FriendsDataUpdated += OnFriendsDataUpdated;
	}

	private void OnDestroy()
	{
		TormeVexNotifications.FriendsDataUpdated -= OnFriendsDataUpdated;
		if (Instance == this)
		{
			Instance = null;
		}
	}

	public static void GiftSentHandler(string giftType, int count)
	{
		if (OnGiftSent != null)
		{
			OnGiftSent(giftType, count);
		}
	}

	public static void GiftRequestSentHandler(string requestType, int count)
	{
		if (OnGiftRequestSent != null)
		{
			OnGiftRequestSent(requestType, count);
		}
	}

	/// <summary>
	/// Puts the list in random order (Fisher-Yates).
	/// </summary>
	public static void Shuffle<T>(IList<T> list)
	{
		for (int i = list.Count - 1; i > 0; i--)
		{
			int j = UnityEngine.Random.Range(0, i + 1);
			T swap = list[i];
			list[i] = list[j];
			list[j] = swap;
		}
	}

	/// <summary>
	/// Once the friends are known, the gifts and gift requests among the player's app requests are
	/// received (each once).
	/// </summary>
	private void OnFriendsDataUpdated(bool error)
	{
		if (error || !SocialManager.IsFacebookAuthenticated)
		{
			return;
		}
		WellezoMiSocial.GetRequests((requests, delete) =>
		{
			_deleteRequest = delete;
			foreach (Dictionary<string, object> request in requests)
			{
				Dictionary<string, object> data = Legacy.Wellezo.Dravalin.ZMiniJSON.Json.Deserialize(request.GetOrDefault("data", string.Empty)) as Dictionary<string, object>;
				string type = data != null ? data.GetOrDefault("type", string.Empty) : string.Empty;
				if ((type == "gift" || type == "welcome_gift" || type == "thanks_gift" || type == "gift_request") && _receivedRequestIds.Add(request.GetOrDefault("id", string.Empty)))
				{
					int count;
					Receive(new Gift { requestId = request.GetOrDefault("id", string.Empty), fromId = ((Dictionary<string, object>)request["from"]).GetOrDefault("id", string.Empty), type = type, count = int.TryParse(data.GetOrDefault("count", "1"), out count) ? count : 1, timestamp = SVTime.CurrentUnix() });
				}
			}
		});
	}

	/// <summary>
	/// The app requests of these gifts or requests are dealt with: they are deleted.
	/// </summary>
	private void DeleteAppRequests(List<Gift> gifts)
	{
		foreach (Gift gift in gifts)
		{
			if (_deleteRequest != null && gift.requestId != null)
			{
				_deleteRequest(gift.requestId);
			}
		}
	}

	/// <summary>
	/// Keeps a gift or request received from a friend.
	/// </summary>
	public void Receive(Gift gift)
	{
		if (gift.friend == null)
		{
			gift.friend = GetFriend(gift.fromId);
		}
		if (gift.type == "gift_request")
		{
			_requests.Add(gift);
		}
		else
		{
			_gifts.Add(gift);
		}
	}

	/// <summary>
	/// The unexpired gifts from known friends; newest first when sorted.
	/// </summary>
	public List<Gift> GetGiftsToAccept(bool sort = false)
	{
		List<Gift> gifts = _gifts.FindAll(g => g.friend != null && !g.IsExpired(GiftExpirySeconds));
		if (sort)
		{
			gifts.Sort((a, b) => b.timestamp.CompareTo(a.timestamp));
		}
		return gifts;
	}

	public List<Gift> GetGiftRequests()
	{
		return _requests.FindAll(r => r.friend != null);
	}

	public bool AnyGiftsToAccept()
	{
		return GetGiftsToAccept().Count > 0;
	}

	public bool AnyGiftRequests()
	{
		return GetGiftRequests().Count > 0;
	}

	/// <summary>
	/// The friend with this Facebook user id.
	/// </summary>
	public Friend GetFriend(string userId)
	{
		if (SocialManager.Instance == null)
		{
			return null;
		}
		return SocialManager.Instance.GetFriendBySnIdAndUserId(WellezoConvert.ToStringInvariant(1), userId);
	}

	/// <summary>
	/// The gifts were accepted (their seeds handed out by the caller): they are gone.
	/// </summary>
	public void AcceptGifts(List<Gift> gifts, string source)
	{
		foreach (Gift gift in gifts)
		{
			_gifts.Remove(gift);
		}
		DeleteAppRequests(gifts);
		if (StatManager.Instance != null)
		{
			StatManager.Instance.TrackCount("gifting", "gift_accepted", source, gifts.Count);
		}
	}

	public void DeleteRequests(List<Gift> requests)
	{
		foreach (Gift request in requests)
		{
			_requests.Remove(request);
		}
		DeleteAppRequests(requests);
	}

	/// <summary>
	/// Sends a speed seed gift to each of these friends (Facebook user ids); the callback gets
	/// whether it was sent and to whom.
	/// </summary>
	public void SendGifts(List<string> userIds, Action<bool, List<string>> callback)
	{
		Send("gift", userIds, callback);
	}

	/// <summary>
	/// Thanks the friend (Facebook user id) with a gift.
	/// </summary>
	public void SendThanksGift(string userId, Action<bool, List<string>> callback)
	{
		Send("thanks_gift", new List<string> { userId }, callback);
	}

	/// <summary>
	/// Sends giftCount welcome gifts to each of these friends (Facebook user ids).
	/// </summary>
	public void SendWelcomeGifts(List<string> userIds, Action<bool, List<string>> callback, int giftCount = 1)
	{
		Send("welcome_gift", userIds, callback, giftCount);
	}

	private void Send(string type, List<string> userIds, Action<bool, List<string>> callback, int giftCount = 1)
	{
		if (!SocialManager.IsFacebookAuthenticated || userIds == null || userIds.Count == 0)
		{
			if (callback != null)
			{
				callback(false, null);
			}
			return;
		}
		Dictionary<string, string> args = new Dictionary<string, string> { { "type", type }, { "count", giftCount.ToStringInvariant() } };
		WellezoMiSocial.SendRequestToFriendsWithSnuids(userIds, ZDKSNID.Facebook, ZLoc.T("Dialogs", "MFS_FB_SpeedSeedSend_Title", null), ZLoc.T("Dialogs", "MFS_FB_SpeedSeedSend_Msg", null), args, sentTo =>
		{
			OnSentGifts(sentTo, type == "welcome_gift");
			GiftSentHandler(type, sentTo.Count * giftCount);
			if (callback != null)
			{
				callback(true, sentTo);
			}
		}, () =>
		{
			if (callback != null)
			{
				callback(false, null);
			}
		});
	}

	/// <summary>
	/// Gifts were sent to these friends: their requests are answered, and those who never got one
	/// count as having had their first-time gift.
	/// </summary>
	public void OnSentGifts(List<string> userIds, bool welcome)
	{
		foreach (string userId in userIds)
		{
			DeleteAppRequests(_requests.FindAll(r => r.fromId == userId));
			_requests.RemoveAll(r => r.fromId == userId);
			_firstTimeFriends.Add(userId);
		}
	}

	/// <summary>
	/// Gift requests were sent to these friends.
	/// </summary>
	public void OnSentRequests(List<string> userIds)
	{
		GiftRequestSentHandler("gift_request", userIds.Count);
	}

	/// <summary>
	/// Marks the friends with no gift from the player yet, for the first-time gifts.
	/// </summary>
	public void TryPrimeFirstTimeFriendList()
	{
		foreach (Gift gift in _gifts)
		{
			gift.isSpecialFirstTime = gift.friend != null && !_firstTimeFriends.Contains(gift.fromId);
		}
	}

	public bool Is3xAvailable(string userId)
	{
		long last;
		return !_last3xSend.TryGetValue(userId, out last) || SVTime.CurrentUnix() - last >= ThreeXCooldownSeconds;
	}

	public void Use3xSend(string userId)
	{
		_last3xSend[userId] = SVTime.CurrentUnix();
	}

	/// <summary>
	/// Whether a gift from this player (id) can be tripled: the sender is a Facebook friend.
	/// </summary>
	public bool CanReceive3xFromFriend(string playerId)
	{
		return SocialManager.Instance != null && SocialManager.Instance.GetFriendByPID(playerId) != null && SocialManager.IsFacebookAuthenticated;
	}
}
