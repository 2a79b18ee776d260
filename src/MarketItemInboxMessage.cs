using System;
using Legacy.Wellezo.Dravalin.MarketV2Entity;
using Legacy.Wellezo.Dravalin.ZLocalization;

/// <summary>
/// A gift in the inbox: a social market item sent to the player. Accepting it grants its item
/// and closes the market item; it is active until accepted or expired.
/// </summary>
public class MarketItemInboxMessage : BaseInboxMessage, IAcceptableGiftInboxMessage, IExpirableInboxMessage
{
	/// <summary>
	/// The generic identifier of invite reward gifts, which the inbox bundles.
	/// </summary>
	public const string InviteRewardIdentifier = "inviteReward";

	public const string GiftIdentifier = "gift";

	private bool _accepted;

	public MarketItemInboxMessage(MarketV2EntitySocial marketItem)
	{
		MarketItem = marketItem;
		Reward = new ItemReward(marketItem.ItemId, marketItem.Amount);
	}

	public MarketV2EntitySocial MarketItem { get; private set; }

	public ItemReward Reward { get; private set; }

	public string Reason
	{
		get { return ZLoc.T("Dialogs", "SocialCenter_Gift_Description"); }
	}

	public override Friend Sender
	{
		get { return SocialManager.Instance != null ? SocialManager.Instance.GetFriendByPID(SenderId) : null; }
	}

	public override string SenderId
	{
		get { return MarketItem.OwnerId; }
	}

	public override bool IsActive
	{
		get { return !_accepted && !MarketItem.IsExpired(); }
	}

	public override string MessageId
	{
		get { return MarketItem.ParentItem.MarketId; }
	}

	public override string GenericIdentifier
	{
		get { return MarketItem is MarketV2EntityInviteReward ? InviteRewardIdentifier : GiftIdentifier; }
	}

	public bool DoesExpire
	{
		get { return SocialGiftManager.Instance != null; }
	}

	public int SecondsUntilExpiry
	{
		get
		{
			long expiry = SocialGiftManager.Instance.GetEntityExpirationForReceiver(MarketItem);
			return (int)Math.Max(0L, expiry - SocialGiftManager.FeatureTime);
		}
	}

	public override void MarkRead()
	{
		base.MarkRead();
		if (SocialGiftManager.Instance != null)
		{
			SocialGiftManager.Instance.MarkMarketItemViewed(MarketItem);
		}
	}

	public void AcceptGift(Action<bool> callback = null)
	{
		if (!IsActive)
		{
			if (callback != null)
			{
				callback(false);
			}
			return;
		}
		_accepted = true;
		MarketItem.GrantAndClose();
		if (SocialGiftManager.Instance != null)
		{
			SocialGiftManager.Instance.MarkEntityAccepted(MarketItem);
		}
		if (callback != null)
		{
			callback(true);
		}
	}
}
