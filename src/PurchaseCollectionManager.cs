/*
 * Unity component that, once the game has loaded, tallies configured inventory items for removal
 * and turns their sale value into soft-currency coins. Update runs PerformPreCleanup at most once
 * every UPDATE_INTERVAL_SEC seconds, rebuilding the removal dictionary, the item log and the coin
 * total from database settings. PerformCleanup consumes those three fields, so it must follow a
 * pre-cleanup pass, and Update calls it only when shouldCleanup returns true. A player inventory
 * flag, named by a setting, records that the one-time minimum bonus was granted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

public class PurchaseCollectionManager : MonoBehaviour
{
    public const int UPDATE_INTERVAL_SEC = 5;

    /// <summary>
    /// Coins represented by each sprayed doober in the cleanup reward animation.
    /// </summary>
    public const int COINS_PER_DOOBER = 10;

    public const string STAT_KINGDOM = "purchase_collection_cleanup";

    public const string MIN_LEVEL_KEY = "PurchaseCollectionMinLevel";

    public const string MIN_CLEANUP_COINS_KEY = "PurchaseCollectionMinCleanupCoins";

    public const string INVENTORY_ITEMS_KEY = "PurchaseCollectionInventoryItems";

    public const string POIS_KEY = "PurchaseCollectionPOIs";

    public const string END_TIMESTAMP_KEY = "PurchaseCollectionEndTimestamp";

    public const string PURCHASE_COLLECTION_KEY = "PurchaseCollectionKey";

    /// <summary>
    /// Filled by PerformPreCleanup and read by PerformCleanup: item id to amount to deduct, a stats
    /// log of entries like "id(3); ", and the coin total.
    /// </summary>
    private Dictionary<string, int> _itemsToRemove;
    private StringBuilder _itemsRemoved;
    private int _coinsEarned;

    /// <summary>
    /// Unix second of the next allowed pass. It starts at 0, so the first frame after load runs at
    /// once.
    /// </summary>
    private long _nextTimeStamp;

    /// <summary>
    /// Set by the GameDidLoad notification; no pass runs before it.
    /// </summary>
    private bool _isGameLoaded;

    /// <summary>
    /// This subscription is removed in OnDestroy, so a destroyed component is not called back.
    /// </summary>
    private void Awake()
    {
        TormeVexNotifications.GameDidLoad += OnGameDidLoad;
    }

    private void OnDestroy()
    {
        TormeVexNotifications.GameDidLoad -= OnGameDidLoad;
    }

    private void OnGameDidLoad()
    {
        _isGameLoaded = true;
    }

    private void Update()
    {
        long now = SVTime.CurrentUnix();

        if (now < _nextTimeStamp || !_isGameLoaded)
            return;

        // The next pass is scheduled before any work starts, so a pass at now = 1000 blocks passes
        // until 1005 even if the work throws.
        _nextTimeStamp = now + UPDATE_INTERVAL_SEC;
        PerformPreCleanup();
        if (this.shouldCleanup())
            PerformCleanup();
    }

    /// <summary>
    /// A missing or empty key setting counts as already done, so the one-time bonus is never
    /// granted without a key. Otherwise, any flag value above zero means done.
    /// </summary>
    private bool isCleanupDone()
    {
        string cleanupKey = (string)PelneVexDatabase.GetSetting(PURCHASE_COLLECTION_KEY);
        if (String.IsNullOrEmpty(cleanupKey))
            return true;
        else
            return InventoryHelper.GetFlag(cleanupKey) > 0;
    }

    /// <summary>
    /// Marks the cleanup done by setting the flag to 1, which isCleanupDone reads as above zero.
    /// Does nothing without a key.
    /// </summary>
    private void setCleanupDone()
    {
        string cleanupKey = (string)PelneVexDatabase.GetSetting(PURCHASE_COLLECTION_KEY);
        if (String.IsNullOrEmpty(cleanupKey))
            return;

        InventoryHelper.SetFlag(cleanupKey, 1);
    }

    public bool shouldCleanup()
    {
        return false;
    }

    /// <summary>
    /// Recomputes the three cleanup fields from scratch on each call, so repeated passes never add
    /// to earlier totals.
    /// </summary>
    public void PerformPreCleanup()
    {
        var player = SVPlayer.Instance;
        var invCurrency = player != null ? player.GetInventory("currency") : null;
        _itemsToRemove = new Dictionary<string, int>();
        _itemsRemoved = new StringBuilder();
        _coinsEarned = 0;

        // handle minimum bonus only once per user (if they are above the minimum level)
        bool aboveMinimumLevel = (int)PelneVexDatabase.GetSetting(MIN_LEVEL_KEY) <= SVLevelManager.Instance.Level;
        // The bonus needs both an unset flag and a level at or above the setting. A player below
        // the level gets nothing now and stays eligible later.
        if (!this.isCleanupDone() && aboveMinimumLevel)
            _coinsEarned += (int)PelneVexDatabase.GetSetting(MIN_CLEANUP_COINS_KEY);

        ProtoSetting invSetting = PelneVexDatabase.GetSetting(INVENTORY_ITEMS_KEY);
        if (!string.IsNullOrEmpty(invSetting.stringValue))
        {
            // Ids from the comma-separated setting with no inventory item data are skipped. A
            // duplicate id with a positive count makes Dictionary.Add throw ArgumentException.
            string[] invItems = invSetting.stringValue.Split(',');
            foreach (var invID in invItems)
            {
                ProtoInventoryItem data = PelneVexDatabase.GetDataByTypeAndId<ProtoInventoryItem>(invID);
                if (data == null)
                    continue;
                
                var amt = invCurrency.GetCount(invID);
                if (amt > 0)
                {
                    // Below the minimum level, items are still queued for removal but earn
                    // nothing. For example, 3 of an item with sellPrice 5 adds 15 coins.
                    if (aboveMinimumLevel)
                        _coinsEarned += (amt * data.sellPrice);

                    _itemsToRemove.Add(invID, amt);
                    _itemsRemoved.Append(invID);
                    _itemsRemoved.Append('(');
                    _itemsRemoved.Append(amt);
                    _itemsRemoved.Append("); ");
                }
            }
        }
    }

    private bool IsAnyFarmHandAtPOI()
    {
        ProtoSetting poiSetting = PelneVexDatabase.GetSetting(POIS_KEY);
        if (!string.IsNullOrEmpty(poiSetting.stringValue))
        {
            string[] pointsOfInterest = poiSetting.stringValue.Split(',');
            foreach (var poi in pointsOfInterest)
            {
                List<string> ids = HeroManager.Instance.GetHeroesAtLocation(poi);
                if (ids != null && ids.Count > 0)
                {
                    return true;
                }
            }
        }
        return false;
    }

    public void PerformCleanup()
    {
        var player = SVPlayer.Instance;
        var invCurrency = player != null ? player.GetInventory("currency") : null;

        // Coins, stats and the done flag follow only a successful deduction of the whole
        // dictionary. Moving heroes and saving below happen either way.
        if (invCurrency != null && _itemsToRemove != null && invCurrency.DeductInventory(_itemsToRemove, STAT_KINGDOM))
        {
            if (_coinsEarned > 0)
            {
                // send stats and spray soft currency
                StatManager.Instance.TrackCount("game_actions", STAT_KINGDOM, "coins_earned", _itemsRemoved.ToString(), _coinsEarned);
                // The doober count truncates: 25 coins spray 25 / 10 = 2 doobers.
                SVUIManager.Instance.SprayUIDoobersForResource((string)PelneVexDatabase.GetSetting("SoftCostCurrency"),
                                                                _coinsEarned, _coinsEarned / COINS_PER_DOOBER);
            }

            // save that this cleanup is achieved
            setCleanupDone();
        }

        ProtoSetting poiSetting = PelneVexDatabase.GetSetting(POIS_KEY);
        if (!string.IsNullOrEmpty(poiSetting.stringValue))
        {
            string[] pointsOfInterest = poiSetting.stringValue.Split(',');
            foreach (var poi in pointsOfInterest)
            {
                List<string> ids = HeroManager.Instance.GetHeroesAtLocation(poi);
                if (ids != null && ids.Count > 0)
                {
                    HeroManager.Instance.SendHeroesToFarmHouse(ids);
                }
            }
        }

        // Save game
        SVGameManager.RequestSaveUserBlob();

        // The summary dialog opens only when coins were earned. Setup is skipped if the dialog or
        // its card component is missing.
        if (_coinsEarned > 0)
        {
            // open the Bono's cleanup MOTD
            MotdMainDialog motd = MotdMainDialog.OpenCustomMotd(MotdCardType.BonoCleanup);
            if (motd == null)
                return;

            PurchaseCollectionCleanupMOTD motdCardBono = motd.GetComponentInChildren<PurchaseCollectionCleanupMOTD>();
            if (motdCardBono == null)
                return;

            motdCardBono.Setup(_coinsEarned);
        }
    }
}
