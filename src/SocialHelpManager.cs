using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Help requests on the wholesaler's orders: the player asks friends (everyone, or the alliance)
/// to fill an order; a friend fills it on a visit; the player collects and thanks the helper with
/// a gift. Requests travel as reverse trading offers; fulfilments arrive as append-blob messages.
/// </summary>
public class SocialHelpManager : MonoBehaviour
{
	/// <summary>
	/// Keys of a fulfilled request's record.
	/// </summary>
	public const string kZid = "zid";
	public const string kType = "type";
	public const string kGift = "gift";

	/// <summary>
	/// How many help requests a wholesaler visit allows.
	/// </summary>
	public const int RequestsAvailable = 3;

	/// <summary>
	/// The level from which help requests are open.
	/// </summary>
	public const int UnlockLevel = 8;

	public static SocialHelpManager Instance { get; private set; }

	/// <summary>
	/// Raised when requests changed: the player id whose requests changed.
	/// </summary>
	public static event Action<string> HelpRequestsChanged;

	public static event Action<SocialHelpRequestType, TradingOffer, Order> HelpRequested;

	public static event Action<Friend, TradingOffer, Order> HelpFulfilled;

	/// <summary>
	/// The player's own requests, by "orderboard:index".
	/// </summary>
	private readonly Dictionary<string, SocialHelpRequest> _myRequests = new Dictionary<string, SocialHelpRequest>();

	/// <summary>
	/// The fulfilled requests, by "orderboard:index": helper, type, whether the gift was sent.
	/// </summary>
	private readonly Dictionary<string, Dictionary<string, object>> _fulfilled = new Dictionary<string, Dictionary<string, object>>();

	/// <summary>
	/// Friends' open requests, by player id.
	/// </summary>
	private readonly Dictionary<string, List<SocialHelpRequest>> _friendRequests = new Dictionary<string, List<SocialHelpRequest>>();

	private int _totalTimesHelped;

	private bool _waitingForResponse;

	private void Awake()
	{
		Instance = this;
	}

	private void OnDestroy()
	{
		if (Instance == this)
		{
			Instance = null;
		}
	}

	private static string Key(string orderboardId, int index)
	{
		return orderboardId + ":" + index;
	}

	public void Log(string message)
	{
		Debug.Log("[SocialHelp] " + message);
	}

	public static void RaiseHelpRequestsChanged(string playerId)
	{
		if (HelpRequestsChanged != null)
		{
			HelpRequestsChanged(playerId);
		}
	}

	public static void RaiseHelpRequested(SocialHelpRequestType type, TradingOffer offer, Order order)
	{
		if (Instance != null)
		{
			Instance._waitingForResponse = false;
		}
		if (HelpRequested != null)
		{
			HelpRequested(type, offer, order);
		}
		RaiseHelpRequestsChanged(SVGameManager.PlayerIDString);
	}

	public static void RaiseHelpFulfilled(Friend requester, TradingOffer offer, Order order)
	{
		if (Instance != null)
		{
			Instance._totalTimesHelped++;
		}
		if (HelpFulfilled != null)
		{
			HelpFulfilled(requester, offer, order);
		}
		if (requester != null)
		{
			RaiseHelpRequestsChanged(requester.PlayerID);
		}
	}

	public bool IsFeatureAvailable()
	{
		return SVLevelManager.Instance != null && SVLevelManager.Instance.Level >= UnlockLevel;
	}

	public int GetTotalNumberofRequestsAvailable()
	{
		return RequestsAvailable;
	}

	public int GetTotalRequestsSent()
	{
		return _myRequests.Count + _fulfilled.Count;
	}

	public int GetTotalTimesHelped()
	{
		return _totalTimesHelped;
	}

	public bool IsWaitingForHelpRequestResponse()
	{
		return _waitingForResponse;
	}

	/// <summary>
	/// The kind of request the player's next request is: the alliance first when in one, else
	/// everyone.
	/// </summary>
	public SocialHelpRequestType GetNextRequestType(string orderboardId)
	{
		if (GetTotalRequestsSent() >= GetTotalNumberofRequestsAvailable())
		{
			return SocialHelpRequestType.None;
		}
		return AllianceManager.InAlliance ? SocialHelpRequestType.Club : SocialHelpRequestType.All;
	}

	/// <summary>
	/// Posts a help request on the order.
	/// </summary>
	public void AskForHelp(string orderboardId, int index)
	{
		SocialHelpRequestType type = GetNextRequestType(orderboardId);
		if (type == SocialHelpRequestType.None)
		{
			return;
		}
		SocialHelpRequest request = new SocialHelpRequest(type, orderboardId, index);
		_myRequests[Key(orderboardId, index)] = request;
		_waitingForResponse = true;
		request.Send();
		RaiseHelpRequestsChanged(SVGameManager.PlayerIDString);
	}

	/// <summary>
	/// The type of the player's open request on this order slot, None when there is none.
	/// </summary>
	public SocialHelpRequestType IsRequestActive(string playerId, int index)
	{
		if (SocialManager.IsMe(playerId))
		{
			foreach (SocialHelpRequest request in _myRequests.Values)
			{
				if (request._orderIndex == index && request._state == SocialHelpRequestState.Requested && request._expires >= SVTime.CurrentUnix())
				{
					return request._type;
				}
			}
			return SocialHelpRequestType.None;
		}
		List<SocialHelpRequest> requests;
		if (_friendRequests.TryGetValue(playerId, out requests))
		{
			SocialHelpRequest request = requests.Find(r => r._orderIndex == index);
			if (request != null)
			{
				return request._type;
			}
		}
		return SocialHelpRequestType.None;
	}

