/*
 * Adjusts a market card for an exclusive offer. Setup decides whether this add-on's buy button
 * shows and whether the card is locked or draggable, with separate rules for heroes and for mills,
 * decorations and workshops. OnBuyClick logs a stat and closes the market. It then starts an
 * in-app purchase when the item has a card-data proto id, and opens the market dialog for the
 * card's item. Setup must run first, since OnBuyClick reads the stored card and item.
 */
using UnityEngine;

using Legacy.Wellezo.Dravalin;
using Legacy.Wellezo.Dravalin.ZLocalization;

public class MarketCardExtra_BonoExclusive : MarketCardExtra {

    public GameObject BuyButton;
    public UILabel BuyLabel;
    public UILabel Description;

    public override void Setup(MarketCard marketCard, IProtoMarketItem marketItem) {
        base.Setup(marketCard, marketItem);
        
        // Stays false for other item types, so BuyButton ends hidden for them.
        bool buyButtonVisible = false;
        bool isGranted = _marketItem.isGranted;
        if(Description != null) {
            Description.text = ZLoc.T2("Item", marketCard.ItemId + "_MarketCardExtra");
        }

        // Need to consider hero house that is already buy but not built
        if(_marketItem is ProtoHero) {
            ProtoHero hero = (ProtoHero)_marketItem;

            // These defaults stand when the related house item is missing or not shown in the
            // market, so a granted hero then leaves the card unlocked.
            bool isHouseInWorld = true;
            bool isHouseShow = false;
            IProtoMarketItem marketItemRelated = PelneVexDatabase.GetDataByTypeAndId<IProtoMarketItem>(hero.heroHouse);
            if(marketItemRelated != null && marketItemRelated.showInMarket) {

                isHouseInWorld = SVEntitiesManager.GetWorldEntitiesByProtoId(hero.heroHouse).Count > 0;

                // if one house is inworld and another house panel is of, house is buy but not built
                if(isHouseInWorld) {
                    HeroHouse heroHouse = HeroManager.Instance.GetHouse(hero.heroHouse);
                    if (heroHouse == null || !heroHouse.gameObject.activeSelf) {
                        isHouseShow = true;
                    }
                }
            }

            // Example: the hero is granted and a house entity exists, but its HeroHouse is
            // inactive. isHouseShow is then true, so the card locks.
            _marketCard.IsLocked = isGranted && (!isHouseInWorld || isHouseShow);

            buyButtonVisible = !isGranted;

            if(_marketCard.buyButton != null)
            {
                // The card's own buy button and this add-on's button are shown oppositely.
                _marketCard.buyButton.gameObject.SetActive(!buyButtonVisible);    
            }

            if(BuyLabel != null && _marketCard.unlockedReadouts != null &&  _marketCard.unlockedReadouts.costLabels.Length > 0 && _marketCard.unlockedReadouts.costLabels[0] != null)
            {
                BuyLabel.text = _marketCard.unlockedReadouts.costLabels[0].text;
            }
        }

        if(_marketItem is ProtoMill || _marketItem is ProtoDecoration || _marketItem is ProtoWorkshop) {
            bool isUsed = InventoryHelper.GrantedMarketItems.IsItemUsed((_marketItem as ProtoData).id);

            buyButtonVisible = !isGranted && !isUsed;
            _marketCard.IsLocked = isUsed;

            // The null check lets this run when no BackPorchManager exists; a stored copy alone is
            // enough to allow dragging.
            bool stored = BackPorchManager.Instance != null && BackPorchManager.Instance.GetStoredCount((_marketItem as ProtoData).id) > 0;
            _marketCard.IsDragEnabled = isGranted || stored;

            _marketCard.lockLabel.gameObject.SetActive(!buyButtonVisible);
            _marketCard.costTable.gameObject.SetActive(!buyButtonVisible);
        }

        BuyButton.SetActive(buyButtonVisible);
    }

    public void OnBuyClick() {
        string marketItemId = string.Empty;
        if(_marketItem != null && _marketItem is ProtoData) {
            marketItemId = (_marketItem as ProtoData).id;
        }
        
        StatManager.Instance.TrackCount("game_actions", PurchaseMOTD.STAT_TOKEN, "purchase_actions", "click_buy", marketItemId, "market");

        _marketCard.CloseMarket();

        // MOTD Card uses CDP to find IAP item, which is kinda old, but works. Here we will just search directly for the iap proto
        string key = _marketItem.cardDataProtoId;
        // With no card-data proto id, no purchase starts, but the market dialog below still opens.
        if (key != null) {
            ProtoInAppPurchase iap_protos = PelneVexDatabase.GetDataByTypeAndId<ProtoInAppPurchase>(key);
            GameMECOManager.Singleton.PurchaseItem(iap_protos.itemCode);
        }


        Market.OpenDialog(_marketCard.ItemId);
    }
}
