using System.Collections.Generic;
using ProtoBuf;

//it is important that the IDs in the contract doesnt update too much. 
//if you add new members always make them optional and add them at the end.

//before changing anything read this article
//https://developers.google.com/protocol-buffers/docs/proto
//https://developers.google.com/protocol-buffers/docs/proto3

[ProtoContract]
[ProtoInventoryItemValidator]
public class ProtoInventoryItem : ProtoData, IProtoItem
{//ASSETS:: any references to assets need an  // [ReferenceValidator(typeof(AssetRegistry)] 

    //--- Properties ---
    //Reference to the icon used
    [ProtoMember(15, IsRequired = false)]
    [IconReferenceValidator(DataValidatorProblemSeverity.Error)]
    public string icon { get; set; }

    //Opportunity to replace the base icon with a special variant, such as for a promotional thing.
    [ProtoMember(70, IsRequired = false)]
    [IconReferenceValidator]
    public string altIcon { get; set; }

    //Opportunity to replace the default item icon with a special variant, such as for a promotional thing.
    [ProtoMember(71, IsRequired = false)]
    public ProtoExpression altVisualExpression { get; set; }

    //Opportunity to replace the default icon with a simple prefab of logic and art.
    [ProtoMember(86, IsRequired = false)]
    [ResourcePathValidator]
    public string iconPrefab { get; set; }

    /// <summary>
    /// Get the currently appropriate icon id for use in the UI. Looks at any alternative icon expression and returns one if appropriate, else returns the base iconID.
    /// </summary>
    public string Icon
    {
        // The alternate icon needs all three: an expression present, a non-empty altIcon, and the
        // expression evaluating true, with false as the fallback when evaluation gives no result.
        // Otherwise the base icon is returned, even when it is null.
        get
        {
            // The null check comes first so EvaluateOrDefault is never called on a missing
            // expression, and the cheap string test runs before the expression is evaluated.
            if (altVisualExpression != null && !string.IsNullOrEmpty(altIcon) && altVisualExpression.EvaluateOrDefault(false))
            {
                return altIcon;
            }
            return icon;
        }
    }

    //Level unlock requirement, use only this to lock down items based on level
    [ProtoMember(9, IsRequired = false)]
    public int levelUnlock { get; set; }

    //Expression that determines if the item should be visible in crafting UI
    [ProtoMember(30, IsRequired = false)]
    public ProtoExpression visibleExpression { get; set; }

    //Determines if instead of just showing if the item is below the levelUnlock it determins if the item should unlock when the level requirement for it is reached if it shows up in the crafting pop-up
    [ProtoMember(31, IsRequired = false)]
    public bool canBeVisibleBeforeAlmostUnlocked { get; set; }

    /// <summary>
    /// Called on this item's own visibleExpression, with the item passed as the evaluation context.
    /// A missing or undecidable expression counts as visible because the default is true.
    /// </summary>
    public bool IsVisibleInCrafting()
    {
        return visibleExpression.EvaluateOrDefault(true, new ProtoExpressionAutoEvalContext(this));
    }

    //This is a quick way how the items flags if it can be placed in the barn
    [ProtoMember(16, IsRequired = false)]
    public bool showInBarn { get; set; }
    //This is a quick way how the items flags if it can be placed in the silo
    [ProtoMember(17, IsRequired = false)]
    public bool showInSilo { get; set; }

    //Optional expression for flagging the item as only visible in certain settings
    [ProtoMember(92, IsRequired = false)]
    public ProtoExpression showInStorageExpression;

    //getter for whether the item should show in storage, has some special logic
    public bool showInStorage
    {
        // Both parts must hold: the item is flagged for the barn or the silo, and the optional
        // expression allows it. With no expression, the storage flags alone decide.
        get
        {
            // The flags are tested first, so the expression is never evaluated for items kept in
            // neither the barn nor the silo.
            return (showInBarn || showInSilo) &&
                   (showInStorageExpression != null ? showInStorageExpression.EvaluateOrDefault(true) : true);
        }
    }

    //A generic filter for compareing the relative storage count to, by defaut the silo's storagelimit
    [ProtoMember(28, IsRequired = false)]
    public int storageLimit { get; set; }

    //Inventory Limit, overrides other limits such as silo or barn size
    [ProtoMember(49, IsRequired = false)]
    public int maxInventoryCount { get; set; }

    //allow overflow products to exceed maxInventoryCount
    [ProtoMember(60, IsRequired = false)]
    public bool allowMaxOverflow { get; set; }

    //pairs of preferred currencies and prices to purchase this item
    [ProtoMember(3, IsRequired = false)]
    public KeyValuePair<string, int>[] purchaseCosts { get; set; }

