using System.Collections.Generic;
using Legacy.Wellezo.Dravalin.MarketV2Entity;
using Legacy.Wellezo.Dravalin.ZLocalization;

/// <summary>
/// Bundled invites v2 gift inbox message. Bundles together all invites v2 gifts.
/// Also handles sorting the bundled gifts since we can have multiple invites off of the same mods
/// (6 remind, 28 remind, etc.).
/// </summary>
public class BundledInvitesV2GiftInboxMessage : BundledInboxMessage, IAcceptableGiftInboxMessage
{
	// Ordered list of inner message keys (keys to _innerMessages dictionary).
	private List<string> _orderedMessageKeys = new List<string>();

	public BundledInvitesV2GiftInboxMessage(string bundleId) : base(bundleId) { }

	/// <summary>
	/// The reason for this gift.
	/// </summary>
	public string Reason
	{
		get
		{
			return ZLoc.T2("Dialogs", "SocialCenter_InvitesV2Gift_Description", new object[]
			{
				"num", _innerMessages.Count,
				"moment", ZLoc.TK("Dialogs", "SocialCenter_StoryMoment", string.Empty, _innerMessages.Count)
			});
		}
	}

	/// <summary>
	/// The item reward for this gift.
	/// </summary>
	public ItemReward Reward { get; private set; }

	/// <summary>
	/// Can we add the message (make sure it's an invites v2 reward).
	/// </summary>
	public override bool CanAddMessage(BaseInboxMessage message)
	{
		return base.CanAddMessage(message) && message is MarketItemInboxMessage &&
			(message as MarketItemInboxMessage).MarketItem is MarketV2EntityInviteReward;
	}

	/// <summary>
	/// Called on add, and then on remove to recalculate all aggregated data.
	/// </summary>
	protected override void UpdateMessageList()
	{
		base.UpdateMessageList();

		// With every message removed, Reward is cleared and the existing key order is left
		// unchanged.
		if (_innerMessages.Count == 0)
		{
			Reward = null;
			return;
		}

		ItemReward baseReward = (BaseMessage as MarketItemInboxMessage).Reward;
		if (baseReward != null)
		{
			// Quantity starts at zero and the base message's item ID is used for the total.
			// Example: inner rewards of 5 and 10 give a quantity of 15.
			Reward = new ItemReward(baseReward.ItemId, 0, 0);
			foreach (BaseInboxMessage innerMessage in _innerMessages.Values)
			{
				ItemReward innerReward = (innerMessage as MarketItemInboxMessage).Reward;
				if (innerReward != null)
				{
					Reward.Quantity += innerReward.Quantity;
				}
			}
		}

		// order message keys based off quest IDs
		_orderedMessageKeys = new List<string>(_innerMessages.Keys);
		// Rebuilt on every add or remove so that AcceptGift walks the gifts in quest order.
		_orderedMessageKeys.Sort(CompareMessageKeys);
	}

	private int CompareMessageKeys(string key1, string key2)
	{
		MarketV2EntityInviteReward invite1 = GetInviteRewardFromMessage(_innerMessages.GetOrDefault(key1));
		MarketV2EntityInviteReward invite2 = GetInviteRewardFromMessage(_innerMessages.GetOrDefault(key2));

		if (invite1 == null && invite2 == null)
		{
			return 0;
		}
		else if (invite1 == null && invite2 != null)
		{
			// Messages without an invite reward sort before all invite rewards.
			return -1;
		}
		else if (invite1 != null && invite2 == null)
		{
			return 1;
		}
		else
		{
			// Ascending quest ID order. Subtraction may overflow if the IDs are far apart in sign
			// or size.
			return invite1.GetQuestId() - invite2.GetQuestId();
		}
	}

	private MarketV2EntityInviteReward GetInviteRewardFromMessage(BaseInboxMessage message)
	{
		return (message as MarketItemInboxMessage).MarketItem as MarketV2EntityInviteReward;
	}

	#region IAcceptableGiftInboxMessage methods

	public void AcceptGift(System.Action<bool> callback = null)
	{
		if (IsActive)
		{
			// Starts at 1 so the callback cannot fire until every accept below has been started;
			// the final onComplete(true) releases this hold.
			int inflight = 1;
			System.Action<bool> onComplete = (success) =>
			{
				inflight -= 1;
				if (inflight <= 0 && callback != null)
				{
					// Always reports true, even if an inner accept reported failure.
					callback(true);
				}
			};

			for (int i = 0; i < _orderedMessageKeys.Count; i += 1)
			{
				BaseInboxMessage innerMessage = _innerMessages.GetOrDefault(_orderedMessageKeys[i]);
				IAcceptableGiftInboxMessage acceptableMessage = innerMessage as IAcceptableGiftInboxMessage;

				if (acceptableMessage != null && innerMessage.IsActive)
				{
					inflight += 1;
					acceptableMessage.AcceptGift(onComplete);
				}
			}

			onComplete(true);
		}
	}

	public override void MarkOpened()
	{
		// The bundle is marked first, then each gift inside it.
		base.MarkOpened();

		foreach (BaseInboxMessage message in _innerMessages.Values)
		{
			message.MarkOpened();
		}
	}

	#endregion
}
