/*
 * Generates, stores and saves the item orders that visiting merchants ask the player to fill, and
 * keeps each merchant's arrival and departure times and rolling logs of recent sales. There are
 * two order generators. GetNewDragonOffers sorts candidate items into short, medium and long pools
 * by creation time and sizes its picks from the E3D tuning value into repeated crate offers.
 * GetNewLighthouseOffers deals shuffled difficulty and type cards into six slots and swaps one
 * slot for a rare treasure. A third path, BuildOfferPool, builds a chance-weighted pool from the
 * merchant's sources, which GetInitialOffers, GetNewOffer and RefreshForNewlyUnlockedOffers draw
 * from. Every path writes into _merchantOffers, keyed by merchant id, and most request a user-blob
 * save that GetBlobDataToSave and RestoreFromBlobData round-trip; Start must load the merchant
 * definitions before either restore or pool building.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;


using Legacy.Wellezo.Dravalin.ZLocalization;

using Wellezo.Core.Util;

using UnityEngine;

/// <summary>
/// Registers itself with SVGameManager in Awake, so the save system reaches GetBlobDataToSave and
/// RestoreFromBlobData through IUserBlobCallbacks2. The static Instance points at the live
/// component from construction until OnDestroy clears it.
/// </summary>
public sealed class MerchantManager : MonoBehaviour, IUserBlobCallbacks2
{
    // static members
    public static MerchantManager Instance;
    /// <summary>
    /// Experiment whose integer variant picks the stamp reward deck in GetStampRewardKey.
    /// </summary>
    public const string EEE_STAMP_REWARD_EXPERIMENT_KEY = "tt_heli_tuning";
    /// <summary>
    /// Key suffixes appended to a merchant id, so merchant "m" stores its arrival under
    /// "m_arriveTimeStamp", both in _merchantTimestamps and in the save dictionary.
    /// </summary>
    public const string ARRIVE_TIMESTAMP = "_arriveTimeStamp";
    public const string DEPART_TIMESTAMP = "_departTimeStamp";

    // public members
    public bool OpenTestMerchant;
    public GameObject CollectParticleEffectPrefab;

    /// <summary>
    /// Every merchant definition by id, loaded in Start and cleared in OnDestroy. GetMerchant
    /// returns null while it is unset, and RestoreFromBlobData walks it to decide which saved
    /// merchants to load.
    /// </summary>
    private Dictionary<string, ProtoMerchant> _merchantData;
    /// <summary>
    /// Current offer list per merchant id. The generators keep each offer's index field equal to
    /// its list position, and the list is saved under "&lt;id&gt;_currentOffers".
    /// </summary>
    private Dictionary<string, List<MerchantOffer>> _merchantOffers = new Dictionary<string, List<MerchantOffer>>();
    private Dictionary<string, MerchantOrder> _merchantOrders = new Dictionary<string, MerchantOrder>();
    /// <summary>
    /// Keyed by merchant id plus ARRIVE_TIMESTAMP or DEPART_TIMESTAMP; these combined keys are
    /// written into the save dictionary as they are, without a prefix.
    /// </summary>
    private Dictionary<string, long> _merchantTimestamps = new Dictionary<string, long>();

	/// <summary>
	/// Rolling sale logs for windows of ten minutes, one hour and one day. Each entry is a
	/// dictionary holding item, amount and Unix time, and LogSale trims a list to its window only
	/// when a sale is added to that list.
	/// </summary>
	private List<object> _soldItems10m = new List<object>(0);
	private List<object> _soldItems1h = new List<object>(0);
	private List<object> _soldItems1d = new List<object>(0);

    /// <summary>
    /// Where an offered item comes from. Both order generators tag their offers as mill, and
    /// GetNewDragonOffers reads the tag to choose how to look up the make time.
    /// </summary>
    public enum SourceType
    {
        craft,
        poi,
        mill,
        bundle
    };

    #region Unity Lifecycle

    /// <summary>
    /// Assigns the singleton while the object is being constructed, so Instance is already set
    /// before Awake runs; the type check matches an exact MerchantManager only.
    /// </summary>
    public MerchantManager()
    {
        if (GetType() == typeof(MerchantManager))
        {
            Instance = this;
        }
    }

    public Dictionary<string, List<MerchantOffer>> MerchantOffers
    {
        get
        {
            return _merchantOffers;
        }
    }

    /// <summary>
    /// Hands this component to the user-blob system. RestoreFromBlobData iterates _merchantData,
    /// which Start fills, so a restore has to come after Start; a null dictionary would make that
    /// loop throw.
    /// </summary>
    public void Awake()
    {
        SVGameManager.Instance.RegisterComponentForUserBlob(this);
    }

    /// <summary>
    /// Expression function that takes one merchant id argument and returns the result of that
    /// merchant's openExpression, passing true as the default. An unknown merchant or an empty
    /// expression yields true, so a merchant counts as open unless its data says otherwise.
    /// </summary>
    public static object IsMerchantOpen(ProtoExpressionEvalContext evalContext, object[] args)
    {
        ProtoExpression.CheckArgCount("IsMerchantOpen", args, "merchant_id");
        string merchantId = (string)args[0];
        ProtoMerchant merchant = PelneVexDatabase.GetDataByTypeAndId<ProtoMerchant>(merchantId);
        if (merchant != null && !merchant.openExpression.IsNullOrEmpty())
        {
            return merchant.openExpression.EvaluateOrDefault(true, evalContext);
        }
        return true;
    }

    private void Start()
    {
        _merchantData = PelneVexDatabase.GetDataByType<ProtoMerchant>();
    }

    private void OnDestroy()
    {
        _merchantData = null;
        Instance = null;
    }
    #endregion

    #region Protolint

    /// <summary>
    /// Reads one saved offer back from the dictionary written by GetSaveDataForProtoOffer. The
    /// price is stored under "price" but lands in coinPrice, and missing keys fall back to null or
    /// zero. protoItem is looked up again from itemId, because only the id is saved.
    /// </summary>
    public void RestoreProtoOffer(MerchantOffer mo, Dictionary<string, object> ht)
    {
        mo.id = ht.GetOrDefault("id", (string)null);
        mo.orderId = ht.GetOrDefault("orderId", (string)null);
        mo.itemId = ht.GetOrDefault("itemId", (string)null);
        mo.amount = ht.GetOrDefault("amount", 0);
        mo.coinPrice = ht.GetOrDefault("price", 0);
        mo.state = ht.GetOrDefault("state", (string)null);
        mo.dismissTime = ht.GetOrDefault("dismissTime", 0L);
        mo.index = ht.GetOrDefault("index", 0);
        mo.xp = ht.GetOrDefault("xp", 0);
        mo.protoItem = PelneVexDatabase.GetDataByTypeAndId<ProtoInventoryItem>(mo.itemId);
    }

    /// <summary>
    /// Only these nine fields are written. sourceType, chances, sourceCount, items and sourceId are
    /// not saved, and RestoreProtoOffer does not set them.
    /// </summary>
    public Dictionary<string, object> GetSaveDataForProtoOffer(MerchantOffer mo)
    {
        return new Dictionary<string, object>()
        {
            { "id", mo.id },
            { "orderId", mo.orderId },
            { "itemId", mo.itemId },
            { "amount", mo.amount },
            { "price", mo.coinPrice },
            { "state", mo.state },
            { "dismissTime", mo.dismissTime },
            { "index", mo.index },
            { "xp", mo.xp }
        };
    }

    #endregion Protolint

    #region UserBlob Stuffs

    /// <summary>
    /// Builds the save dictionary in three parts: one list per merchant under
    /// "&lt;id&gt;_currentOffers", each timestamp under its combined key, and the three sale logs
    /// under completed10m, completed1h and completed1d.
    /// </summary>
    public BlobSaveDictionary GetBlobDataToSave()
    {
        BlobSaveDictionary dict = new BlobSaveDictionary();
        foreach (KeyValuePair<string, List<MerchantOffer>> kvp in _merchantOffers)
        {
            // Each offer is turned into its plain dictionary form by GetSaveDataForProtoOffer, and
            // the query is handed to BlobSaveList as an enumerator.
            dict.Add(kvp.Key + "_currentOffers", new BlobSaveList((from x in kvp.Value select GetSaveDataForProtoOffer(x)).GetEnumerator(), true));
        }
        foreach (KeyValuePair<string, long> kvp in _merchantTimestamps)
        {
            dict.Add(kvp.Key, kvp.Value);
        }

		BlobSaveList completed10m = new BlobSaveList();
		foreach(object item in _soldItems10m)
		{
			// Entries that are not dictionaries are dropped. Missing fields are written with
			// defaults (empty item, amount 1, time 0), the same defaults that SoldItems and
			// LogSale read with.
			Dictionary<string, object> data = item as Dictionary<string, object>;
			if (data == null)
				continue;
			BlobSaveDictionary d = new BlobSaveDictionary();
			d.Add("item", data.GetOrDefault("item", string.Empty));
			d.Add("amount", data.GetOrDefault("amount", 1));
			d.Add("time", data.GetOrDefault("time", 0L));
			completed10m.Add(d);
		}
		dict.Add("completed10m", completed10m);
		
		BlobSaveList completed1h = new BlobSaveList();
		foreach(object item in _soldItems1h)
		{
			Dictionary<string, object> data = item as Dictionary<string, object>;
			if (data == null)
				continue;
			BlobSaveDictionary d = new BlobSaveDictionary();
			d.Add("item", data.GetOrDefault("item", string.Empty));
			d.Add("amount", data.GetOrDefault("amount", 1));
			d.Add("time", data.GetOrDefault("time", 0L));
			completed1h.Add(d);
		}
		dict.Add("completed1h", completed1h);
		
		BlobSaveList completed1d = new BlobSaveList();
		foreach(object item in _soldItems1d)
		{
			Dictionary<string, object> data = item as Dictionary<string, object>;
			if (data == null)
				continue;
			BlobSaveDictionary d = new BlobSaveDictionary();
			d.Add("item", data.GetOrDefault("item", string.Empty));
			d.Add("amount", data.GetOrDefault("amount", 1));
			d.Add("time", data.GetOrDefault("time", 0L));
			completed1d.Add(d);
		}
		dict.Add("completed1d", completed1d);

        return dict;
    }

    /// <summary>
    /// Restores only merchants present in _merchantData, so saved offers or timestamps for ids
    /// missing from the database are ignored. _merchantOffers.Add expects no entry yet for that id,
    /// which holds on a freshly created component.
    /// </summary>
    public void RestoreFromBlobData(Dictionary<string, object> membersAndValues)
    {
        foreach (var kvp in _merchantData)
        {
            if (membersAndValues.ContainsKey(kvp.Key + "_currentOffers"))
            {
                var offers = membersAndValues.GetList<Dictionary<string, object>>(kvp.Key + "_currentOffers");
                List<MerchantOffer> _offers = new List<MerchantOffer>(0);
                foreach (var offer in offers)
                {
                    MerchantOffer mo = new MerchantOffer();
                    RestoreProtoOffer(mo, offer);
                    _offers.Add(mo);
                }
                _merchantOffers.Add(kvp.Key, _offers);
            }
            // Each timestamp is copied only when its key exists, so GetMerchantTimestamp returns 0
            // for a merchant that never arrived or departed.
            foreach (string timestamp in new[] { ARRIVE_TIMESTAMP, DEPART_TIMESTAMP })
            {
                if (membersAndValues.ContainsKey(kvp.Key + timestamp))
                {
                    _merchantTimestamps[kvp.Key + timestamp] = membersAndValues.GetOrDefault(kvp.Key + timestamp, 0L);
                }
            }
        }
		// A null result from GetList becomes an empty list, so LogSale and SoldItems can iterate
		// without a null check.
		_soldItems10m = membersAndValues.GetList<object>("completed10m") ?? new List<object>(0);
		_soldItems1h = membersAndValues.GetList<object>("completed1h") ?? new List<object>(0);
		_soldItems1d = membersAndValues.GetList<object>("completed1d") ?? new List<object>(0);
    }
    #endregion UserBlob Stuffs

    #region Proto Helpers
    /// <summary>
    /// Returns null both before Start has loaded the data and for unknown ids.
    /// </summary>
    public ProtoMerchant GetMerchant(string merchantId)
    {
        if (_merchantData == null)
        {
            return null;
        }

        if (_merchantData.ContainsKey(merchantId))
        {
            return _merchantData[merchantId];
        }
        return null;
    }

    /// <summary>
    /// A visiting merchant's arrival or departure (ARRIVE_TIMESTAMP, DEPART_TIMESTAMP; Unix time),
    /// saved beside its offers; 0 before the first.
    /// </summary>
    public long GetMerchantTimestamp(string merchantId, string timestamp)
    {
        return _merchantTimestamps.GetOrDefault(merchantId + timestamp, 0L);
    }

    /// <summary>
    /// Every change requests a user-blob save, so arrival and departure times survive a restart.
    /// </summary>
    public void SetMerchantTimestamp(string merchantId, string timestamp, long value)
    {
        _merchantTimestamps[merchantId + timestamp] = value;
        SVGameManager.RequestSaveUserBlob();
    }

    /// <summary>
    /// Counts offers by offer id, not by item id. The merchant must already have an offer list,
    /// because indexing a missing id throws KeyNotFoundException.
    /// </summary>
    public int GetOfferCount(string merchantId, string id)
    {
        int cnt = 0;
        foreach (MerchantOffer offer in _merchantOffers[merchantId])
        {
            if (offer.id == id)
            {
                cnt++;
            }
        }

        return cnt;
    }

    public MerchantOrder GetCurrentDragonOrder(string merchantId)
    {
        if (_merchantOrders.ContainsKey(merchantId))
        {
            return _merchantOrders[merchantId];
        }
        return null;
    }

    /// <summary>
    /// Adds one candidate to the wholesale pools. It skips items hidden from storage, items not yet
    /// unlocked at this level, and items whose hideInDragonMerchantLevel has been reached. It also
    /// skips items already in the merchant's current offers, so a fresh order avoids repeating the
    /// previous one.
    /// </summary>
    private void AddItemToDragonOfferPool(List<MerchantOffer> shortPool, List<MerchantOffer> mediumPool, List<MerchantOffer> longPool, ProtoInventoryItem item, string itemId, SourceType sourceType, string merchantId, int level)
    {
        if (!item.showInStorage)
            return;
        if (item.levelUnlock > level)
            return;
        if (item.hideInDragonMerchantLevel <= level)
            return;

        if (_merchantOffers.ContainsKey(merchantId) && _merchantOffers[merchantId].Any(x => x.itemId == item.id))
            return;

        MerchantOffer dragonOffer = new MerchantOffer();
        dragonOffer.itemId = item.id;
        dragonOffer.sourceType = sourceType;
        // Rewards scale the item's base values by the merchant's multipliers; for example,
        // xpBonusMultiplier 1.5 on an offerXp of 8 gives 12 xp.
        dragonOffer.xp = Mathf.RoundToInt(GetMerchant(merchantId).xpBonusMultiplier * (float)item.offerXp);
        dragonOffer.coinPrice = Mathf.RoundToInt(GetMerchant(merchantId).goldBonusMultiplier * (float)item.value());
        dragonOffer.protoItem = item;

        // The weight is a random roll in [0,1] when no world entity exists for the item id, and in
        // [0,5] otherwise, so items the player can already produce tend to win when the top
        // weights are picked.
        int sourceEntityCountForThisItem = SVEntitiesManager.GetWorldEntitiesByProtoId(dragonOffer.itemId).Count;
        dragonOffer.sourceCount = sourceEntityCountForThisItem;
        if (sourceEntityCountForThisItem == 0)
        {
            dragonOffer.chances = 1f * UnityEngine.Random.Range(0f, 1f);
        }
        else
        {
            dragonOffer.chances = 5f * UnityEngine.Random.Range(0f, 1f);
        }
        // An item already present in any of the three pools is not added again.
        if (HandleDuplication(shortPool, dragonOffer))
        {
            return;
        }
        if (HandleDuplication(mediumPool, dragonOffer))
        {
            return;
        }
        if (HandleDuplication(longPool, dragonOffer))
        {
            return;
        }

        List<MerchantOffer> target = null;
        // The tuning values are minutes turned into seconds. With WholesalerShortTime 30 and
        // WholesalerLongTime 120, an item taking 1,000 s from scratch goes to the short pool, one
        // taking 3,600 s goes to medium, and one taking 7,200 s or more goes to long.
        var shortThreshold = TuningManager.GetDynamicTuningValue("WholesalerShortTime") * SVTime.SecondsPerMinute;
        var longThreshold = TuningManager.GetDynamicTuningValue("WholesalerLongTime") * SVTime.SecondsPerMinute;
        if (item.creationTimeFromScratchSeconds < shortThreshold)
        {
            target = shortPool;
        }
        else if (item.creationTimeFromScratchSeconds < longThreshold)
        {
            target = mediumPool;
        }
        else
        {
            target = longPool;
        }

        target.Add(dragonOffer);
    }

    /// <summary>
    /// Applies the same filters and pool split as the wholesale version but skips the check against
    /// current offers. Every candidate gets weight 1 and source count 1, and the lighthouse
    /// thresholds LHEasyPureChainTimeThreshold and LHMediumPureChainTimeThreshold decide its pool.
    /// </summary>
    private void AddItemToLighthouseOfferPool(List<MerchantOffer> shortPool, List<MerchantOffer> mediumPool, List<MerchantOffer> longPool, ProtoInventoryItem item, string itemId, SourceType sourceType, string merchantId, int level)
    {
        if (!item.showInStorage)
            return;
        if (item.levelUnlock > level)
            return;
        if (item.hideInDragonMerchantLevel <= level)
            return;

        MerchantOffer lightHouseOffer = new MerchantOffer();
        lightHouseOffer.itemId = item.id;
        lightHouseOffer.sourceType = sourceType;
        lightHouseOffer.xp = Mathf.RoundToInt(GetMerchant(merchantId).xpBonusMultiplier * (float)item.offerXp);
        lightHouseOffer.coinPrice = Mathf.RoundToInt(GetMerchant(merchantId).goldBonusMultiplier * (float)item.value());
        lightHouseOffer.protoItem = item;

        lightHouseOffer.sourceCount = 1;
        lightHouseOffer.chances = 1f;

        if (HandleDuplication(shortPool, lightHouseOffer))
        {
            return;
        }
        if (HandleDuplication(mediumPool, lightHouseOffer))
        {
            return;
        }
        if (HandleDuplication(longPool, lightHouseOffer))
        {
            return;
        }

        List<MerchantOffer> target = null;

        var easyThreshold = TuningManager.GetDynamicTuningValue("LHEasyPureChainTimeThreshold") * SVTime.SecondsPerMinute;
        var hardThreshold = TuningManager.GetDynamicTuningValue("LHMediumPureChainTimeThreshold") * SVTime.SecondsPerMinute;

        if (item.creationTimeFromScratchSeconds < easyThreshold)
        {
            target = shortPool;
        }
        else if (item.creationTimeFromScratchSeconds < hardThreshold)
        {
            target = mediumPool;
        }
        else
        {
            target = longPool;
        }

        target.Add(lightHouseOffer);
    }

    /// <summary>
    /// Returns true when the pool already holds an offer for the same item id. It runs before a
    /// pool is chosen, so one item never sits in two pools.
    /// </summary>
    bool HandleDuplication(List<MerchantOffer> pool, MerchantOffer o)
    {
        for (int i = 0; i < pool.Count; i++)
        {
            MerchantOffer shortOffer = pool[i];

            if (shortOffer.itemId == o.itemId)
            {
                return true;
            }
        }


        return false;
    }


    /// <summary>
    /// Generates a fresh wholesale order and replaces the merchant's stored offers with it. It
    /// returns null when a manager or the merchant data is missing, when the merchant is locked at
    /// this level, when any of the three pools is empty, when the level's crate size is under 3, or
    /// when any step throws.
    /// </summary>
    public List<MerchantOffer> GetNewDragonOffers(string merchantId)
    {
        ItemManager im = ItemManager.Instance;
        SVLevelManager lvlm = SVLevelManager.Instance;
        if (lvlm == null || im == null)
        {
            return null;
        }
        int level = lvlm.Level;

        ProtoMerchant currentMerchant = GetMerchant(merchantId);
        if (currentMerchant == null)
        {
            return null;
        }

        if (currentMerchant.levelUnlock > level)
        {
            return null;
        }

        List<MerchantOffer> shortPool = new List<MerchantOffer>(0);
        List<MerchantOffer> mediumPool = new List<MerchantOffer>(0);
        List<MerchantOffer> longPool = new List<MerchantOffer>(0);

        try
        {
            // Every source is treated as a mill item, and sources whose item id does not resolve
            // are skipped.
            for (int i = 0; i < currentMerchant.sources.Length; i++)
            {
                var oneSource = currentMerchant.sources[i];
                var item = im.GetItem(oneSource.itemId);

                if (item != null)
                {
                    AddItemToDragonOfferPool(shortPool, mediumPool, longPool, item, oneSource.itemId, SourceType.mill, merchantId, level);
                }
            }

            List<MerchantOffer> selected = new List<MerchantOffer>(0);
            List<MerchantOffer> sortedPool = new List<MerchantOffer>(0);

            if (shortPool.Count == 0 || mediumPool.Count == 0 || longPool.Count == 0)
            {
                return null;
            }

            List<string> proceduralTimes = new List<string>(0);

            // E3D holds the previous difficulty value. The new value comes from the tuning named
            // by the E3dTuningId setting, unless the WholesalerLapserTuningReset tuning evaluates
            // to something other than the previous value; in that case the reset value wins.
            int maxOf = (int)TuningManager.Instance.GetTuningValue("E3D");
            int tuningReset = TuningManager.Instance.EvaluateTuningValue(TuningManager.Instance.GetProtoTuning("WholesalerLapserTuningReset"));
            int eTuningValue = TuningManager.Instance.EvaluateTuningValue(TuningManager.Instance.GetProtoTuning((string)PelneVexDatabase.GetSetting("E3dTuningId")));

            if (tuningReset != maxOf)
            {
                eTuningValue = tuningReset;
            }
            // The chosen value is stored back as E3D, and whenever it differs from the previous
            // value both streak counters restart at zero.
            TuningManager.Instance.SetTuningValue("E3D", eTuningValue);
            if (eTuningValue != maxOf)
            {
                TuningManager.Instance.SetTuningValue("ConsecutiveWin", 0.0f);
                TuningManager.Instance.SetTuningValue("ConsecutiveLoss", 0.0f);
            }

            // The order takes the top-weighted short item, the top medium item, and then either a
            // second medium item or the top long item. Only this branch fills sortedPool, so a
            // merchant without checkCraftingAbility gets no picks here.
            if (currentMerchant.checkCraftingAbility)
            {
                List<MerchantOffer> sortedCraftableShortPool = shortPool.FindAll(x => x.protoItem.CanCraft() || x.protoItem.HasExpansion());
                List<MerchantOffer> sortedCraftableMediumPool = mediumPool.FindAll(x => x.protoItem.CanCraft() || x.protoItem.HasExpansion());
                List<MerchantOffer> sortedCraftableLongPool = longPool.FindAll(x => x.protoItem.CanCraft() || x.protoItem.HasExpansion());

                // Prefers items the player can craft or has an expansion for, but falls back to
                // the whole pool when the craftable subset is smaller than what is taken from it:
                // one short, two medium, one long.
                if (sortedCraftableShortPool.Count < 1)
                {
                    sortedCraftableShortPool = shortPool;
                }
                if (sortedCraftableMediumPool.Count < 2)
                {
                    sortedCraftableMediumPool = mediumPool;
                }
                if (sortedCraftableLongPool.Count < 1)
                {
                    sortedCraftableLongPool = longPool;
                }

                int keyToJump = TuningManager.GetDynamicTuningValue("WholesalerMedLongDifficulty");
                MerchantOffer short1 = sortedCraftableShortPool.OrderByDescending(x => x.chances).First();
                sortedPool.Add(short1);
                // proceduralTimes runs parallel to sortedPool: entry i names the work-time tuning
                // used to size pick i.
                proceduralTimes.Add("WholesalerShortWorkTime");

                var sortedCraftableMediumPoolArray = sortedCraftableMediumPool.OrderByDescending(x => x.chances);
                sortedPool.Add(sortedCraftableMediumPoolArray.ElementAt(0));
                proceduralTimes.Add("WholesalerMedWorkTime");

                // At or below the WholesalerMedLongDifficulty tuning, the third pick is a second
                // medium item. Above it, or when only one medium candidate exists, the third pick
                // is a long item.
                if (eTuningValue <= keyToJump && sortedCraftableMediumPoolArray.Count() > 1)
                {
                    sortedPool.Add(sortedCraftableMediumPoolArray.ElementAt(1));
                    proceduralTimes.Add("WholesalerMedWorkTime");
                }
                else
                {
                    MerchantOffer long1 = sortedCraftableLongPool.OrderByDescending(x => x.chances).First();
                    sortedPool.Add(long1);
                    proceduralTimes.Add("WholesalerLongWorkTime");
                }
            }

            // If several level entries match, the last one seen wins; with no match, a divisor of
            // 2 is used.
            ProtoLevel protoLevel = null;
            var pLevel = PelneVexDatabase.GetDataByType<ProtoLevel>();
            foreach (var pair in pLevel)
            {
                if (pair.Value.level == level)
                {
                    protoLevel = pair.Value;
                }
            }
            // The crate size divided by 3 sets how many copies each pick is split into; for
            // example, crateSize 12 gives 4. A result below 1 aborts the order.
            int crateTrailerDivisor = protoLevel == null ? 2 : protoLevel.crateSize / 3;
            if (crateTrailerDivisor < 1)
            {
                return null;
            }

            for (int i = 0; i < sortedPool.Count; i++)
            {
                MerchantOffer one = sortedPool[i];

                // Target work time for this slot in seconds, taken from the tuning named in
                // proceduralTimes.
                int dynamicTuningSeconds = TuningManager.GetDynamicTuningValue(proceduralTimes[i]) * SVTime.SecondsPerMinute;
                int makeTimeSeconds = 0;

                if (one.sourceType == SourceType.craft || one.sourceType == SourceType.mill)
                {
                    makeTimeSeconds = GetMakeTime(one.itemId);
                }
                else if (one.sourceType == SourceType.poi)
                {
                    makeTimeSeconds = im.GetItem(one.itemId).creationTimeFromScratchSeconds;
                }

                // The make time is floored at 1 second so the division below is never by zero;
                // GetMakeTime returns 0 for items hidden from storage.
                makeTimeSeconds = Math.Max(1, makeTimeSeconds);
                float waitTimeMultiplier = 1.0f;

                // Maps E3D to a multiplier on the work time. Values up to 4 give 0.2 per step (0,
                // 0.2, up to 0.8). Values 5 to 7 give 1.0, 1.25 and 1.5. From 8 on the multiplier
                // is E3D minus 6 (2, 3 and so on).
                if (eTuningValue <= 4)
                {
                    float r = 0.2f;
                    float c = eTuningValue * r;
                    waitTimeMultiplier = c;
                }
                else if (eTuningValue <= 7)
                {
                    float r = 0.25f;
                    float c = ((eTuningValue - 5) * r) + 1.0f;
                    waitTimeMultiplier = c;
                }
                else
                {
                    float c = eTuningValue - 6;
                    waitTimeMultiplier = c;
                }

                // Number of units the player could make in the scaled work time. For example, a
                // 60-minute work time (3,600 s), E3D 6 (multiplier 1.25) and a 300 s make time
                // give ceil(4,500 / 300) = 15.
                int quantityCalculation = Mathf.CeilToInt((dynamicTuningSeconds * waitTimeMultiplier) / makeTimeSeconds);
                // The divisor is reset on each pass because the previous pick may have lowered it.
                // When fewer units are wanted than the divisor, the divisor drops to that count so
                // each copy asks for one crate; 3 units with a divisor of 4 give 3 copies of 1.
                crateTrailerDivisor = protoLevel == null ? 2 : protoLevel.crateSize / 3;

                if (quantityCalculation < crateTrailerDivisor)
                {
                    crateTrailerDivisor = quantityCalculation;
                }

                // Continuing the example, 15 units over 4 copies need ceil(15 / 4) = 4 crates per
                // copy.
                int cratesRequired = Mathf.CeilToInt((float)quantityCalculation / (float)crateTrailerDivisor);

                // Sets the cap on crates per copy. When the tt_heli_crate_cap variant is 1 or
                // less, the cap is (WholesalerItemCapBase + WholesalerItemCapIncrement × E3D)
                // percent of the farm's total item limit, rounded up; otherwise it is the
                // E3dCrateCap setting. For example, base 10, increment 2, E3D 5 and a limit of 200
                // give ceil(0.2 × 200) = 40.
                int localCrateCap = EosManager.Instance.GetExperimentVariantAsInt("tt_heli_crate_cap");
                float defaultCap = TuningManager.GetDynamicTuningValue("WholesalerItemCapBase") / 100.0f;
                float incrementCap = TuningManager.GetDynamicTuningValue("WholesalerItemCapIncrement") / 100.0f;
                float scaledCap = incrementCap * eTuningValue + defaultCap;
                int serverCrateCap = localCrateCap <= 1 ? (int)Math.Ceiling(scaledCap * FarmStorageManager.Instance.CurrentItemLimit(FarmStorageType.All)) : (int)PelneVexDatabase.GetSetting("E3dCrateCap");

                // Crates are clamped to the cap but never go below 1, even when the cap itself is
                // 0.
                cratesRequired = Math.Max(1,Math.Min(cratesRequired, serverCrateCap));

                // The unit price is scaled by the crate count before cloning, so every copy
                // carries the same amount and total price.
                one.amount = cratesRequired;
                one.coinPrice *= one.amount;

                // Adds crateTrailerDivisor clones of the pick, so one item fills several order
                // slots.
                for (int j = 0; j < crateTrailerDivisor; j++)
                {
                    MerchantOffer newOne = one.Clone();

                    selected.Add(newOne);
                }
            }

            // The divisor logged here is the one left by the last pick. The item summary merges
            // consecutive copies of the same item through GenerateIdAndQuantityString.
            StatManager.Instance.TrackCount("game_actions", "wholesaler", "order", WellezoConvert.ToStringInvariant((object)TuningManager.Instance.GetTuningValue("E3D")), WellezoConvert.ToStringInvariant(crateTrailerDivisor),
            GenerateIdAndQuantityString(selected), 1);


            // Indices are renumbered to list positions before the order replaces the stored offers
            // and a save is requested.
            for (int i = 0; i < selected.Count; i++)
            {
                selected[i].index = i;
            }

            _merchantOffers[merchantId] = selected;
            SVGameManager.RequestSaveUserBlob();
            return selected;
        }
        catch (Exception exp)
        {
            // The stored offers are replaced only at the end, so a failure leaves them as they
            // were, although E3D and the streak counters may already have changed.
            SVDebugLog.SplunkLogSampled("GetNewDragonOffers threw an exception!", "UnknownException", exp.ToString());
        }
        return null;
    }

    /// <summary>
    /// Generates a lighthouse order in three steps. Six slots each get a difficulty card and a type
    /// card, one slot is then swapped for a rare treasure, and finally a stack size is rolled for
    /// each slot. Like the wholesale version, it replaces the stored offers and returns null on
    /// missing data, a locked merchant, an empty pool or any exception.
    /// </summary>
    public List<MerchantOffer> GetNewLighthouseOffers(string merchantId)
    {
        ItemManager im = ItemManager.Instance;
        SVLevelManager lvlm = SVLevelManager.Instance;
        if (lvlm == null || im == null)
        {
            return null;
        }
        int level = lvlm.Level;

        ProtoMerchant currentMerchant = GetMerchant(merchantId);
        if (currentMerchant == null)
        {
            return null;
        }

        if (currentMerchant.levelUnlock > level)
        {
            return null;
        }

        // this flag helps us controll how we show the ftue flow
        bool isPikeFtue = LighthouseMerchantBehavior.IsFtueActive();

        List<MerchantOffer> shortPool = new List<MerchantOffer>(0);//1 chance
        List<MerchantOffer> mediumPool = new List<MerchantOffer>(0);//2 chance
        List<MerchantOffer> longPool = new List<MerchantOffer>(0);//3 chance
        HashSet<string> disabledItems = new HashSet<string>();
        HashSet<string> specialItemsForFtue = new HashSet<string>();
        List<ProtoInventoryItem> rareTreasures = new List<ProtoInventoryItem>(0);

        try
        {
            for (int i = 0; i < currentMerchant.sources.Length; i++)
            {
                var thisSource = currentMerchant.sources[i];
                var item = im.GetItem(thisSource.itemId);

                //pikeSpecialChance indicates which chance pool this item belongs in during pike's ftue
                if (item != null)
                {
                    // pikeSpecialChance sorts the sources. A value of 1 joins disabledItems and
                    // the pools, 2 joins specialItemsForFtue and the pools, and 3 goes only to the
                    // rare treasure list. Any other value leaves the source out entirely.
                    if (thisSource.pikeSpecialChance == 1)
                    {
                        disabledItems.Add(thisSource.itemId);
                    }
                    else if (thisSource.pikeSpecialChance == 2)
                    {
                        specialItemsForFtue.Add(thisSource.itemId);
                    }
                    else if (thisSource.pikeSpecialChance == 3)
                    {
                        rareTreasures.Add(item);
                        continue;
                    }
                    else
                    {
                        continue;
                    }
                    AddItemToLighthouseOfferPool(shortPool, mediumPool, longPool, item, thisSource.itemId, SourceType.mill, merchantId, level);
                }
            }

            List<MerchantOffer> selected = new List<MerchantOffer>(0);
            List<MerchantOffer> sortedPool = new List<MerchantOffer>(0);

            if (shortPool.Count == 0 || mediumPool.Count == 0 || longPool.Count == 0)
            {
                return null;
            }

            //add cards to a list
            var listOfCards = new List<int>(0);
            // Builds the type deck from LHFarmlandItemCards copies of 1 and LHKeepsakeItemCards
            // copies of 2. The loop below reads the first six entries of both this deck and the
            // difficulty deck, so each needs at least six cards; otherwise the indexing throws and
            // the order comes back null.
            var farmland = TuningManager.GetDynamicTuningValue("LHFarmlandItemCards");
            listOfCards.AddRange(Enumerable.Repeat(1, farmland));
            var keepsake = TuningManager.GetDynamicTuningValue("LHKeepsakeItemCards");
            listOfCards.AddRange(Enumerable.Repeat(2, keepsake));

            //shuffle the list to randomize the cards in the deck
            Shuffle.InPlaceShuffle(listOfCards);

            // build the list of item difficulty
            var listOfItemDifficulty = new List<int>(0);
            var easyItems = TuningManager.GetDynamicTuningValue("LHEasyItemCards");
            listOfItemDifficulty.AddRange(Enumerable.Repeat(1, easyItems));
            var mediumItems = TuningManager.GetDynamicTuningValue("LHMediumItemCards");
            listOfItemDifficulty.AddRange(Enumerable.Repeat(2, mediumItems));
            var hardItems = TuningManager.GetDynamicTuningValue("LHHardItemCards");
            listOfItemDifficulty.AddRange(Enumerable.Repeat(3, hardItems));

            //shuffle the list of cards
            Shuffle.InPlaceShuffle(listOfItemDifficulty);

            // Switches a pool to its craftable-or-expansion subset only when that subset holds at
            // least as many items as there are cards of that difficulty.
            if(currentMerchant.checkCraftingAbility)
            {
                List<MerchantOffer> sortedCraftableShortPool = shortPool.FindAll(x => x.protoItem.CanCraft() || x.protoItem.HasExpansion());
                List<MerchantOffer> sortedCraftableMediumPool = mediumPool.FindAll(x => x.protoItem.CanCraft() || x.protoItem.HasExpansion());
                List<MerchantOffer> sortedCraftableLongPool = longPool.FindAll(x => x.protoItem.CanCraft() || x.protoItem.HasExpansion());

                if (sortedCraftableShortPool.Count >= easyItems)
                {
                    shortPool = sortedCraftableShortPool;
                }
                if (sortedCraftableMediumPool.Count >= mediumItems)
                {
                    mediumPool = sortedCraftableMediumPool;
                }
                if (sortedCraftableLongPool.Count >= hardItems)
                {
                    longPool = sortedCraftableLongPool;
                }
            }
            // select my next items based on difficulty of items
            List<MerchantOffer> newPool = null;
            HashSet<string> currentDisabledItems = null;
            // Card 1 draws from the disabledItems set and card 2 from specialItemsForFtue, within
            // the pool of the dealt difficulty.
            for (int i = 0; i < 6; i++)
            {
                switch (listOfItemDifficulty[i])
                {
                    case 1:
                        newPool = shortPool;
                        break;
                    case 2:
                        newPool = mediumPool;
                        break;
                    case 3:
                        newPool = longPool;
                        break;
                }

                if (listOfCards[i] == 1)
                {
                    currentDisabledItems = disabledItems;
                }
                else if (listOfCards[i] == 2)
                {
                    currentDisabledItems = specialItemsForFtue;
                }

                IEnumerable<MerchantOffer> items;

                // attempt to find an item that is in our disabled pool which is not included in our selected items
                bool hadToUseDupe = false;
                // The two fallbacks below may repeat an item that is already in the order, which
                // is why they set hadToUseDupe.
                items = newPool.Where(s => currentDisabledItems.Contains(s.itemId) && !selected.Exists(x => x.itemId == s.itemId));
                // our search has failed, add the special item with the given difficulty.
                if (items.Count() == 0)
                {
                    items = newPool.Where(s => currentDisabledItems.Contains(s.itemId));
                    hadToUseDupe = true;
                }
                //no available items that fit the difficulty and disability we are looking for at this stage
                //Grab any item of this difficulty to fit the criteria.
                if (items.Count() == 0)
                {
                    items = newPool;
                    hadToUseDupe = true;
                }

                int selectedPosition = UnityEngine.Random.Range(1, items.Count()) - 1;

                MerchantOffer selectedItem = null;

                if (hadToUseDupe == true)
                { 
                    // A repeated pick gets its own MerchantOffer copy, because amount and
                    // coinPrice are later set per slot and a shared object would have its price
                    // multiplied twice.
                    var dupeItem = items.ElementAt(selectedPosition);
                    selectedItem = new MerchantOffer();
                    selectedItem.itemId = dupeItem.itemId;
                    selectedItem.sourceType = dupeItem.sourceType;
                    selectedItem.xp = dupeItem.xp;
                    selectedItem.coinPrice = dupeItem.coinPrice;
                    selectedItem.protoItem = dupeItem.protoItem;
                    selectedItem.sourceCount = dupeItem.sourceCount;
                    selectedItem.chances = dupeItem.chances;
                }
                else
                    selectedItem = items.ElementAt(selectedPosition);

                //when we start the new flow we want everything to be completable for a less frustrating circumstance for new users
                if (isPikeFtue && LighthouseMerchantBehavior.Instance.merchantLevel == 0)
                {
                    selectedItem.state = MerchantOffer.STATE_COMPLETE;
                }
                selected.Add(selectedItem);
            }

            int rareTreasureCount = rareTreasures.Count;
            ProtoInventoryItem rareItem = null;

            //snag our rare treasure item and guarantee it in our cages
            if (isPikeFtue)
            {
                // During the FTUE, the first treasure the player already owns is guaranteed;
                // setting rareItem here also skips the reroll loop below.
                foreach (ProtoInventoryItem treasure in rareTreasures)
                {
                    if (InventoryHelper.Currency.GetCount(treasure.id) > 0)
                    {
                        rareItem = treasure;
                        break;
                    }
                }
            }

            // Rerolls until it finds a treasure absent from the current order. With no saved
            // order, or when every treasure is already on it, the first roll is kept. An empty
            // treasure list throws here, and the catch returns null.
            bool allRareOffered = _merchantOffers.ContainsKey(merchantId) && rareTreasures.All(t => _merchantOffers[merchantId].Any(x => x.itemId == t.id));
            while (rareItem == null)
            {
                //snag our rare treasure item, skipping any already offered
                int rareIndex = UnityEngine.Random.Range(0, rareTreasureCount);
                rareItem = rareTreasures[rareIndex];
                if (_merchantOffers.ContainsKey(merchantId))
                {
                    if (!allRareOffered && _merchantOffers[merchantId].Any(x => x.itemId == rareItem.id))
                    {
                        rareItem = null;
                    }
                }
                else
                    break;
            }

            // Slot that receives the rare treasure; the pick already in that slot is discarded.
            int rareOfferIndex = UnityEngine.Random.Range(0, selected.Count - 1);

            if(rareItem != null)
            {
                MerchantOffer rareOffer = new MerchantOffer();
                rareOffer.itemId = rareItem.id;
                rareOffer.sourceType = SourceType.mill;
                rareOffer.xp = Mathf.RoundToInt(GetMerchant(merchantId).xpBonusMultiplier * (float)rareItem.offerXp);
                rareOffer.coinPrice = Mathf.RoundToInt(GetMerchant(merchantId).goldBonusMultiplier * (float)rareItem.value());
                rareOffer.protoItem = rareItem;
                rareOffer.sourceCount = 1;
                rareOffer.chances = 1f;
                selected[rareOfferIndex] = rareOffer;
            }

            //calculate our stack size of items based on balance outcomes.

            //+ merchant is very generous, +- merchant is normal, +- merchant is stingy, - merchant is bully, -- merchant is malicious
            int LHStackDifficulty = (int)TuningManager.Instance.GetTuningValue("LHDifficulty");
            // LHDifficulty, plus one once the player reaches LHDifficultyIncreaseLevel and clamped
            // to -2..2, picks the modifier key by suffix. For example, difficulty -1 reads
            // LHDifficultyStackModifier-1, and a value of 20 there makes the multiplier 1.2.
            int stackDifficulty = LHStackDifficulty;
            if (level >= TuningManager.GetDynamicTuningValue("LHDifficultyIncreaseLevel"))
            {
                stackDifficulty++;
            }

            stackDifficulty = Mathf.Clamp(stackDifficulty, -2, 2);

            float lhDifficultyMod = 1.0f + TuningManager.GetDynamicTuningValue("LHDifficultyStackModifier" + stackDifficulty) / 100.0f;

            for (int i = 0; i < selected.Count; i++)
            {
                MerchantOffer selectedItem = selected[i];

                int itemStackSize = 1;

                // The rare slot ignores the difficulty deck. Its stack depends on how many
                // treasures the player owns in total and on stackDifficulty, and the FTUE check
                // runs last and forces it back to 1, overriding the earlier branches.
                if (i == rareOfferIndex)
                {
                    int totalOwned = 0;
                    foreach (ProtoInventoryItem treasure in rareTreasures)
                    {
                        totalOwned += InventoryHelper.Currency.GetCount(treasure.id);
                    }

                    int lockedAccessRareNeededToMakeTwo = TuningManager.GetDynamicTuningValue("LHRareTreasureAmountFor2xReq");
                    if(totalOwned >= lockedAccessRareNeededToMakeTwo)
                    {
                        if (UnityEngine.Random.Range(1,3) == 3)
                        {
                            itemStackSize = 2;
                        }
                        
                    }
                    //first check if its too hard and we have a prestige player, give singleton rare items
                    if(stackDifficulty < 0 && totalOwned == 2)
                    {
                        itemStackSize = 1;
                    }
                    else if (stackDifficulty == 1)
                    {
                        if (totalOwned == 1 && UnityEngine.Random.Range(1, 3) == 3)
                        {
                            itemStackSize = 2;
                        }
                    }
                    else if (stackDifficulty == 2)
                    {
                        if (totalOwned == 1 && UnityEngine.Random.Range(1, 4) < 4)
                        {
                            itemStackSize = 2;
                        }
                    }
                    if(isPikeFtue)
                    {
                        itemStackSize = 1;
                    }
                }
                else
                {
                    int min = 0;
                    int max = 0;
                    switch(listOfItemDifficulty[i])
                    {
                        case 1:
                            min = TuningManager.GetDynamicTuningValue("LHEasyMinimumItemStack");
                            max = TuningManager.GetDynamicTuningValue("LHEasyMaximumItemStack");
                            break;
                        case 2:
                            min = TuningManager.GetDynamicTuningValue("LHMediumMinimumItemStack");
                            max = TuningManager.GetDynamicTuningValue("LHMediumMaximumItemStack");
                            break;
                        case 3:
                            min = TuningManager.GetDynamicTuningValue("LHHardMinimumItemStack");
                            max = TuningManager.GetDynamicTuningValue("LHHardMaximumItemStack");
                            break;
                    }

                    // Ordinary slots roll a stack between the difficulty's tuned minimum and
                    // maximum, then scale it by the difficulty modifier and truncate; a roll of 7
                    // at 1.2 gives 8.
                    itemStackSize = UnityEngine.Random.Range(min, max);
                    itemStackSize = (int)(itemStackSize * lhDifficultyMod);
                }

                selectedItem.amount = itemStackSize;
                // The price becomes unit price times stack, as in the wholesale order.
                selectedItem.coinPrice *= selectedItem.amount;

                sortedPool.Add(selectedItem);
            }

            string orderItemIds = string.Empty;
            string orderItemAmounts = string.Empty;

            // The stats strings list ids and amounts, each followed by a semicolon; two slots a×3
            // and b×5 give "a;b;" and "3;5;".
            foreach (MerchantOffer requestedItem in sortedPool)
            {
                orderItemIds += requestedItem.itemId + ";";
                orderItemAmounts += requestedItem.amount + ";";
            }
            StatManager.Instance.TrackCount("game_actions", "lighthouse", "order", orderItemIds, orderItemAmounts, null, 1);
            

            for (int i = 0; i < sortedPool.Count; i++)
            {
                sortedPool[i].index = i;
            }

            _merchantOffers[merchantId] = sortedPool;
            SVGameManager.RequestSaveUserBlob();
            return sortedPool;
        }
        catch (Exception exp)
        {
            SVDebugLog.SplunkLogSampled("GetNewLighthouseOffers threw an exception!", "UnknownException", exp.ToString());
        }
        return null;
    }

    /// <summary>
    /// Returns the seconds needed to make an item from scratch, or 0 when the item is hidden from
    /// storage; the caller raises 0 to 1.
    /// </summary>
    private int GetMakeTime(string itemId)
    {
        ItemManager im = ItemManager.Instance;
        var item = im.GetItem(itemId);

        if (!item.showInStorage)
        {
            return 0;
        }
        
        return item.creationTimeFromScratchSeconds;
    }
    #endregion

    /// <summary>
    /// Returns the stored offers whenever any exist, whichever generator made them; otherwise it
    /// generates a wholesale order, which also stores and saves it.
    /// </summary>
    public List<MerchantOffer> GetDragonOffers(string merchantId)
    {
        if (_merchantOffers.ContainsKey(merchantId))
        {
            return _merchantOffers[merchantId];
        }
        return GetNewDragonOffers(merchantId);
    }

    /// <summary>
    /// Uses the same cache-or-generate pattern, generating a lighthouse order when nothing is
    /// stored.
    /// </summary>
    public List<MerchantOffer> GetLighthouseOffers(string merchantId)
    {
        if (_merchantOffers.ContainsKey(merchantId))
        {
            return _merchantOffers[merchantId];
        }
        return GetNewLighthouseOffers(merchantId);
    }

    public bool IsOffersGenerated(string merchantId)
    {
        return _merchantOffers.ContainsKey(merchantId);
    }

    /// <summary>
    /// Returns the stored offers after replacing any whose item no longer resolves in ItemManager
    /// with a pick from GetNewOffer at the same index, and returns null when the merchant has no
    /// offers yet. A save is requested whenever a replacement was attempted, even if GetNewOffer
    /// found nothing and the slot kept its old offer.
    /// </summary>
    public List<MerchantOffer> GetOffers(string merchantId)
    {
        bool offersChanged = false;
        if (_merchantOffers.ContainsKey(merchantId))
        {
            var itemManager = ItemManager.Instance;

            for (int i = 0; i < _merchantOffers[merchantId].Count; i++)
            {
                MerchantOffer offer = _merchantOffers[merchantId][i];

                ProtoInventoryItem item = itemManager.GetItem(offer.itemId);
                if (item == null)
                {
                     //since we have null protos we should nuke the offer and regenerate it
                    offer = GetNewOffer(merchantId);
                    if (offer != null)
                    {
                        offer.index = i;
                        _merchantOffers[merchantId][i] = offer;
                    }
                    offersChanged = true;
                }
            }
            if (offersChanged)
            {
                SVGameManager.RequestSaveUserBlob();
            }
            return _merchantOffers[merchantId];
        }
        return null;
    }

    /// <summary>
    /// Picks a replacement offer. With oldOfferIndex set, that slot is first blanked so its item no
    /// longer counts as on offer, and the old item is excluded. The first pass takes the
    /// highest-weighted pool item that is not already offered and is within its slot limit; a
    /// dismissal gets a second pass without the slot limit. If both fail, the old offer is reused
    /// with a changed quantity, and the caller must write the result back as NewOffer and
    /// DismissOffer do.
    /// </summary>
    public MerchantOffer GetNewOffer(string merchantId, int oldOfferIndex = -1, bool isDismiss = false)
    {
        MerchantOffer oldOffer = null;
        if(oldOfferIndex != -1)
        {
            oldOffer = _merchantOffers[merchantId][oldOfferIndex];
            _merchantOffers[merchantId][oldOfferIndex] = new MerchantOffer();
        }

        // maintain the priority order of the pool while filtering this time.
        List<MerchantOffer> newOfferPool = BuildOfferPool(merchantId);

        foreach (MerchantOffer o in newOfferPool)
        {
            if (oldOffer != null && o.itemId == oldOffer.itemId) 
            { 
                continue;
            }

            if (_merchantOffers[merchantId].Any(x => x.itemId == o.itemId))
            {
                continue;
            }

			int slotCount = _merchantOffers[merchantId].Count(f => f.itemId == o.itemId);
			int slotMax;

			// Items with no world entity are limited to one slot; all others use maxSlots from
			// GetMerchantSource.
			if (SVEntitiesManager.GetWorldEntitiesByProtoId(o.itemId).Count == 0)
			{
				slotMax = 1;
			}
			else
			{
				slotMax = GetMerchantSource(merchantId, o.itemId).maxSlots;
			}

			if (slotCount >= slotMax)
			{
				continue;
			}
			
            //we want to try to get fresh offers first and foremost.
            return o;
        }

        // this was a new addition so the merchant can come out and say ok, I know you dissapointed me earlier, but I have something else. Allows repeating an offer
        if (isDismiss)
        {
            foreach (MerchantOffer o in newOfferPool)
            {
                if (oldOffer != null && o.itemId == oldOffer.itemId)
                {
                    continue;
                }

                if (_merchantOffers[merchantId].Any(x => x.itemId == o.itemId))
                {
                    continue;
                }
                return o;
            }
        }

        if (oldOffer != null)
        {
            // Reuse keeps the unit price, computed by integer division, and applies it to the new
            // amount; 90 coins for 3 gives 30 each, so an amount of 2 costs 60. When quantities
            // may vary, a single-unit offer moves to 2. A non-zero castlem_ftue_repeatorder
            // variant keeps the amount unchanged.
            int unitPrice = oldOffer.coinPrice / oldOffer.amount;
            bool shouldVaryQuantity = true;

            if (ExperimentManager.Instance.GetExperimentVariant("castlem_ftue_repeatorder") != 0)
            {
                shouldVaryQuantity = false;
            }

            if (shouldVaryQuantity)
            {
                if (oldOffer.amount == 1)
                {
                    oldOffer.amount = 2;
                }
                else
                {
                    oldOffer.amount += (UnityEngine.Random.Range(0, 1) == 1 ? 1 : -1);
                }
            }

            oldOffer.coinPrice = unitPrice * oldOffer.amount;
            return oldOffer;
        }

        return null;
    }

    private ProtoMerchantSource GetMerchantSource(string merchantId, string itemId)
    {
        ProtoMerchant merchantData = GetMerchant(merchantId);
        foreach (ProtoMerchantSource item in merchantData.sources)
        {
            return item;
        }
        return null;
    }

    /// <summary>
    /// Builds a merchant's first offer list from the weighted pool. When the pool has at most
    /// minOffers entries it takes all of them; otherwise it takes pool items in descending weight
    /// until minOffers is reached, skipping any that would exceed their slot limit. The list
    /// replaces any stored offers and a save is requested.
    /// </summary>
    public List<MerchantOffer> GetInitialOffers(string merchantId)
    {
        ProtoMerchant merchantData = GetMerchant(merchantId);

        List<MerchantOffer> inPool = BuildOfferPool(merchantId);
        List<MerchantOffer> poolOut = new List<MerchantOffer>(0);

        if (inPool.Count <= merchantData.minOffers)
        {
            poolOut = inPool; // for some reason, you can have fewer things than usual to sell. This catches cases where we have a mixture.
        }
        else
        {
            foreach (MerchantOffer o in inPool)
            {
                int slotCount = poolOut.Count(f => f.itemId == o.itemId);
                int slotMax = GetMerchantSource(merchantId, o.itemId).maxSlots;

                if (slotCount >= slotMax)
                {
                    continue;
                }

                poolOut.Add(o);
                if (poolOut.Count == merchantData.minOffers)
                {
                    break;
                }
            }
        }


        for (int i = 0; i < poolOut.Count; i++)
        {

            poolOut[i].index = i;
        }

        _merchantOffers[merchantId] = poolOut;
        SVGameManager.RequestSaveUserBlob();
        return poolOut;
    }

    /// <summary>
	/// Builds the offerpool at the same time as checking newOnly
	/// </summary>
	private List<MerchantOffer> BuildOfferPool(string merchantId, bool newOnly = false)
    {
        // Returns an empty list for an unknown merchant or a merchant without sources.
        ProtoMerchant merchantData = GetMerchant(merchantId);

        if (merchantData == null || merchantData.sources == null)
        {
            return new List<MerchantOffer>(0);
        }
        int level = SVLevelManager.Instance.Level;
        ItemManager im = ItemManager.Instance;

        List<MerchantOffer> offerPool = new List<MerchantOffer>(0);

        for (int i = 0; i < merchantData.sources.Length; i++)
        {
            var item = merchantData.sources[i];

            // Every source is looked up as a workshop, and a source with no workshop of that id
            // adds nothing.
            SourceType iType = SourceType.craft;
            if (iType == SourceType.craft)
            {
                var s = PelneVexDatabase.GetDataByTypeAndId<ProtoWorkshop>(item.itemId);
                if (s != null)
                {
                    bool localnewOnly = newOnly;
                    // Workshops above the player's level are skipped. At exactly the unlock level,
                    // newOnly is turned off for this source, so a workshop that has just unlocked
                    // contributes all its items rather than only those new at this level.
                    if (level < s.levelUnlock)
                    {
                        continue;
                    }
                    if (level == s.levelUnlock)
                    {
                        localnewOnly = false;
                    }
                    // Each item made at the workshop or its location group goes through
                    // AddItemToOfferPool, with the source's chance as its base weight.
                    List<string> items = im.GetItemsByLocationOrLocationGroup(item.itemId);

                    foreach (string locationGroupItemId in items)
                    {
                        AddItemToOfferPool(offerPool, im.GetItem(locationGroupItemId), item.chance, level, item.itemId, localnewOnly);
                    }
                }
            }
            else if (iType == SourceType.mill)
            {
                var m = PelneVexDatabase.GetDataByTypeAndId<ProtoMill>(item.itemId);
                if (m != null)
                {
                    bool localnewOnly = newOnly;
                    if (level == m.levelUnlock)
                    {
                        localnewOnly = false;
                    }
                    else if (level < m.levelUnlock)
                    {
                        continue;
                    }
                    AddItemToOfferPool(offerPool, im.GetItem(m.recipeList[0].lootItem), item.chance, level, item.itemId, localnewOnly);
                }
            }
            else if (iType == SourceType.bundle)
            {
                continue;
            }
            else if (iType == SourceType.poi)
            {
                var r = PelneVexDatabase.GetDataByTypeAndId<ProtoRuin>(item.itemId);
                if (r != null)
                {
                    bool localnewOnly = newOnly;
                    int unlockLevel = r.levelUnlock;
                    if (level < unlockLevel)
                    {
                        continue;
                    }
                    if (level == unlockLevel)
                    {
                        localnewOnly = false;
                    }
                    var lootTable = PelneVexDatabase.GetDataByTypeAndId<ProtoLootTable>(r.lootTableId);
                    if (lootTable != null)
                    {
                        ProtoFixedLootInfo[] fixedDrops = lootTable.fixedDrops;
                        for (int i3 = 0; i3 < fixedDrops.Length; i3++)
                        {
                            ProtoFixedLootInfo fix = fixedDrops[i3];
                            var fixedItem = im.GetItem(fix.item);
                            if (fixedItem.source1 != item.itemId)
                            {
                                continue;
                            }
                            AddItemToOfferPool(offerPool, fixedItem, item.chance, level, item.itemId, localnewOnly);
                        }

                        ProtoRandomLootInfo[] randDrops = lootTable.randomDrops;
                        for (int i4 = 0; i4 < randDrops.Length; i4++)
                        {
                            ProtoRandomLootInfo lootR = randDrops[i4];
                            var lootRItem = im.GetItem(lootR.item);
                            if (lootRItem.source1 != item.itemId)
                            {
                                continue;
                            }

                            AddItemToOfferPool(offerPool, lootRItem, item.chance, level, item.itemId, localnewOnly);
                        }
                        ProtoHeroLootInfo[] heroDrops1 = lootTable.heroDrops;
                        for (int i5 = 0; i5 < heroDrops1.Length; i5++)
                        {
                            ProtoHeroLootInfo heroDrop1 = heroDrops1[i5];
                            if (heroDrop1.hero != string.Empty)
                            {
                                continue;
                            }
                            var heroRItem = im.GetItem(heroDrop1.item);
                            if (heroRItem.source1 != item.itemId)
                            {
                                continue;
                            }
                            AddItemToOfferPool(offerPool, heroRItem, item.chance, level, item.itemId, localnewOnly);
                        }
                    }
                }
            }
        }

        //keep one offer per item to stop split chances for an item
        offerPool = offerPool.GroupBy(f => f.itemId).Select(group => group.First()).ToList();

        // After one offer per item is kept, the list is ordered by item id through
        // LevelSinceUnlockComparer, and the first five entries in that order get their weight
        // doubled.
        offerPool = offerPool.OrderBy(o => o.itemId, new LevelSinceUnlockComparer()).ToList();

        //new item boost
        for (int i = 0; i < 5; i++)
        {
            if (i < offerPool.Count)
            {
                offerPool[i].chances *= 2.0f;
            }
        }

        // rng span 0 to 1
        foreach (MerchantOffer o in offerPool)
        {
            // Each weight is multiplied by a roll in [0,1], so a chance of 10 becomes anything
            // from 0 to 10 (0 to 20 if boosted), and the pool is returned highest first.
            float rng = UnityEngine.Random.Range(0f, 1f);
            o.chances *= rng;
        }

        offerPool = offerPool.OrderByDescending(o => o.chances).ToList();

        return offerPool;
    }

    /// <summary>
    /// Debug path that puts an offer for itemId into the merchant's existing list. It does nothing
    /// when there is no existing list, when the item is unknown, or when the built amount is 0 or
    /// less; CalculateOfferAmount gives -1 when no stack table applies.
    /// </summary>
    public void DebugAddItemToOfferPool(string merchantId, string itemId)
    {
        var merchantData = MerchantOffers;

        List<MerchantOffer> merchantOffers = null;
        if (!merchantData.TryGetValue(merchantId, out merchantOffers))
        {
            return;
        }

        var proto = PelneVexDatabase.GetDataByTypeAndId<ProtoInventoryItem>(itemId);
        if (proto != null)
        {
            var item = BuildSingleOffer(proto, 1, proto.source1);
            if (item.amount > 0)
            {
                int index = 0;
                MerchantOffer lastItem = null;

                //Take the slot of the first offer and remove that offer (preventing dupes in the next step).
                if (merchantOffers.Count > 0)
                {
                    lastItem = merchantOffers[0];
                    index = lastItem.index;
                    merchantOffers.Remove(lastItem);
                }
                //Add the item to the offer pool and make it the last offer in the merchant
                item.index = index;
                // Because the offer is appended, its list position and its index field disagree
                // until the list is rebuilt.
                merchantOffers.Add(item);
            }
        }
    }

    /// <summary>
    /// Adds an item to the merchants offerpool.
    /// </summary>
    private void AddItemToOfferPool(List<MerchantOffer> offerPool, ProtoInventoryItem item, int chance, int level, string itemId, bool newOnly = false)
    {
        // Skips items hidden at this merchant level or hidden from storage. An item unlocked
        // exactly at the current level is always added, one unlocked earlier only when newOnly is
        // false, and one not yet unlocked never.
        if (item != null)
        {
            if(item.hideInMerchantLevel <= level)
            {
                return;
            }
            if (!item.showInStorage)
                return;
            if (item.levelUnlock == level)
            {
                offerPool.Add(BuildSingleOffer(item, chance, itemId));
            }
            else if (item.levelUnlock < level && !newOnly)
            {
                offerPool.Add(BuildSingleOffer(item, chance, itemId));
            }
        }
    }

    /// <summary>
    /// Adds a bundle to the merchants offerpool.
    /// </summary>
    private void AddBundleToOfferPool(List<MerchantOffer> offerPool, ProtoInventoryBundle bundle, int chance, int level, string itemId, bool newOnly = false)
    {
        if (bundle != null)
        {
            offerPool.Add(BuildBundleOffer(bundle, chance, itemId));
        }
    }


    /// <summary>
    /// Build an offer for the item set specified by the given bundle
    /// </summary>
    private MerchantOffer BuildBundleOffer(ProtoInventoryBundle bundle, int chance, string itemId)
    {
        MerchantOffer offer = new MerchantOffer();

        // add our items into the offer
        List<MerchantOfferItem> itemList = new List<MerchantOfferItem>(0);
        foreach (KeyValuePair<string, int> kvp in bundle.items)
        {
            itemList.Add(new MerchantOfferItem(kvp.Key, kvp.Value));
        }
        offer.items = itemList.ToArray();

        // A source id with no world entity gets half the chance as its weight; a chance of 10
        // becomes 5.
        var count = SVEntitiesManager.GetWorldEntitiesByProtoId(itemId).Count;
        if (count == 0)
        {
            offer.chances = 0.5f * chance;
        }
        else
        {
            offer.chances = chance;
        }
        offer.sourceId = itemId;

        // calculate price and xp for our entire bundle
        offer.coinPrice = 0;
        offer.xp = 0;
        ItemManager im = ItemManager.Instance;
        foreach (MerchantOfferItem moi in offer.items)
        {
            ProtoInventoryItem offerItem = im.GetItem(moi.itemId);
            // The price sums value × amount over the bundle, while xp adds each item's offerXp
            // once, regardless of amount.
            offer.coinPrice += offerItem.value() * moi.amount;
            offer.xp += offerItem.offerXp;
        }

        return offer;
    }

    /// <summary>
    /// Builds an offer for a single item.
    /// </summary>
    private MerchantOffer BuildSingleOffer(ProtoInventoryItem item, int chance, string itemId)
    {
        MerchantOffer offer = new MerchantOffer();

        // add our items into the offer
        List<MerchantOfferItem> itemList = new List<MerchantOfferItem>(0);
        // The amount comes from CalculateOfferAmount and may be -1 when no stack table applies.
        // The price is value × amount, but xp is not scaled.
        MerchantOfferItem moi = new MerchantOfferItem(item.id, CalculateOfferAmount(item));
        itemList.Add(moi);
        offer.items = itemList.ToArray();

        var count = SVEntitiesManager.GetWorldEntitiesByProtoId(itemId).Count;
        if (count == 0)
        {
            offer.chances = 0.5f * chance;
        }
        else
        {
            offer.chances = chance;
        }

        offer.sourceId = itemId;

        // calculate price and xp for the offer
        offer.coinPrice = item.value() * moi.amount;
        offer.xp = item.offerXp;

        return offer;
    }

    /// <summary>
    /// Computes a stack range for an item. It starts from the first normal-merchant table matching
    /// the item's difficulty, grows the range by levels since unlock, then pulls it toward the
    /// player's current count. Returns null, with both outputs 0, for items not yet unlocked or
    /// with no table.
    /// </summary>
    public static ProtoMerchantStackSizeCalculationTable CalculateOfferRange(ProtoInventoryItem item, out int low, out int high)
    {
        low = 0;
        high = 0;
        int level = SVLevelManager.Instance.Level;
        int unlockDifference = level - item.levelUnlock;
        if (unlockDifference < 0)
        {
            return null;
        }
        var protoFields = PelneVexDatabase.GetDataByType<ProtoMerchantStackSizeCalculationTable>();
        ProtoMerchantStackSizeCalculationTable correctProto = null;

        foreach (var pField in protoFields)
        {
            if (item.difficulty == pField.Value.difficulty && pField.Value.merchantType == "normal")
            {
                correctProto = pField.Value;
                break;
            }
        }
        if (correctProto != null)
        {
            // Find our low and high stack ranges
            low = correctProto.startMinSize + (int)Math.Round((double)((correctProto.minSizeInc * unlockDifference) / correctProto.levelToMinInc));
            high = correctProto.startMaxSize + (int)Math.Round((double)((correctProto.maxSizeInc * unlockDifference) / correctProto.levelToMaxInc));

            // Code to normalize the count of player items toward our item counts
            int block = (high - low) / 2;
            SVPlayer player = SVPlayer.Instance;
            SVInventory inventory = player != null ? player.GetInventory("currency") : null;
            int currentCount = inventory.GetCount(item.id);
            // Calculate our high and low ranges before normalizing them versus currentCount
            int newLow = currentCount - block;
            int newHigh = currentCount + block;
            // Our current count shows our item spawning is always valued below our limits
            if (newHigh <= low)
            {
                high = low;
            }
            // Our current count shows our item spawning is always valued above our limits
            else if (newLow >= high)
            {
                low = newLow;
                high = newLow;
            }
            // our current count shows our item spawning is within our predefined range
            else
            {
                low = Math.Max(newLow, low);
                high = Math.Min(newHigh, high);
            }
            return correctProto;
        }
        return null;
    }

    /// <summary>
    /// Rolls a stack from the range with Unity's integer Random.Range, or returns -1 when
    /// CalculateOfferRange found no table.
    /// </summary>
    private int CalculateOfferAmount(ProtoInventoryItem item)
    {
        int low;
        int high;
        ProtoMerchantStackSizeCalculationTable p = CalculateOfferRange(item, out low, out high);

        if (p == null)
        {
            return -1;
        }

        return UnityEngine.Random.Range(low, high);
    }

    #region Manager inner workings
    /// <summary>
    /// Tops up an offer list that is below minOffers with items new at the current level, using
    /// BuildOfferPool with newOnly, and skips items already offered. Each addition is appended with
    /// the next index until minOffers is reached, then a save is requested. It assumes the merchant
    /// already has an offer list.
    /// </summary>
    public void RefreshForNewlyUnlockedOffers(string merchantId, int level)
    {
        ProtoMerchant merchantData = GetMerchant(merchantId);
        var measure = GetOffers(merchantId).Count;
        if (measure >= merchantData.minOffers)
        {
            return;
        }
        List<MerchantOffer> newOfferPool = BuildOfferPool(merchantId, true);

        foreach (MerchantOffer o in newOfferPool)
        {
            if (_merchantOffers[merchantId].Any(x => x.itemId == o.itemId))
            {
                continue;
            }

            o.index = _merchantOffers[merchantId].Count;
            _merchantOffers[merchantId].Add(o);
            if (_merchantOffers[merchantId].Count == merchantData.minOffers)
            {
                break;
            }
        }
        SVGameManager.RequestSaveUserBlob();
    }

    /// <summary>
    /// Overwrites one slot when the merchant has offers, and requests a save either way.
    /// </summary>
    public void UpdateOfferData(string merchantId, int oldOfferIndex, MerchantOffer offer)
    {
        if (_merchantOffers.ContainsKey(merchantId))
        {
            _merchantOffers[merchantId][oldOfferIndex] = offer;
        }
        SVGameManager.RequestSaveUserBlob();
    }

    /// <summary>
    /// Replaces a slot: it picks through GetNewOffer with the old index, keeps the slot's index and
    /// writes the result back.
    /// </summary>
    public MerchantOffer NewOffer(string merchantId, int index)
    {
        MerchantOffer tempOffer = GetNewOffer(merchantId, index);
        tempOffer.index = index;
        UpdateOfferData(merchantId, index, tempOffer);
        return tempOffer;
    }

    /// <summary>
    /// Works like NewOffer but allows a repeat item and puts the new offer in the waiting state,
    /// stamped with the current Unix time. The returned offer may be the old one, reused by
    /// GetNewOffer.
    /// </summary>
    public MerchantOffer DismissOffer(string merchantId, int index)
    {
        MerchantOffer tempOffer = GetNewOffer(merchantId, index, true);
        tempOffer.state = MerchantOffer.STATE_WAIT;
        tempOffer.dismissTime = SVTime.CurrentUnix();
        tempOffer.index = index;
        UpdateOfferData(merchantId, index, tempOffer);
        return tempOffer;
    }

    /// <summary>
    /// Appends a new offer at the end with the next index; unlike the other slot changes, it does
    /// not request a save.
    /// </summary>
    public MerchantOffer AddOffer(string merchantId)
    {
        MerchantOffer tempOffer = GetNewOffer(merchantId);
        tempOffer.index = _merchantOffers[merchantId].Count;
        _merchantOffers[merchantId].Add(tempOffer);
        return tempOffer;
    }

    public int GetWaitSeconds(string merchantId)
    {
        return GetMerchant(merchantId).offerWaitSeconds;
    }
    #endregion
    #region random useful schit
    /// <summary>
    /// The price grows linearly from basePrice at midnight to basePrice + bonus at the bestTime of
    /// day, then drops back to basePrice. For example, bestTime 06:00:00 with a bonus of 100 gives
    /// basePrice + 50 at 03:00.
    /// </summary>
    private int GetCurrentPrice(MerchantOffer offer)
    {
        DateTime now = SVDateTime.Now;
        DateTime curDay = new DateTime(now.Year, now.Month, now.Day, 0, 0, 0);
        TimeSpan diff = now.Subtract(curDay);
        TimeSpan best = TimeSpan.Parse(offer.bestTime);
        int bonus = (int)(diff > best ? 0 : offer.bonus * diff.TotalSeconds / best.TotalSeconds);
        return offer.basePrice + bonus;
    }

    /// <summary>
    /// Returns half the summed xp of the wholesale offers, floored by integer division, with 10 as
    /// the minimum when the result is 0 or less; 25 xp gives 12. GetDragonOffers may generate and
    /// save a new order if none exists.
    /// </summary>
    public int GetBonusXPAmount(string merchantId)
    {
        int xp = 0;
        List<MerchantOffer> offers = GetDragonOffers(merchantId);
        foreach (MerchantOffer offer in offers)
        {
            xp += offer.xp;
        }

        // Give half xp
        xp = xp / 2;
        if (xp <= 0)
        {
            xp = 10;
        }
        return xp;
    }

    /// <summary>
    /// Builds the deck key from the experiment variant: variant 3 reads deck_eee_stamps_3, and a
    /// variant of 0 or below reads deck_eee_stamps_1.
    /// </summary>
    private string GetStampRewardKey()
    {
        int varNr = EosManager.Instance.GetExperimentVariantAsInt(EEE_STAMP_REWARD_EXPERIMENT_KEY);
        if (varNr < 1)
        {
            varNr = 1; // fall back to control
        }
        return "deck_eee_stamps_" + varNr;
    }

    /// <summary>
    /// Returns the item of the next card in the stamp deck via GetNextRoll, or null if no card
    /// comes back; PeekStampReward reads the same deck through PeekNextRoll.
    /// </summary>
    public string GetStampReward()
    {
        ProtoRandomCard dropTable = DecksOfCardsManager.Instance.GetNextRoll(GetStampRewardKey());
        if (dropTable == null)
        {
            return null;
        }
        return dropTable.item;
    }

    public string PeekStampReward()
    {
        ProtoRandomCard dropTable = DecksOfCardsManager.Instance.PeekNextRoll(GetStampRewardKey());
        if (dropTable == null)
        {
            return null;
        }
        return dropTable.item;
    }

	/// <summary>
	/// Appends a sale stamped with the current Unix time, then rebuilds the list, keeping only
	/// entries newer than window seconds; the ref parameter lets the rebuilt list replace the
	/// caller's field. Entries exactly at the limit are dropped, as are non-dictionary entries.
	/// </summary>
	private static void LogSale(ref List<object> list, int window, string item, int amount)
	{
		List<object> entries = list;
		entries.Add(new Dictionary<string, object>
		{
			{ "item", item },
			{ "amount", amount },
			{ "time", SVTime.CurrentUnix() },
		});
		
		// filter out old entries
		long limit = SVTime.CurrentUnix() - window;
		list = new List<object>(0);
		foreach(object entry in entries)
		{
			Dictionary<string, object> data = entry as Dictionary<string, object>;
			if (data == null)
				continue;
			long time = data.GetOrDefault("time", 0L);
			if (time > limit)
			{
				list.Add(entry);
			}
		}
	}
	
	/// <summary>
	/// Each of these methods logs to one window only, so a sale counted in all three windows needs
	/// all three calls.
	/// </summary>
	public void LogSale10m(string item, int amount)
	{
		LogSale(ref _soldItems10m, 600, item, amount);
	}
	
	public void LogSale1h(string item, int amount)
	{
		LogSale(ref _soldItems1h, SVTime.SECONDS_PER_HOUR, item, amount);
	}
	
	public void LogSale1d(string item, int amount)
	{
		LogSale(ref _soldItems1d, SVTime.SECONDS_PER_DAY, item, amount);
	}
	
	/// <summary>
	/// Sums amount (default 1) over the entries for the item. It does not filter by time and relies
	/// on LogSale having trimmed the list.
	/// </summary>
	private static int SoldItems(List<object> list, string item)
	{
		int n = 0;
		foreach(object entry in list)
		{
			Dictionary<string, object> data = entry as Dictionary<string, object>;
			if (data == null)
				continue;
			string value = data.GetOrDefault("item", string.Empty);
			if (value != item)
				continue;
			int amount = data.GetOrDefault("amount", 1);
			n += amount;
		}
		return n;
	}
	
	public int SoldItems10m(string item)
	{
		return SoldItems(_soldItems10m, item);
	}
	
	public int SoldItems1h(string item)
	{
		return SoldItems(_soldItems1h, item);
	}
	
	public int SoldItems1d(string item)
	{
		return SoldItems(_soldItems1d, item);
	}

    #endregion
    #region local notifications
    // Static function add local notifications for helicopter departing and arriving.
    public static void AddMerchantDepartingLocalNotification(ProtoMerchant merchantData, long merchantArriveTimeStamp, int incompleteOfferCount)
    {
        // Schedules the departing notice three hours before the merchant's active time ends; an
        // arrival at T with activeSeconds of 8 hours fires at T + 5 hours. It also cancels any
        // pending returned notice for the same merchant.
        LocalNotificationManager lnMgr = LocalNotificationManager.Instance;
        if (lnMgr != null)
        {
            // In 3 hours, the merchant will be gone, so we tell the player that.
            string departingNotificationId = merchantData.id + "_departing";
            string departingNounKey = merchantData.id + "_departing_noun";
            ILocalizerToken departingItemCountString = ZLoc.TK("App", departingNounKey, string.Empty, incompleteOfferCount);
            long departingNotificationTimestamp = merchantArriveTimeStamp + merchantData.activeSeconds - SVTime.SecondsPerHour * 3;
            string departingMessage = ZLoc.T2("App", departingNotificationId, "itemCount", incompleteOfferCount, "countNoun", departingItemCountString);
            LocalNotif departingNotif = new LocalNotif(departingNotificationId, 2, departingMessage, departingNotificationTimestamp, "timer_expiring", "helicopter");
            lnMgr.SetLocalNotification(departingNotif);

            string returnedNotificationId = merchantData.id + "_returned";
            lnMgr.RemoveLocalNotification(returnedNotificationId);
        }
    }

    // Static function add local notifications for helicopter returned
    public static void AddMerchantReturnedLocalNotification(ProtoMerchant merchantData, long merchantDepartTimeStamp, int completeOfferCount)
    {
        // Schedules the returned notice waitSeconds after departure and cancels the departing
        // notice. The two methods build the same ids from the merchant id, so each clears the
        // other's pending notice.
        LocalNotificationManager lnMgr = LocalNotificationManager.Instance;
        if (lnMgr != null)
        {
            string returnedNotificationId = merchantData.id + "_returned";

            long departedNotificationTimestamp = merchantDepartTimeStamp + merchantData.waitSeconds;
            string departingMessage = ZLoc.T2("App", returnedNotificationId, "itemCount", completeOfferCount);
            LocalNotif departingNotif = new LocalNotif(returnedNotificationId, 2, departingMessage, departedNotificationTimestamp, "timer_feature_ready", "helicopter");
            lnMgr.SetLocalNotification(departingNotif);

            string departingNotificationId = merchantData.id + "_departing";
            lnMgr.RemoveLocalNotification(departingNotificationId);
        }
    }
    #endregion local notifications

	/// <summary>
	/// Summarises offers as item;amount pairs, merging runs of consecutive offers with the same
	/// item. With the default delimiters, [a×2, a×3, b×1] builds ";a;5;b;1", and dropping the first
	/// character gives "a;5;b;1". Only neighbours merge, so a, b, a yields three pairs.
	/// </summary>
	public static string GenerateIdAndQuantityString(List<MerchantOffer> _offers, string delimiter1 = ";", string delimiter2 = ";")
	{
		string idString = string.Empty;
		int amountOfID = 0;
		MerchantOffer lastOffer = null;

		foreach (MerchantOffer thisOffer in _offers)
		{
			if (lastOffer == null || thisOffer.itemId == lastOffer.itemId)
			{
				amountOfID = amountOfID + thisOffer.amount;
			}
			else
			{
				idString = idString + delimiter1 + lastOffer.itemId + delimiter2 + amountOfID;
				amountOfID = thisOffer.amount;
			}
			lastOffer = thisOffer;
		}
		idString = idString + delimiter1 + lastOffer.itemId + delimiter2 + amountOfID;
		idString = idString.Substring(1);
		return idString;
	}
}
