using System;
using System.Collections.Generic;
using System.Linq;
using Legacy.Wellezo.Dravalin.MarketV2Entity;
using UnityEngine;

/// <summary>
/// What the social center shows, kept between openings: the friends to display, in the chosen
/// order, and the inbox (friend invites, gifts, bundled invite rewards, the news entry).
/// </summary>
public class SocialCenterCacheManager : MonoBehaviour
{
	/// <summary>
	/// Orders of the friends list.
	/// </summary>
	public enum FriendSortType
	{
		ResortRating,
		Level,
		HelicopterHelps
	}

	public static SocialCenterCacheManager Instance { get; private set; }

	public static event Action OnFriendsListUpdated;

	public static event Action OnInboxMessagesUpdated;

	/// <summary>
	/// The friends shown, in the last chosen order; null until loaded.
	/// </summary>
	public List<GraphFriend> FriendsToDisplay { get; private set; }

	public FriendSortType LastSortType { get; private set; }

	/// <summary>
	/// Friends the player has seen in the list.
	/// </summary>
	private readonly HashSet<string> _seenFriends = new HashSet<string>();

	private List<BaseInboxMessage> _inboxMessages;

	private List<MarketV2EntitySocial> _gifts = new List<MarketV2EntitySocial>();

	private List<MarketV2EntitySocial> _inviteRewards = new List<MarketV2EntitySocial>();

	private void Awake()
	{
		Instance = this;
	}

	private void OnEnable()
	{
		GraphManager.OnFriendsListUpdated += OnGraphFriendsListUpdated;
	}

	private void OnDisable()
	{
		GraphManager.OnFriendsListUpdated -= OnGraphFriendsListUpdated;
	}

	private void OnDestroy()
	{
		if (Instance == this)
		{
			Instance = null;
		}
	}

	private void OnGraphFriendsListUpdated()
	{
		CheckUpdateFriendsList();
		RebuildInbox();
	}

	public bool AreFriendsLoaded()
	{
		return FriendsToDisplay != null;
	}

	/// <summary>
	/// Takes the friends whose game data is known from the friend graph when it has them, and the
	/// player.
	/// </summary>
	public void CheckUpdateFriendsList()
	{
		if (GraphManager.Instance == null || !GraphManager.Instance.Friends.IsInitialized())
		{
			if (GraphManager.Instance != null && GraphManager.CheckGraphServiceAvailable())
			{
				GraphManager.Instance.Friends.Refresh();
			}
			return;
		}
		FriendsToDisplay = new List<GraphFriend>(GraphManager.Instance.Friends.All.Where(friend => friend.FriendData != null));
		// The player's own row: the way home while visiting.
		if (SocialManager.Instance != null)
		{
			FriendsToDisplay.Add(new GraphFriend(SocialManager.Instance.PlayerAsFriend));
		}
		SortAppFriends(LastSortType);
	}

	/// <summary>
	/// Orders the friends: best resort rating, level or helicopter helps first; friends not seen
	/// yet before the others.
	/// </summary>
	public void SortAppFriends(FriendSortType sortType)
	{
		LastSortType = sortType;
		if (FriendsToDisplay != null)
		{
			FriendsToDisplay.Sort(delegate(GraphFriend a, GraphFriend b)
			{
				bool aNew = !_seenFriends.Contains(a.PlayerId);
				bool bNew = !_seenFriends.Contains(b.PlayerId);
				if (aNew != bNew)
				{
					return aNew ? -1 : 1;
				}
				return SortValue(b, sortType).CompareTo(SortValue(a, sortType));
			});
		}
		if (OnFriendsListUpdated != null)
		{
			OnFriendsListUpdated();
		}
	}

	private static long SortValue(GraphFriend friend, FriendSortType sortType)
	{
		Friend data = friend.FriendData;
		if (data == null)
		{
			return -1;
		}
		switch (sortType)
		{
			case FriendSortType.Level:
				return data.Level;
			case FriendSortType.HelicopterHelps:
				return data.HelpsSent;
			default:
				return data.NumLikes;
		}
	}

	public void MarkAppFriendsAsSeen()
	{
		if (FriendsToDisplay == null)
		{
			return;
		}
		foreach (GraphFriend friend in FriendsToDisplay)
		{
			_seenFriends.Add(friend.PlayerId);
		}
	}

	public bool AreInboxMessagesLoaded()
	{
		return _inboxMessages != null;
	}

	/// <summary>
	/// Fetches the friend requests, gifts and invite rewards sent to the player, then rebuilds the
	/// inbox.
	/// </summary>
	public void CheckUpdateInboxList()
	{
		RebuildInbox();
		if (GraphManager.Instance != null)
		{
			GraphManager.Instance.Invites.Refresh();
		}
		if (SocialGiftManager.Instance == null)
		{
			return;
		}
		SocialGiftManager.Instance.RefreshReceivedSocialGifts(false, delegate(List<MarketV2EntitySocial> gifts)
		{
			_gifts = gifts ?? new List<MarketV2EntitySocial>();
			RebuildInbox();
		});
		SocialGiftManager.Instance.RefreshReceivedInviteRewards(false, delegate(List<MarketV2EntitySocial> rewards)
		{
			_inviteRewards = rewards ?? new List<MarketV2EntitySocial>();
			RebuildInbox();
		});
	}

	private void RebuildInbox()
	{
		List<BaseInboxMessage> messages = new List<BaseInboxMessage>();
		if (GraphManager.Instance != null)
		{
			foreach (GraphIncomingInvite invite in GraphManager.Instance.Invites.Incoming)
			{
				messages.Add(new GraphInviteInboxMessage(invite));
			}
		}
		foreach (MarketV2EntitySocial gift in _gifts)
		{
			messages.Add(new MarketItemInboxMessage(gift));
		}
		if (_inviteRewards.Count > 0)
		{
			BundledInvitesV2GiftInboxMessage bundle = new BundledInvitesV2GiftInboxMessage(MarketItemInboxMessage.InviteRewardIdentifier);
			foreach (MarketV2EntitySocial reward in _inviteRewards)
			{
				bundle.AddMessage(new MarketItemInboxMessage(reward));
			}
			messages.Add(bundle);
		}
		messages.Add(new NewsInboxMessage());
		messages.RemoveAll(m => !m.IsActive && !(m is NewsInboxMessage));
		messages.Sort((a, b) => b.Priority.CompareTo(a.Priority));
		_inboxMessages = messages;
		if (OnInboxMessagesUpdated != null)
		{
			OnInboxMessagesUpdated();
		}
	}

	public List<BaseInboxMessage> GetInboxMessages()
	{
		return _inboxMessages != null ? new List<BaseInboxMessage>(_inboxMessages) : new List<BaseInboxMessage>();
	}

	public bool HasAnyInboxMessages()
	{
		return _inboxMessages != null && _inboxMessages.Exists(m => m.IsActive);
	}

	public int GetUnreadInboxMessageCount()
	{
		if (_inboxMessages == null)
		{
			return 0;
		}
		int count = 0;
		foreach (BaseInboxMessage message in _inboxMessages)
		{
			if (message.IsActive && !message.IsRead)
			{
				count++;
			}
		}
		return count;
	}
}