    //First Source reference -> if its in a mill it will defenrently mill
    [ProtoMember(19, IsRequired = false)]
    public string source1 { get; set; }

    //Seconds Source reference, filtered for special items flagged for cooking
    [ProtoMember(20, IsRequired = false)]
    public string source2 { get; set; }

    //Third Source reference, filtered for special items flagged for cooking
    [ProtoMember(21, IsRequired = false)]
    public string source3 { get; set; }

    //Fourth Source reference, used for handling special items flagged for cooking -> seasonings
    [ProtoMember(67, IsRequired = false)]
    public string millSource { get; set; }

    //Expansion reference -> if its in a expansion it will defenrently be expanded
    [ProtoMember(58, IsRequired = false)]
    public string expansion1 { get; set; }

    //Seconds Source reference
    [ProtoMember(59, IsRequired = false)]
    public string expansion2 { get; set; }

    //Processing time of the item measured in seconds
    [ProtoMember(22, IsRequired = false)]
    public int creationTimeSeconds { get; set; }

    //Processing time from scratch (immediate processing triggered using hard currency)
    [ProtoMember(27, IsRequired = false)]
    public int creationTimeFromScratchSeconds { get; set; }

    //Cash cost of skipping processing time (lowers last minute time by 10%, min cost 1)
    [ProtoMember(23, IsRequired = false)]
    public int creationAccelerationCashCost { get; set; }

    //Monetary value of the item in coins
    [ProtoMember(24, IsRequired = false)]
    public int sellPrice { get; set; }

    //Monetary value of the item in hard cash
    [ProtoMember(25, IsRequired = false)]
    public int hardCashPrice { get; set; }

    //T2 item that replaces itself when used in another recipe
    [ProtoMember(26, IsRequired = false)]
    public string craftingLoot { get; set; }

    //--- Seafaring specific stuff   
    //Minimum amount willing to accept in exchange
    [ProtoMember(32, IsRequired = false)]
    public int minSeafaringAmount { get; set; }

    //Maximum amount willing to accept in exchange
    [ProtoMember(33, IsRequired = false)]
    public int maxSeafaringAmount { get; set; }

    //Minimum price only used for blueprints these are separate pools for the same blueprint
    [ProtoMember(56, IsRequired = false)]
    public int minSeafaringPrice { get; set; }

    //Maximum price only used for blueprints these are separate pools for the same blueprint
    [ProtoMember(57, IsRequired = false)]
    public int maxSeafaringPrice { get; set; }

    //Validation flag for the seafaring system
    [ProtoMember(35, IsRequired = false)]
    public bool seafaringBlackList { get; set; }


    //dooberCollectSound,    // - which sound (plus SFX id?) plays when dooberCollect happens for this item?
    [ProtoMember(38, IsRequired = false)]
    public string dooberCollectSound { get; set; }
    //---



    //--- Dragon Merchant specific stuff   
    [ProtoMember(43, IsRequired = false)]
    public int hideInMerchantLevel { get; set; }
    /// <summary>
    /// Field number 47 comes after 43 to 46; wire numbers need not follow source order, and
    /// existing numbers must stay as they are to keep stored data readable.
    /// </summary>
    [ProtoMember(47, IsRequired = false)]
    public int hideInDragonMerchantLevel { get; set; }

    //how difficult this is to successfully fulfill    
    [ProtoMember(44, IsRequired = false)]
    public int difficulty { get; set; }

    //premium for successful fulfillment over market price (in coins)
    [ProtoMember(45, IsRequired = false)]
    public int offerPrice { get; set; }

    //additional XP for successful fulfillment
    [ProtoMember(46, IsRequired = false)]
    public int offerXp { get; set; }
    //------------------------------------


    //Can this item be sent to backforty
    [ProtoMember(50, IsRequired = false)]
    public bool canSendToBackForty { get; set; }

    //Determins if the item is a basic resource like milk
    [ProtoMember(51, IsRequired = false)]
    public bool isBasic { get; set; }

    //Expression that sets what optional rule should be used for who should craft this item.
    [ProtoMember(54, IsRequired = false)]
    public string craftingLocationOverride { get; set; }

    //Expression that sets what optional rule should be used for who should be the reward of crafting this item.
    [ProtoMember(52, IsRequired = false)]
    public string craftingRewardOverride { get; set; }

    //Overrides standard reward amount when crafting by the customer.
    [ProtoMember(53, IsRequired = false)]
    public int craftingRewardAmountOverride { get; set; }

    //temp fields needed. 
    public int itemIndex { get; set; }

    /// <summary>
    /// An optional flag; when it is absent from the data it reads as false.
    /// </summary>
    [ProtoMember(55, IsRequired = false)]
    public bool isRare { get; set; }

