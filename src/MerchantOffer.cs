/*
 * Holds one merchant offer: its level range, pricing, rewards, state and timing, plus an item
 * list. The itemId and amount properties read and write only the first entry of items. Clone makes
 * a shallow copy.
 */
using UnityEngine;
public class MerchantOffer
{
    public const string STATE_WAIT = "wait";

    public const string STATE_COMPLETE = "complete";

    public string id;

    public int minLevel;

    public int maxLevel;

    public int maxSlots;

    public float chances;

    public int bonus;

    public int basePrice;

    public string bestTime;

    public int xp;

    public int coinPrice;

    /// <summary>
    /// Starts as an empty string from the constructor, so a new offer equals neither STATE_WAIT nor
    /// STATE_COMPLETE.
    /// </summary>
    public string state;

    public long dismissTime;

    public int index;

    public string sourceId;

    public MerchantManager.SourceType sourceType;

    public int sourceCount;

    public int xpBonus;

    public long duration;

    public int points;

    public int pointMultiplier;

    public bool isJackpot;

    public ProtoInventoryItem protoItem;

    public string merchantId
    {
        get;
        set;
    }

    public string orderId
    {
        get;
        set;
    }

    public MerchantOfferItem[] items
    {
        get;
        set;
    }

    public int salePrice
    {
        get;
        set;
    }

    /// <summary>
    /// Reads the first item's id, or an empty string when there are no items. The setter first
    /// creates a one-element array holding an item with an empty id and amount 0. So setting amount
    /// and then itemId on a fresh offer yields a single item carrying both values.
    /// </summary>
    public string itemId
    {
        get
        {
            if (this.items != null && this.items.Length > 0)
            {
                return this.items[0].itemId;
            }
            return string.Empty;
        }
        set
        {
            if (this.items == null || this.items.Length == 0)
            {
                this.items = new MerchantOfferItem[1];
                this.items[0] = new MerchantOfferItem(string.Empty, 0);
            }
            this.items[0].itemId = value;
        }
    }

    /// <summary>
    /// With no items this returns -1, so a missing item never reads as a real zero amount. The
    /// setter creates the first item lazily, in the same way as itemId.
    /// </summary>
    public int amount
    {
        get
        {
            if (this.items != null && this.items.Length > 0)
            {
                return this.items[0].amount;
            }
            return -1;
        }
        set
        {
            if (this.items == null || this.items.Length == 0)
            {
                this.items = new MerchantOfferItem[1];
                this.items[0] = new MerchantOfferItem(string.Empty, 0);
            }
            this.items[0].amount = value;
        }
    }

    /// <summary>
    /// Defaults: coinPrice is 1, index is -1 and sourceId is empty, while the other numeric fields
    /// stay 0.
    /// </summary>
    public MerchantOffer()
    {
        this.coinPrice = 1;
        this.state = string.Empty;
        this.dismissTime = 0L;
        this.index = -1;
        this.sourceId = string.Empty;
        this.isJackpot = false;
    }

    /// <summary>
    /// Memberwise copy, so the clone shares the items array and protoItem with the original.
    /// Setting itemId or amount on the clone writes into that shared array and changes the
    /// original's first item too.
    /// </summary>
    public MerchantOffer Clone()
    {
        return (MerchantOffer)base.MemberwiseClone();
    }
}
