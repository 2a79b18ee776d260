/*
 * Shows a reward slot after a purchase message. Setup records a view stat and forwards all the
 * purchase details to the slot. OK records a click stat and opens the market for the slot's item,
 * but only when the database knows that item as a market item. Both buttons then close the dialog.
 */
using UnityEngine;

public class PurchaseRewardDialog : MonoBehaviour
{
	public const string STAT_PHYLUM = "reward_dialog";

	public PurchaseMOTDSlot rewardSlot;

	public void Setup(PurchaseMOTD purchaseMOTD, ProtoInAppPurchase iapData, string itemID, int itemCount, PurchaseMOTD.Currency currency, int price, string localizedPrice)
	{
		StatManager.Instance.TrackCount("game_actions", PurchaseMOTD.STAT_TOKEN, STAT_PHYLUM, "view");

		if (rewardSlot != null)
		{
			rewardSlot.Setup (purchaseMOTD, iapData, itemID, itemCount, currency, price, localizedPrice);
		}
	}
	
	public void Close()
	{
		SVUIManager.Instance.CloseDialog(gameObject, false);
	}
	
	public void OnCloseClick()
	{
		Close();
	}
	
	public void OnOkClick()
	{
		StatManager.Instance.TrackCount("game_actions", PurchaseMOTD.STAT_TOKEN, STAT_PHYLUM, "click");

		// The market is opened only for items the database resolves as IProtoMarketItem. The
		// dialog closes either way.
		IProtoMarketItem protoMarketItem = PelneVexDatabase.GetDataByTypeAndId<IProtoMarketItem>(rewardSlot.ItemID);
		if (protoMarketItem != null)
		{
			Market.OpenDialog(rewardSlot.ItemID);
		}

		Close();
	}
}
