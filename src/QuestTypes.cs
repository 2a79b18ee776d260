/// <summary>
/// Enums for quest tracking: how a fiction filter matches, which game action a task counts, the
/// dialog and event kinds a quest raises, and special-event check results and priorities.
/// </summary>
public enum QuestFictionFilterType
{
    STRING,
    CLASS,
    LIST,
    DERIVED_ITEM,
};

/// <summary>
/// Values are implicit, so each member's number is its position; inserting one mid-list renumbers
/// every member after it, which matters wherever these numbers are stored or compared.
/// </summary>
public enum QuestTaskType
{
    ClearDebris,
    EntityMove,
    EntitySell,
    EntityTend,
    EntityUpgrade,
    FastFinish,
    LandExpansion,
    MarketBuy,
    MarketOpen,
    QuestHelp,
    ResourceChanged,
    RuinExplore,
    UIOpenDialog,
    Zoom,
    BuildingConstructionComplete,
    MarketSell,
    FTUEComplete,
    SeafarerSell,
    FreeHero,
    BuildingInteract,
    Crafting,
    TrollMerchant,
    AnimationComplete,
    AnimationStart,
    GenericEvent,
    CropStartedEvent,
    CropCompletedEvent,
    MillStartedEvent,
    MillCompletedEvent,
    CritterHabitatStartedEvent,
    CritterHabitatCollectedEvent,
    SendSpeedSeed,
    VisitFriend,
    UseFriendshipFertilizer,
    JoinAlliance,
    AskForSpeedSeed,
    Mastery,
    RequestFarmHand,
    TreasureChestOpened,
    SocialEvent,
    TradingBuy,
    TradingSell,
    CompleteWhenTimeIsUp,
    MarketSellOffers,
    BoostActivated,
    EventPointsAdded,
    WatchToEarn,
    EntityStored,
    EntityUnstored,
    QuestProgress,
    TreasureHunt,
    Connect4Complete,
    Connect4OfferComplete,
    GameOfChanceRewardGranted,
    GameOfChanceFreePlayed,
    GameOfChancePremiumPlayed,
    GameOfChancePlayed,
    ItemUsed,
    ClearingPartUsed,
    SocialBoostUsed,
};

public enum SVQuestDialogType
{
    /// <summary>
    /// Shares names with SVQuestEventType but not numbers: EXPIRING is 2 here and 0 there, so map
    /// between them by name, not by cast.
    /// </summary>
    INTRO,
    ACTIVE,
    EXPIRING,
    COMPLETE,
    EXPIRED,
};

public enum SVQuestEventType
{
    EXPIRING,
    INTRO,
    COMPLETE,
    PROGRESS,
    EXPIRED,
    ACTIVE,
    ADDED,
    NONE,
};

public enum SVSpecialEventDoubleCheckResult
{
    INVALID_DROP,
    INVALID_RETRY,
    VALID,
    /// <summary>
    /// Canceled and CanceledReschedule alias the first two results, so they equal 0 and 1.
    /// </summary>
    Canceled = INVALID_DROP,
    CanceledReschedule = INVALID_RETRY,
};

public enum SVSpecialEventPriority
{
    MARKETING,
    EXPIRING_QUEST,
    COMPLETE_QUEST,
    NEW_QUEST,
    EXPIRED_QUEST,
    EVENT_MANAGER,
};
