/*
 * Backs one IAP card in a purchase MOTD. Initialize receives the ProtoInAppPurchase and the card
 * index, looks up the store listing for its item code, and subscribes to the global
 * purchase-success event, which OnDestroy removes again. The card's bound properties read price,
 * icons, amounts and purchased state from that data. Purchase starts the store purchase, and
 * OnPurchaseSuccessful applies granted heroes and gallery items before raising a change for
 * isPurchased.
 */
using UnityEngine;
using Legacy.Wellezo.Dravalin;
using Wellezo.Payments.IAP;

public class PurchaseMOTDSlotViewModel : ViewModelBase {
    private ProtoInAppPurchase _iapData = null;
    private PurchasableItem _purchasableItem = null;
    private int _index = -1;
    private ProtoData[] _itemsProtoData = null;

    public override void Initialize(ViewModelBase parent, params object[] models) {
        base.Initialize(parent, models);

        _iapData = models[0] as ProtoInAppPurchase;
        // models[1] must be a boxed int; the cast throws for any other type or for null.
        _index = (int) models[1];
        // When no listing matches the item code, getPurchaseCost shows an empty price instead of a
        // DisplayPrice.
        InAppPurchasePackage.instance.InAppPurchaser.PurchasableItemsById.TryGetValue(_iapData.itemCode, out _purchasableItem);

        GameMECOManager.PurchaseSuccessful += OnPurchaseSuccessful;
    }

    private void OnDestroy()
    {
        // The event is static, so without this line later purchases would keep calling into a
        // destroyed card.
        GameMECOManager.PurchaseSuccessful -= OnPurchaseSuccessful;
        base.OnDestroy();
    }

#region External Methods
    public void Purchase() {
        if (_iapData == null) {
            return;
        }

        GameMECOManager.Singleton.PurchaseItem(_iapData.itemCode, 0, string.Empty);
    }
#endregion

#region Events
    public void OnPurchaseSuccessful(string purchasedItemCode, ProtoInAppPurchase protoInAppPurchase) {
        PurchaseMOTDViewModel parent = (_parent as PurchaseMOTDViewModel);
        // Every card subscribes, so each card runs this for any successful purchase, and the main
        // dialog closes before the item code comparison below.
        parent.CloseMainDialog();

        if (_iapData == null) {
            return;
        }

        if (purchasedItemCode.Equals(_iapData.itemCode)) {

            // update state of the data
            for (int i = 0; getItems != null && i < getItems.Length; i++) {
                if (getItems[i] is ProtoHero) {
                    var heroItem = getItems[i] as ProtoHero;
                    // 0 is the fallback end time when the expression yields no value.
                    long expiringEndtime = heroItem.expiringEndtimeExpression.EvaluateOrDefault(0);
                    HeroManager.Instance.SpawnAndIntroduceLocalHero(heroItem.id, expiringEndtime);
                } else if (getItems[i] is IProtoMarketItem) {
                    // open this gallery item

                    var marketItem = getItems[i] as IProtoMarketItem;
                    // The gallery item's end time is recorded under its proto id before its market
                    // dialog opens.
                    TuningManager.Instance.SetTuningTimestamp(
                        (marketItem as ProtoData).id,
                        marketItem.expiringEndtimeExpression.EvaluateOrDefault(0)
                    );

                    Market.OpenDialog(getItems[i].id);
                }
            }
            // Lets bindings re-read isPurchased, which asks the purchase tracker about this item
            // code.
            NotifyPropertyChanged("isPurchased");
        }
    }
#endregion

#region Properties
    public string getPurchaseCost {
        get {
            if (_iapData == null || _purchasableItem == null) {
                return string.Empty;
            }
            return _purchasableItem.DisplayPrice;
        }
    }

    public ProtoData[] getItems {
        get {
            // Built once and then cached. An id with no proto leaves a null entry, so indices
            // still line up with currencyAmounts, and the purchase loop skips null entries because
            // they match neither type check.
            if (_itemsProtoData != null)
            {
                return _itemsProtoData;
            }

            if (_iapData == null || _iapData.currencyAmounts == null)
            {
                return null;
            }

            _itemsProtoData = new ProtoData[_iapData.currencyAmounts.Length];
            for (int i = 0; i < _iapData.currencyAmounts.Length; i++)
            {
                var item = PelneVexDatabase.GetDataByTypeAndId<ProtoData>(_iapData.currencyAmounts[i].Key);
                if (item != null)
                {
                    _itemsProtoData[i] = item;
                }
            }

            return _itemsProtoData;
        }
    }

    public string[] getItemIcons {
        get {
            // Rebuilt on every read; a null entry marks an id that is not an IProtoItem, keeping
            // positions aligned with getItemAmounts.
            if (_iapData == null || _iapData.currencyAmounts == null) {
                return null;
            }
            string[] items = new string[_iapData.currencyAmounts.Length];
            for (int i = 0; i < _iapData.currencyAmounts.Length; i++) {

                var itemInfo = PelneVexDatabase.GetDataByTypeAndId<IProtoItem>(_iapData.currencyAmounts[i].Key);
                // this grabs anything that is IProtoItem derived
                if (itemInfo != null) {
                    items[i] = itemInfo.icon;
                }
            }
            return items;
        }
    }

    public int[] getItemAmounts {
        get {
            if (_iapData == null || _iapData.currencyAmounts == null) {
                return null;
            }
            int[] itemAmounts = new int[_iapData.currencyAmounts.Length];
            for (int i = 0; i < _iapData.currencyAmounts.Length; i++)
            {
                itemAmounts[i] = _iapData.currencyAmounts[i].Value;
            }
            return itemAmounts;
        }
    }

    public bool isPurchased {
        get {
            if (_iapData == null) {
                return false;
            }

            return PlayerPurchaseTracker.IsIAPPurchased(_iapData.itemCode);
        }
    }

    public string getHintText {
        get {
            return _iapData.GetHintText(null);
        }
    }
#endregion
}
