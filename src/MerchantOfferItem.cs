/*
 * Holds one item an offer requires, with its amount and source; the empty constructor sets amount
 * zero.
 */
using Wellezo.Core.Util;
using UnityEngine;

public class MerchantOfferItem
{
	public string itemId;
	public int amount;
	public string sourceId;
	public MerchantManager.SourceType sourceType;
	
	public MerchantOfferItem(string item_id, int item_amount)
	{
		itemId = item_id;
		amount = item_amount;
	}

	public MerchantOfferItem()
	{
		itemId = string.Empty;
		amount = 0;
	}
}