    /// <summary>
    /// Id of the event this item belongs to; null when the item is not tied to an event.
    /// </summary>
    [ProtoMember(61, IsRequired = false)]
    public string forEventId { get; set; }

    //Used in the orders. This is only used for crafted items not for bonus items.
    [ProtoMember(62, IsRequired = false)]
    public int ordersBonusBarPoints { get; set; }

    //Expression that determines the optional custom grant for the item
    [ProtoMember(63, IsRequired = false)]
    public ProtoExpression customGrantExpression { get; set; }

    //ID of a sound played when an item disapears while in the inventory.
    [ProtoMember(64, IsRequired = false)]
    public string dooberOverride { get; set; }

    //ID of the mastery category
    [ProtoMember(65, IsRequired = false)]
    public string masteryId { get; set; }

    //Prefab path for the loot doober of the item, for further customization
    [ProtoMember(66, IsRequired = false)]
    [ResourcePathValidator]
    public string dooberPrefab { get; set; }

    //Determines if a doober should stack with itself in the prize box (defaults to false, as each individual item should get its own doober)
    [ProtoMember(73, IsRequired = false)]    
    public bool prizeBoxStack { get; set; }

    //Telegraphs to the game how to react with a special event milestone when this item is delivered.
    [ProtoMember(69, IsRequired = false)]
    public string eventMilestoneGroup { get; set; }

    //List of flags used to determin if a item should be cleaned up
    [ProtoMember(72, IsRequired = false)]
    public ProtoExpression eventCleanupExpression { get; set; }

    //time in seconds the item should stay in your inventory
    [ProtoMember(74, IsRequired = false)]
    public int selfDestructSeconds { get; set; }

    //expression used to check if a item should self destruct or defuse
    [ProtoMember(78, IsRequired = false)]
    public ProtoExpression selfDestructExpression { get; set; }

    //Expression that determines if the item should give a pop-up notify indicator
    [ProtoMember(75, IsRequired = false)]
    public ProtoExpression customNotifyExpression { get; set; }

    //Prefab that should be shown when an item from this proto is shown in a valid custom notify
    [ProtoMember(76, IsRequired = false)]
    [ResourcePathValidator]
    public string customNotifyPrefab { get; set; }

    //Prefab path for the point of special interest pop, for further customization
    [ProtoMember(77, IsRequired = false)]
    [ResourcePathValidator]
    public string poiDooberPrefab { get; set; }

    //Suppresses the upgrade panel
    [ProtoMember(79, IsRequired = false)]
    public bool hideUpgradePanel { get; set; }

    //Expression for when a locked item will unlock. Must be false at index 0 so the item can be locked
    [ProtoMember(80, IsRequired = false)]
    public ProtoExpression customUnlockExpression { get; set; }

    //Text that displays in the "Almost Unlocked" portion of the item tooltip
    [ProtoMember(81, IsRequired = false)]
    public string customUnlockText { get; set; }

    //Used to suppress timer and status in tooltip
    [ProtoMember(82, IsRequired = false)]
    public bool hideTimer { get; set; }

    //Used to set the ID of the prize box associated with that item
    [ProtoMember(83, IsRequired = false)]
    public string prizeBoxId { get; set; }

    //Used to set to true in cases where we want to call the PrizeBoxApi2 as opposed to PrizeBoxApi
    [ProtoMember(84, IsRequired = false)]
    public bool usePrizeBoxV2 { get; set; }
    
    //Refers to a 3D asset to visualize an item.
    [ProtoMember(85, IsRequired = false)]
    public string visual3D { get; set; }

    //A valid themed item will apply an overlay on top of itself when in stock at the general store 
    [ProtoMember(87, IsRequired = false)]
    public bool themedItem { get; set; }

    //How much the user gets back from selling in NPC stores.
    //Designed to use simple integer multipliers, such as x3, x10, x25, because it would be impractical to ask users to craft 0.15 pies.
    //0 or 1 is a single coin back.
    //2 is twice the value back, and so on.
    //Probably will go up to about 25x after which it's better to deal in soft cash or ask users to buy enough to make it worth 25x inventory.
    [ProtoMember(88, IsRequired = false)]
    public int NPCSellerCoinMultiplier { get; set; }

    //Used to override the crafting level unlock for items. If not override is present it uses the levelUnlock value. Circa Bug 20988
    //crafting can be unlocked at another level than the item itself. 
    [ProtoMember(89, IsRequired = false)]
    public int craftingLevelUnlockOverride { get; set; }

    //Can this item be overflowed past its max inventory
    [ProtoMember(90, IsRequired = false)]
    public bool craftingMaxOverflow { get; set; }

    /// <summary>
    /// Determines if players can trade (send) this item in MCTQ
    /// </summary>
    [ProtoMember(91, IsRequired = false)]
    public long endTradeTimeStamp;
}
