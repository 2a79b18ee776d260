using System;
using System.Collections.Generic;
using Legacy.Wellezo.Dravalin.MarketV2Model;

namespace Legacy.Wellezo.Dravalin.MarketV2Entity
{
	/// <summary>
	/// A gift or a request from one player (the owner) to another: an amount of an item, kept on a
	/// market item that the receiver closes once it is dealt with.
	/// </summary>
	public class MarketV2EntitySocial : MarketV2EntityBase
	{
		private const string KEY_OWNER = "ownerId";
		private const string KEY_TARGET = "targetId";
		private const string KEY_ITEM = "itemId";
		private const string KEY_AMOUNT = "amount";
		private const string KEY_CREATION_TIME = "creationTime";
		private const string KEY_REQUEST_TYPE = "requestType";

		public string OwnerId;
		public string TargetPlayerId;
		public string ItemId;
		public int Amount;
		public long CreationTime;
		public int RequestType;

		/// <summary>
		/// Set once the gift's amount has been adjusted after it arrived; kept in memory only.
		/// </summary>
		public bool IsFirstTimeGift;

		public MarketV2EntitySocial(MarketDataModel parentItem) : base(parentItem)
		{
		}

		public MarketV2EntitySocial(string ownerId, string targetPlayerId, string itemId, int amount, List<string> tags, int requestType)
		{
			OwnerId = ownerId;
			TargetPlayerId = targetPlayerId;
			ItemId = itemId;
			Amount = amount;
			CreationTime = SVTime.CurrentUnix();
			RequestType = requestType;
			SetTags(tags);
		}

		/// <summary>
		/// Still open on the market and not past its end.
		/// </summary>
		public bool IsActive()
		{
			return _parentItem != null && _parentItem.State == MarketV2ItemState.ACTIVE && !IsExpired();
		}

		public bool IsExpired()
		{
			return _parentItem != null && _parentItem.EndTime.HasValue && NetStatus.GetServerAuthoritativeTime("socialGifts") >= _parentItem.EndTime.Value;
		}

		/// <summary>
		/// The item is one the game knows.
		/// </summary>
		public bool IsItemIdValid()
		{
			return !string.IsNullOrEmpty(ItemId) && PelneVexDatabase.GetDataByTypeAndId<ProtoData>(ItemId) != null;
		}

		public bool HasBeenBought()
		{
			return _parentItem != null && _parentItem.Buys.HasValue && _parentItem.Buys.Value > 0;
		}

		/// <summary>
		/// Closes the market item on the server; the callback gets this entity once the server has
		/// answered.
		/// </summary>
		public void CloseRemotely(Action<MarketV2EntitySocial> callback = null)
		{
			if (_parentItem == null || string.IsNullOrEmpty(_parentItem.MarketId))
			{
				if (callback != null)
				{
					callback(this);
				}
				return;
			}

			MarketV2.Item.Close(_parentItem.MarketId, args =>
			{
				if (callback != null)
				{
					callback(this);
				}
			});
		}

		/// <summary>
		/// Gives the gift's amount of its item to the player, then closes it.
		/// </summary>
		public void GrantAndClose()
		{
			SVPlayer.Instance.GetInventory("currency").Add(ItemId, Amount, "social_gift");
			CloseRemotely();
		}

		protected override bool LoadEntityFromDict(Dictionary<string, object> dict)
		{
			if (dict == null) { return false; }

			OwnerId = dict.GetOrDefault(KEY_OWNER, string.Empty);
			TargetPlayerId = dict.GetOrDefault(KEY_TARGET, string.Empty);
			ItemId = dict.GetOrDefault(KEY_ITEM, string.Empty);
			Amount = dict.GetOrDefault(KEY_AMOUNT, 0);
			CreationTime = dict.GetOrDefault(KEY_CREATION_TIME, 0L);
			RequestType = dict.GetOrDefault(KEY_REQUEST_TYPE, 0);
			return true;
		}

		protected override void SaveEntityToDict(Dictionary<string, object> dict)
		{
			if (OwnerId != null) { dict[KEY_OWNER] = OwnerId; }
			if (TargetPlayerId != null) { dict[KEY_TARGET] = TargetPlayerId; }
			if (ItemId != null) { dict[KEY_ITEM] = ItemId; }
			dict[KEY_AMOUNT] = Amount;
			dict[KEY_CREATION_TIME] = CreationTime;
			dict[KEY_REQUEST_TYPE] = RequestType;
		}
	}
}
