/*
 * On Awake it enables itself and shows the current free gift's icon. The id is looked up as an
 * inventory item first, then as a market item. If no atlas holds the icon, the sprite keeps its
 * previous atlas and name.
 */
using Legacy.Wellezo.Dravalin;
using Wellezo.Core.Util;

public class FreeGiftWithPurchaseSprite : UISprite
{	
	protected override void Awake()
	{
		enabled = true;
		
		var atlas = null as UIAtlas;
		
		string itemId = FreeGiftWithPurchase.GetFreeGiftItem();
		
		//find the free item in our db as it could be a market item or regular
		ProtoInventoryItem item = PelneVexDatabase.GetDataByTypeAndId<ProtoInventoryItem>(itemId);
		IProtoMarketItem marketItem = PelneVexDatabase.GetDataByTypeAndId<IProtoMarketItem>(itemId);
		
		if (item != null)
		{
			atlas = SVUIManager.Instance.GetAtlasForSpriteName(item.Icon);
			if (atlas != null)
			{
				this.atlas = atlas;
				spriteName = item.Icon;
			}
		}
		else if (marketItem != null)
		{
			atlas = SVUIManager.Instance.GetAtlasForSpriteName(marketItem.marketIcon);
			if (atlas != null)
			{
				this.atlas = atlas;
				spriteName = marketItem.marketIcon;
			}
		}
	}
}