	public void CancelRequestIfActive(string playerId, int index)
	{
		foreach (KeyValuePair<string, SocialHelpRequest> pair in new List<KeyValuePair<string, SocialHelpRequest>>(_myRequests))
		{
			if (pair.Value._orderIndex == index)
			{
				pair.Value.Cancel();
				_myRequests.Remove(pair.Key);
				RaiseHelpRequestsChanged(playerId);
			}
		}
	}

	/// <summary>
	/// Sends the player's open requests on this orderboard again, for longer.
	/// </summary>
	public void ExtendCurrentRequests(string orderboardId)
	{
		foreach (SocialHelpRequest request in _myRequests.Values)
		{
			if (request._orderboardId == orderboardId)
			{
				request.Extend();
			}
		}
	}

	/// <summary>
	/// The fulfilled record of this order slot, null when it was not fulfilled.
	/// </summary>
	public Dictionary<string, object> IsRequestFulfilled(string orderboardId, int index)
	{
		Dictionary<string, object> record;
		return _fulfilled.TryGetValue(Key(orderboardId, index), out record) ? record : null;
	}

	/// <summary>
	/// Whether the helper of this fulfilled slot can still be thanked with a gift.
	/// </summary>
	public bool IsGiftAvailable(string orderboardId, int index)
	{
		Dictionary<string, object> record = IsRequestFulfilled(orderboardId, index);
		return record != null && !record.GetOrDefault(kGift, false);
	}

	/// <summary>
	/// Thanks the helper of this slot with a gift: a Facebook thanks gift, which the helper accepts
	/// among their gifts.
	/// </summary>
	public void SendGift(string orderboardId, int index)
	{
		Dictionary<string, object> record = IsRequestFulfilled(orderboardId, index);
		if (record == null)
		{
			return;
		}
		record[kGift] = true;
		Friend helper = SocialManager.Instance.GetFriendByPID(record.GetOrDefault(kZid, string.Empty));
		if (helper != null && FacebookGiftingManager.Instance != null)
		{
			FacebookGiftingManager.Instance.SendThanksGift(helper.UserId, null);
		}
		RaiseHelpRequestsChanged(SVGameManager.PlayerIDString);
	}

	/// <summary>
	/// A friend filled one of the player's requests (an append-blob message with the request).
	/// </summary>
	public void ProcessAppendBlobMessage(string data)
	{
		SocialHelpRequest request = new SocialHelpRequest();
		request.Deserialize(data);
		string key = Key(request._orderboardId, request._orderIndex);
		SocialHelpRequest mine;
		if (!_myRequests.TryGetValue(key, out mine))
		{
			return;
		}
		mine._state = SocialHelpRequestState.Fulfilled;
		mine.Collect();
	}

	/// <summary>
	/// The request was collected: it counts as fulfilled by its helper.
	/// </summary>
	public void MarkRequestAsCollected(SocialHelpRequest request)
	{
		string key = Key(request._orderboardId, request._orderIndex);
		_myRequests.Remove(key);
		_fulfilled[key] = new Dictionary<string, object>
		{
			{ kZid, request.GetHelperZid() },
			{ kType, request._type.ToString() },
			{ kGift, false },
		};
		RaiseHelpRequestsChanged(SVGameManager.PlayerIDString);
	}

	/// <summary>
	/// Fetches the open requests of these players (ids separated by commas).
	/// </summary>
	public void FetchSocialRequestsByZids(string playerIds)
	{
		if (string.IsNullOrEmpty(playerIds) || TradingManager.Instance == null)
		{
			return;
		}
		HashSet<string> wanted = new HashSet<string>(playerIds.Split(','));
		TradingManager.Instance.FetchAdvertisedOffers(delegate(List<TradingOffer> offers)
		{
			foreach (string playerId in wanted)
			{
				_friendRequests.Remove(playerId);
			}
			if (offers != null)
			{
				foreach (TradingOffer offer in offers)
				{
					if (offer.IsReverseAuction && wanted.Contains(offer.sellerZid))
					{
						List<SocialHelpRequest> list;
						if (!_friendRequests.TryGetValue(offer.sellerZid, out list))
						{
							list = new List<SocialHelpRequest>();
							_friendRequests[offer.sellerZid] = list;
						}
						list.Add(new SocialHelpRequest(offer));
					}
				}
			}
			foreach (string playerId in wanted)
			{
				RaiseHelpRequestsChanged(playerId);
			}
		}, null, true);
	}

	/// <summary>
	/// The player's open (unexpired) requests.
	/// </summary>
	public List<SocialHelpRequest> GetSocialRequestsForPlayer(string playerId)
	{
		List<SocialHelpRequest> requests;
		if (!_friendRequests.TryGetValue(playerId, out requests))
		{
			return new List<SocialHelpRequest>();
		}
		return requests.FindAll(r => r._expires >= SVTime.CurrentUnix());
	}

	/// <summary>
	/// Whether the friend shows the help badge: they have open requests. wasShown stays false.
	/// </summary>
	public bool ShouldShowBadgingForPlayer(Friend friend, out bool wasShown)
	{
		wasShown = false;
		if (friend == null || !IsFeatureAvailable())
		{
			return false;
		}
		return GetSocialRequestsForPlayer(friend.PlayerID).Count > 0;
	}
}
