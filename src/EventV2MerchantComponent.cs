/*
 * Runs an event merchant's offer board: it builds offers whose item amounts are sized to reach a
 * tuned event-point target, replaces offers when they are sold, skipped, paid through or expire,
 * and sprays event points, xp and coins as doobers. Initialize sets the event ID and merchant data
 * that tuning lookups, Update, RefreshOffers and BuildOfferPool read; those methods return early
 * while the merchant data is null. GetNewOffer draws jackpots from the list the latest
 * BuildOfferPool call left behind. Premium-currency actions check the balance, then do their
 * removal, tracking and offer replacement inside a confirmation callback.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

public class EventV2MerchantComponent : MerchantManagerComponent, IUserBlobCallbacksSimple
{
    /// <summary>
    /// Converts minute-based tuning values into seconds for the stack-time and duration limits.
    /// </summary>
    public const int SECONDS_PER_MINUTE = 60;
    /// <summary>
    /// Feature key handed to SVTime when stamping dismiss times, so offer expiry follows that
    /// feature's time offset.
    /// </summary>
    public const string EVENT_MERCHANT_KEY = "EventMerchant";
    public const string EVENT_MERCHANT_ID_PREFIX = "Merchant_";

    /// <summary>
    /// Prefixes every tuning lookup as the event ID, an underscore, then the proto ID.
    /// </summary>
    protected string _eventID;
    /// <summary>
    /// Recreated on every BuildOfferPool call and filled with the qualifying jackpot sources;
    /// GetNewOffer may swap a regular offer for one of these.
    /// </summary>
    protected List<MerchantOffer> _jackpotOffers;
    /// <summary>
    /// Prefix for analytics track classes, e.g. "EventV2." plus "Complete" gives
    /// "EventV2.Complete".
    /// </summary>
    private string trackTokenBase = "EventV2.";

    public EventV2MerchantComponent()
        : base()
    {
    }

    /// <summary>
    /// Static, so subscribers hear about points from every merchant instance; arguments are the
    /// event ID, the new total and the amount added.
    /// </summary>
    public static event EventPointsAddedHandler OnEventPointsAdded;
    protected static void RaiseOnEventPointsAdded(string eventID, int totalPoints, int addedPoints)
    {
        if (OnEventPointsAdded != null)
        {
            OnEventPointsAdded(eventID, totalPoints, addedPoints);
        }
    }

    public string TrackTokenBase { get; protected set; }

    /// <summary>
    /// Inventory id of the event-point currency; while it is null or empty, TotalPoints reads as
    /// zero and Sell returns null.
    /// </summary>
    public string EventPointsKey { get; protected set; }

    public string ContextId { get; protected set; }

    public override void Awake()
    {
        base.Awake();
    }

    protected override void Start()
    {
        base.Start();

        // Fetches merchant state only once a merchant id has been assigned.
        if (!string.IsNullOrEmpty(merchantId))
        {
            GetMerchant(string.Empty);
        }

    }

    protected override void Init()
    {        
        base.Init();
    }

    /// <summary>
    /// The id comes from GetMerchantId so subclasses choose the merchant; the loaded ProtoMerchant
    /// is what the other methods check before doing anything.
    /// </summary>
    public virtual void Initialize(EventTypeV2Context context)
    {
        _eventID = context.ID;
        merchantId = GetMerchantId();        

        _merchantData = PelneVexDatabase.GetDataByTypeAndId<ProtoMerchant>(merchantId);
    }

    public virtual string GetMerchantId()
    {
        return String.Empty; //makes "EventMerchant" key usable
    }

    void OnDestroy()
    {

    }

    /// <summary>
    /// Nothing is spent unless the balance covers the cost; inside the confirmation callback
    /// currency is removed, the outflow tracked, and the offer sold as pay-to-complete so the
    /// player's own items stay untouched. The callback receives the replacement offer.
    /// </summary>
    public void PayToComplete(MerchantOffer offer, Vector3 dooberStartPosition,int payToCompleteCost, Action<MerchantOffer> callback = null)
    {
        string TRACK_TOKEN = trackTokenBase + "Complete";
        string costCurrency = (string)PelneVexDatabase.GetSetting("HardCostCurrency");

        SVInventory inventory = InventoryHelper.Currency;
        if (inventory.GetCount(costCurrency) < payToCompleteCost)
        {
            TormeVexNotifications.RaiseNeedMorePremiumCurrency("merchant", TRACK_TOKEN, payToCompleteCost);
            return;
        }

        if (inventory.GetCount(costCurrency) >= payToCompleteCost)
        {
            InventoryHelper.ConfirmCurrencyDeduction(costCurrency, payToCompleteCost, inventory, TRACK_TOKEN, () =>
            {
                inventory.Remove(costCurrency, payToCompleteCost, TRACK_TOKEN, "merchant- " + offer.merchantId + ", offer- " + offer.itemId);

                if (_merchantData != null)
                {
                    StatManager.Instance.TrackEconomy(-payToCompleteCost, costCurrency, "outflow", "buythrough_resources", "merchants", _merchantData.id, offer.itemId + "," + WellezoConvert.ToStringInvariant(offer.amount));
                }

                MerchantOffer newOffer = Sell(offer, dooberStartPosition, true);
                if (callback != null)
                {
                    callback(newOffer);
                }
            });
        }
        else if (callback != null)
        {
            callback(null);
        }
    }

    /// <summary>
    /// Removes the offer's items from inventory unless it was paid through, then sprays boosted
    /// event points, xp, coins and any mastery bonus before refilling the slot with an active
    /// offer.
    /// </summary>
    public override MerchantOffer Sell(MerchantOffer offer, Vector3 dooberStartPosition, bool isPayToComplete)
    {
        string trackClass = isPayToComplete ? "PayToComplete" : "Sell";

        if (!isPayToComplete)
        {
            InventoryHelper.Currency.Remove(offer.itemId, offer.amount, trackClass, "player sold items to finish offer for merchant-" + offer.merchantId);
        }

        // Each reward takes the next index so the sprays fan out; with a mastery bonus the four
        // rewards use indices 0 to 3.
        int dooberStartIdx = 0;

        // Reward event points
        string eventPointsID = EventPointsKey;
        if (string.IsNullOrEmpty(eventPointsID))
            return null; //we need event points to show the reward and do merchant stuff

        UIHelper.DooberReward(eventPointsID, BoostManager.ApplyBoost(offer.points, BoostModifierType.EventPoints), dooberStartPosition, dooberStartIdx++);
        
        // Reward xp
        int xpAmount = offer.xp + offer.xpBonus;
        // Bonus xp stacks on the base, e.g. 20 plus 5 gives 25.
        UIHelper.DooberReward("xp", xpAmount, dooberStartPosition, dooberStartIdx++);
        StatManager.Instance.TrackCount("game_actions", "xp", "events", offer.merchantId, offer.itemId + "," + offer.amount, WellezoConvert.ToStringInvariant(xpAmount), 1);

        //Reward coins
        UIHelper.DooberReward((string)PelneVexDatabase.GetSetting("SoftCostCurrency"), offer.coinPrice, dooberStartPosition, dooberStartIdx++);

        int masteryBonus = MasteryManager.CalculateBonusCoins(offer);
        // The bonus-currency spray is skipped when the mastery calculation yields zero or less.
        if (masteryBonus > 0)
        {
            UIHelper.DooberReward((string)PelneVexDatabase.GetSetting("SoftCostCurrencyBonus"), masteryBonus, dooberStartPosition, dooberStartIdx++);
        }

        // Tracking Analytic
        base.Sell(offer, dooberStartPosition, isPayToComplete);
        // The sold slot is refilled at once with a live offer, tracked under "PayToComplete" or
        // "Sell".
        return GetNewOfferAtIndex(offer.index, trackClass, true);
    }

    public void SkipOffer(MerchantOffer offer)
    {

        // Passing false puts the replacement into WAIT_STATE with a wait-based dismiss time;
        // Update brings it live when that time passes.
        GetNewOfferAtIndex(offer.index, "SkipOffer", false);
    }

    /// <summary>
    /// Same flow as PayToComplete: a short balance raises the premium-currency notification,
    /// otherwise the confirmation callback tracks, removes the cost and puts a live offer into the
    /// slot.
    /// </summary>
    public void PayToSkipCooldown(MerchantOffer offer, int cooldownSecondsLeft, int cooldownSkipCost)
    {
        string TRACK_TOKEN = trackTokenBase + "PayToSkipCooldown";
        SVInventory inventory = InventoryHelper.Currency;
        string costCurrency = (string)PelneVexDatabase.GetSetting("HardCostCurrency");

        if (inventory.GetCount(costCurrency) < cooldownSkipCost)
        {
            TormeVexNotifications.RaiseNeedMorePremiumCurrency("merchant", "speedup_offer_timer", cooldownSkipCost);
            return;
        }

        InventoryHelper.ConfirmCurrencyDeduction(costCurrency, cooldownSkipCost, inventory, "MerchantOfferWaitBuyThrough", () =>
        {
            StatManager.Instance.TrackEconomy(-cooldownSkipCost, costCurrency, "outflow", TRACK_TOKEN, "merchants", offer.merchantId,
                                              WellezoConvert.ToStringInvariant(cooldownSecondsLeft));
            StatManager.Instance.TrackCount("game_actions", offer.merchantId, TRACK_TOKEN, WellezoConvert.ToStringInvariant(cooldownSecondsLeft), 1);
            inventory.Remove(costCurrency, cooldownSkipCost, TRACK_TOKEN, " paid to skip cooldown for merchant- " + offer.merchantId + ", order- " + offer.orderId);
            GetNewOfferAtIndex(offer.index, TRACK_TOKEN, true);
        });
    }

    //event merchants (and some merchants) auto refresh offers when they expire
    void Update()
    {
        // Runs every frame and replaces in place any offer whose dismiss time has passed; waiting
        // offers are tracked as "NewOffer", live ones as "Expired", and both come back active.
        if (_merchantData == null || _merchantOffers == null)
        {
            return;
        }

        // Safe to loop while replacing, because GetNewOfferAtIndex overwrites the slot at
        // offer.index instead of adding or removing entries.
        for (int i = 0; i < _merchantOffers.Count; i++)
        {
            MerchantOffer offer = _merchantOffers[i];
            long timeLeft = offer.dismissTime - SVTime.CurrentUnix();
            if (timeLeft <= 0)
            {
                string offerState = (offer.state == WAIT_STATE) ? "NewOffer" : "Expired";

                GetNewOfferAtIndex(offer.index, offerState, true);
            }
        }
    }

    #region Helper Methods
    public int TotalPoints
    {
        get
        {
            SVInventory inv = InventoryHelper.Currency;
            if (inv == null || String.IsNullOrEmpty(EventPointsKey)) 
                return 0; //can't see anything without these so we put a check here

            return inv.GetCount(EventPointsKey);
        }
    }

    /// <summary>
    /// True only for a live offer whose item is held in full; with amount 8, holding 8 returns true
    /// and 7 returns false.
    /// </summary>
    public bool IsOfferCompletable(int offerIndex)
    {
        SVInventory inv = InventoryHelper.Currency;
        if (inv == null) 
            return false; //we need inventory here to get the count of resources needed for Merchant
        
        if (offerIndex >= _merchantOffers.Count) 
            return false; //make sure the offers exists

        MerchantOffer offer = _merchantOffers[offerIndex];
        int itemCount = inv.GetCount(offer.itemId);
        int amountNeeded = offer.amount;

        return ( offer.state != WAIT_STATE) && !(itemCount < amountNeeded);
    }
    #endregion

    /// <summary>
    /// Tops the board up to maxOffers or trims random offers down to it, then sorts and renumbers;
    /// the update is saved only when the list actually changed.
    /// </summary>
    public override void RefreshOffers()
    {
        bool offerChanges = false;
        if (_merchantOffers == null || _merchantData == null)
            return;//make sure we have all the data

        if (_merchantOffers.Count < _merchantData.maxOffers)//if the current list of offers is short of the max offers for that merchant
        {
            int offersNeeded = _merchantData.maxOffers - _merchantOffers.Count;
            // GetNewOffer can return null, so the board may stay short of maxOffers after this
            // loop.
            for (int i = 0; i < offersNeeded; i++)
            {
                MerchantOffer newOffer = GetNewOffer();
                if (newOffer != null)
                {
                    _merchantOffers.Add(newOffer);
                    offerChanges = true;
                }
            }
        }
        else if (_merchantOffers.Count > _merchantData.maxOffers)//if current list of offers exceeds the max offers amount
        {
            int numberOfOffersToRemove = _merchantOffers.Count - _merchantData.maxOffers;
            for (int i = 0; i < numberOfOffersToRemove; i++)
            {
                //Remove the offers
                _merchantOffers.RemoveAt(UnityEngine.Random.Range(0, _merchantOffers.Count - 1));
                offerChanges = true;
            }
        }

        SortOffers();

        // After sorting, each offer's index equals its list position, which GetNewOfferAtIndex
        // uses to find the slot.
        for (int i = 0; i < _merchantOffers.Count; i++) //assign index numbers to list of offers, and override existing index numbers
        {
            _merchantOffers[i].index = i;
        }

        if (offerChanges)
        {
            UpdateOfferData();
        }
    }

    /// <summary>
    /// Rejects any offer whose id already appears on the board.
    /// </summary>
    protected override bool ValidateOffer(MerchantOffer offer)
    {
        if (_merchantOffers.Count(n => n.id == offer.id) > 0) 
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Tracks the outgoing offer, builds a new one, and writes it back only when the index is in
    /// range; an out-of-range index still returns the new offer without placing it. A null new
    /// offer leaves the slot unchanged.
    /// </summary>
    public MerchantOffer GetNewOfferAtIndex(int oldOfferIndex, string trackClass, bool isActiveImmediately)
    {
        bool isOfferReplacement = _merchantOffers != null && oldOfferIndex >= 0 && oldOfferIndex < _merchantOffers.Count;
        MerchantOffer oldOffer = null;
        if (isOfferReplacement)
        {
            oldOffer = _merchantOffers[oldOfferIndex];
        }

        if (oldOffer != null)
        {
            TrackOffer(oldOffer, trackClass);
        }
        MerchantOffer newOffer = GetNewOffer(oldOfferIndex);
        if (newOffer == null)
        {
            return null;
        }
        newOffer.index = oldOfferIndex;
        // An empty state marks a live offer; waiting offers get a dismiss time of now plus
        // GetWaitSeconds, replacing the one SetDismissTime set.
        newOffer.state = isActiveImmediately ? string.Empty : WAIT_STATE;
        if (!isActiveImmediately)
        {
            newOffer.dismissTime = SVTime.CurrentUnix() + GetWaitSeconds();
        }
        if (isOfferReplacement) { _merchantOffers[oldOfferIndex] = newOffer; }
        UpdateOfferData();

        return newOffer;
    }

    /// <summary>
    /// While any jackpot candidates exist and no current offer is a jackpot, the base offer is
    /// replaced with probability Jackpot_Chance percent; a tuning value of 15 gives 0.15. The swap
    /// can also happen when the base returned null.
    /// </summary>
    public override MerchantOffer GetNewOffer(int oldOfferIndex = -1, bool isDismiss = false)
    {
        MerchantOffer newOffer = base.GetNewOffer(oldOfferIndex, isDismiss);
        if (_jackpotOffers.Count > 0)
        {
            float rollJackpot = GetEventTuningValue("Jackpot_Chance") / 100.0f;

            //If we have any offers that are currently jackpot, do not spawn another
            foreach (MerchantOffer offer in _merchantOffers)
            {
                if (offer.isJackpot)
                {
                    rollJackpot = 0.0f;
                    break;
                }
            }

            if (UnityEngine.Random.value < rollJackpot)
            {
                // The integer overload excludes the upper bound, so any candidate index can be
                // chosen.
                int idx = UnityEngine.Random.Range(0, _jackpotOffers.Count);
                newOffer = _jackpotOffers[idx];
            }
        }

        if(newOffer == null)
        {
            return null;
        }

        newOffer.merchantId = merchantId;
        SetDismissTime(newOffer);

        TrackOffer(newOffer, "NewOffer");
        return newOffer;
    }

    protected void SetDismissTime(MerchantOffer offer)
    {
        if (offer != null)
        {
            // Dismiss time is the offset-adjusted current Unix time plus the offer's duration in
            // seconds.
            offer.dismissTime = SVTime.CurrentUnixWithFeatureOffset(EVENT_MERCHANT_KEY) + offer.duration;
        }
    }

    public void TrackOffer(MerchantOffer offer, string trackClass)
    {
        if (offer != null)
        {
            StatManager.Instance.TrackCount("game_actions", offer.merchantId, trackTokenBase + trackClass, offer.itemId, WellezoConvert.ToStringInvariant(offer.amount), WellezoConvert.ToStringInvariant(offer.points), 1);
        }
    }

    public int GetEventTuningValue(string protoID)
    {
        // With event ID "E1", "Jackpot_Chance" resolves the tuning named "E1_Jackpot_Chance" and
        // returns its evaluated integer.
        return TuningManager.Instance.EvaluateTuningValue(TuningManager.Instance.GetProtoTuning(_eventID + "_" + protoID));
    }

    public ProtoTuning GetEventProtoTuning(string protoID)
    {
        return TuningManager.Instance.GetProtoTuning(_eventID + "_" + protoID);
    }

    /// <summary>
    /// Sizes offers around a median: median is the smaller of totalPoints divided by the points
    /// ratio and the tuned limit, and the target is drawn between median minus and plus
    /// median/ratio/2, each bounded by the smallest-order limits. E.g. 1000 points, ratio 10, limit
    /// 80 gives median 80; range ratio 4 gives ±10, so with limits 50 and 60 the target is random
    /// in 70 to 90.
    /// </summary>
    protected override List<MerchantOffer> BuildOfferPool(bool shuffle = true)
    {
        List<MerchantOffer> offerPool = new List<MerchantOffer>();
        _jackpotOffers = new List<MerchantOffer>();

        if (_merchantData == null || _merchantData.sources == null)
        {
            return offerPool;
        }

        int eventStackTimeMax = GetEventTuningValue("EventOffer_MaxStackTimeToComplete") * SECONDS_PER_MINUTE;
        int eventStackCap = GetEventTuningValue("EventOffer_MaxStackCap");
        int vMedian = (int)GetEventProtoTuning("EventOffer_MedianLimit");

        int eventPointMinOrder = GetEventTuningValue("EventOffer_SmallestOrderEPMin");
        int eventPointMaxOrder = GetEventTuningValue("EventOffer_SmallestOrderEPMax");
        int eventPointsToVMedianRatio = GetEventTuningValue("EventOffer_EventPointsToVMedianRatio");
        int vRangeToVMedianRatio = GetEventTuningValue("EventOffer_VRangeToVMedianRatio");
        int barnPercentCap = GetEventTuningValue("EventOffer_BarnCapPercent");
        int targetRetryPercent = GetEventTuningValue("EventOffer_TargetRetryPercent");

        int currLevel = SVLevelManager.Instance.Level;
        long barnStorage = FarmStorageManager.Instance.CurrentItemLimit(FarmStorageType.Barn);
        
        int totalPoints = TotalPoints;
        
        int totalThresholds = totalPoints / eventPointsToVMedianRatio;
        int median = Math.Min(totalThresholds, vMedian);
        // Cap is the smaller of the stack cap and a percentage of barn space; a 200-slot barn at
        // 25 percent gives 50.
        int cap = Math.Min(eventStackCap, Mathf.RoundToInt(barnStorage * (float)barnPercentCap / 100f));

        // Event Offer Algorithm = X = VMEDIAN +- VMEDIAN * (1 / Y)
        float targetEventPoints = Mathf.Max(eventPointMinOrder, median - (float)median / vRangeToVMedianRatio / 2f);
        float offerEventMaxRange = Mathf.Max(eventPointMaxOrder, median + (float)median / vRangeToVMedianRatio / 2f);
        targetEventPoints = Mathf.Min(targetEventPoints, offerEventMaxRange);
        targetEventPoints = UnityEngine.Random.Range(targetEventPoints, offerEventMaxRange);

        //retry but keep reducing the target points until you get at least 1 offer item left
        while (targetEventPoints > 1 && offerPool.Count < 1)
        {
            foreach (ProtoMerchantSource offerPoint in _merchantData.sources)
            {
                //Get the item information
                if (!offerPoint.customRequirement.EvaluateOrDefault(true))
                {
                    continue;
                }

                var item = PelneVexDatabase.GetDataByTypeAndId<ProtoInventoryItem>(offerPoint.itemId);
                if (item == null)
                {
                    continue;
                }

                if (!item.showInStorage || item.levelUnlock > currLevel)
                {
                    continue;
                }

                //Check valid point range
                if (totalPoints < offerPoint.minPoints)
                {
                    continue;
                }

                // A maxPoints of zero or less means no upper bound.
                if (offerPoint.maxPoints > 0 && totalPoints > offerPoint.maxPoints)
                {
                    continue;
                }

                if (_merchantData.checkCraftingAbility && !item.CanCraft())
                {
                    continue;
                }

                //calculate the minimum number of items required to be at and above the targetfill
                int minBatchRequirements = Mathf.RoundToInt(Mathf.Ceil(targetEventPoints / offerPoint.points));

                //evaluate if we reach the cap
                if (minBatchRequirements > cap)
                {
                    continue;
                }

                //evaluate if we meet the time requirement
                int xxMinBatchCreationTime = Mathf.RoundToInt(targetEventPoints / offerPoint.points) * item.creationTimeSeconds;
                if (xxMinBatchCreationTime > eventStackTimeMax)
                {
                    continue;
                }

                //we only add it to our possible pool of items if the conditions above are met
                if (offerPoint.isJackpot)
                {
                    _jackpotOffers.Add(BuildSingleOffer(item, offerPoint, targetEventPoints));
                }
                else
                {
                    // Regular offers skip items already on the board, so the same item never
                    // appears twice.
                    bool addToOffers = true;
                    foreach (MerchantOffer offer in _merchantOffers)
                    {
                        if (item.id == offer.itemId)
                        {
                            addToOffers = false;
                            break;
                        }
                    }

                    if (addToOffers == false)
                        continue;

                    offerPool.Add(BuildSingleOffer(item, offerPoint, targetEventPoints));
                }
            }

            targetEventPoints *= targetRetryPercent / 100f;
        }
        

        if (shuffle)
        {
            offerPool = SortOfferPool(offerPool);
        }

        return offerPool;
    }

    protected override List<MerchantOffer> SortOfferPool(List<MerchantOffer> offerPool)
    {
        foreach (MerchantOffer offer in offerPool)
        {
            // Multiplies each chance by a random factor in [0, 1] on the offer itself, so a higher
            // base chance tends to sort first without fixing the order.
            offer.chances *= UnityEngine.Random.Range(0.0f, 1.0f);
        }
        offerPool = offerPool.OrderByDescending(o => o.chances).ToList();

        return offerPool;
    }

    /// <summary>
    /// Get's the offer points of an object using EP
    /// </summary>
    /// <returns>The offer points.</returns>
    /// <param name="inputPoints">Input points.</param>
    protected virtual float GetOfferPoints(float inputPoints)
    {
        // Identity here; an override can reshape the source's point multiplier before the jackpot
        // multiplier is applied.
        return inputPoints;
    }

    /// <summary>
    /// Amount is the ceiling of target over source points and points are amount times source points
    /// times the multiplier, reset to 1 when not positive. E.g. target 75, 10 points, multiplier
    /// 150 gives 8 items worth 120 points; duration 8 × 60s × 1.2 is 576s before clamping to the
    /// minimum and final caps.
    /// </summary>
    protected virtual MerchantOffer BuildSingleOffer(ProtoInventoryItem item, ProtoMerchantSource source, float targetEventPoints)
	{
        int eventStackTimeMin = GetEventTuningValue("EventOffer_MinStackTimeToComplete") * SECONDS_PER_MINUTE;
        int eventFinalCap = GetEventTuningValue("EventOffer_FinalTimeCap") * SECONDS_PER_MINUTE;
        float eventStackPercentage = 1 + GetEventTuningValue("EventOffer_ExtraTimePercentage") / 100f;

        float jackpotMultiplier = TuningManager.GetDynamicTuningValue("JackpotMultiplier") / 100.0f;
        float pointMultiplier = source.pointMultiplier / 100.0f;

        pointMultiplier = GetOfferPoints(pointMultiplier);

        if (source.isJackpot && jackpotMultiplier > 0)
        {
            pointMultiplier *= jackpotMultiplier;
        }

        if (pointMultiplier <= 0)
        {
            pointMultiplier = 1.0f;
        }

        MerchantOffer offer = base.BuildSingleOffer(item, source);
        //recalculate the amount to hit the EVENTPOINT VALUE [VMEDIAN +- VMEDIAN * (1 / Y)]
        offer.amount = Mathf.RoundToInt(Mathf.Ceil(targetEventPoints / source.points)); //round value
        offer.points = Mathf.RoundToInt(offer.amount * source.points * pointMultiplier);
        offer.duration = Mathf.Clamp(Mathf.RoundToInt(offer.amount * item.creationTimeFromScratchSeconds * eventStackPercentage), eventStackTimeMin, eventFinalCap);

        //template the designer bonus of the orginal game with this value.
        offer.coinPrice = item.value() * offer.amount;
        // The bonus is the gold multiplier's excess over 1 applied to the price, e.g. 1.2 on 400
        // coins gives 80.
        offer.bonus = Mathf.RoundToInt((_merchantData.goldBonusMultiplier - 1) * offer.coinPrice);
        offer.isJackpot = source.isJackpot;
        offer.merchantId = source.merchantId;

        return offer;
    }

    public override BlobSaveDictionary GetBlobDataToSave()
    {
        // Adds no fields of its own to what the base saves.
        BlobSaveDictionary saveData = base.GetBlobDataToSave();

        return saveData;
    }

    public override void RestoreFromBlobData(Dictionary<string, object> membersAndValues)
    {
        base.RestoreFromBlobData(membersAndValues);
    }

    /// <summary>
    /// Signature subscribers of OnEventPointsAdded must match.
    /// </summary>
    public delegate void EventPointsAddedHandler(string eventID, int totalPoints, int addedPoints);
}
