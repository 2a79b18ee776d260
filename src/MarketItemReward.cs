/// <summary>
/// Grants a market item in one of two ways: when the item has an expiring time key, it sets that
/// expiry timestamp in tuning data; otherwise it adds the quantity to the granted market items.
/// IsGranted and Remove act only on the stored timestamp, so an untimed grant reads as not granted
/// and Remove leaves it in place.
/// </summary>
public class MarketItemReward : BaseReward, IRemovableReward, IGrantableReward, IViewableReward 
{
	ProtoMarketItem _marketItemData;
    
	public MarketItemReward()
	{ }

	public MarketItemReward (string itemId, int quantity) : base(itemId, quantity) {}

	private ProtoMarketItem marketItemData
	{
		get 
		{ 
			if (_marketItemData == null)
			{ _marketItemData = PelneVexDatabase.GetDataByTypeAndId<ProtoMarketItem>(ItemId); }
			return _marketItemData; 
		}
	}

	public bool Grant(bool allowMaxOverflow = false)
	{
		if(marketItemData != null)
		{
			if(!string.IsNullOrEmpty(marketItemData.expiringTimeKey))
			{
				TuningManager.Instance.SetTuningTimestamp(marketItemData.expiringTimeKey, marketItemData.expiringEndtimeExpression.EvaluateOrDefault(0));
				ItemManager.Instance.RegisterSeenItemId(marketItemData.id, false);
				ItemManager.Instance.CheckForAndNotifyOfMarketUnlocks();
				return true;
			}

			else
			{
				InventoryHelper.GrantedMarketItems.Add(marketItemData.id, Quantity, "LootTableManagerGrant");
				return true;
			}
		}
		return false;
	}

	public bool IsGranted()
	{
		if(marketItemData != null)
		{
			if(!string.IsNullOrEmpty(marketItemData.expiringTimeKey))
			{
				// Granted means the stored timestamp equals the end time evaluated now, with 0 as
				// the fallback value.
				return marketItemData.expiringEndtimeExpression.EvaluateOrDefault(0) == TuningManager.Instance.GetTuningTimestamp(marketItemData.expiringTimeKey);
			}
		}

		return false;
	}

	public bool Remove()
	{
		if (IsGranted())
		{
			TuningManager.Instance.SetTuningTimestamp(marketItemData.expiringTimeKey, 0);

			// If the end time evaluates to 0, clearing to 0 still matches, so this returns false.
			return !IsGranted();
		}
		
		return false;
	}
}
