/*
 * Tracks a storage building's level and capacity, saves them with its upgrade costs through the
 * user blob, and rebuilds them on restore. Capacity grows by StorageIncrementLow per level until
 * StorageThreshold, then by StorageIncrementHigh; subclasses supply those numbers, usually through
 * the cached *Internal helpers, along with the cost hooks. The raw capacity field also encodes
 * state: negative when the save had no capacity, zero when placed but unbuilt, positive once
 * built. RestoreFromBlobData runs CostFixer and LevelFixer at once if all entities are loaded,
 * otherwise hooks them to the chunk manager's load events, and the final statements of LevelFixer
 * and CostFixer(string) remove those hooks.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public abstract class StorageTypeBase : MonoBehaviour, IUserBlobCallbacks2
{
    #region Reset when restoring upgrades
    /// <summary>
    /// These caches, and _lowThresholdLevel, treat zero as not yet loaded, so each value is fetched
    /// on first use.
    /// </summary>
    private int _storageIncrementLow = 0;
    private int _storageIncrementHigh = 0;
    private int _storageThreshold = 0;
    private int _baseStorage = 0;
    private int _capacity = 0;
    /// <summary>
    /// Levels start at 1, and below the threshold level n holds BaseStorage + (n - 1) *
    /// StorageIncrementLow, e.g. level 4 with base 50 and increment 25 holds 125.
    /// </summary>
    private int _level = 1;
    private int _lowThresholdLevel = 0;
    #endregion

    /// <summary>
    /// Set from the blob's "totalItems" entry, -1 when absent; LevelFixer sizes storage from it
    /// when it is zero or more.
    /// </summary>
    private int _totalItems = 0;

    public abstract int StorageIncrementLow { get; }
    public abstract int StorageIncrementHigh { get; }
    public abstract int StorageThreshold { get; }
    public abstract int BaseStorage { get; }
    public abstract FarmStorageType StorageType { get; }

    protected int TotalItems
    {
        get { return _totalItems; }
    }

    public int Level
    {
        get { return _level; }
    }

    public int Capacity
    {
        get
        {
            // Zero is treated as unset and reported as BaseStorage without being stored, so a placed
            // but unbuilt storage also reports BaseStorage from here.
            if (_capacity == 0)
                return BaseStorage;
            return _capacity;
        }
    }

    /// <summary>
    /// Costs for the next upgrade, either computed by CostFixer or read back from the save; null
    /// until one of those runs.
    /// </summary>
    private KeyValuePair<string, int>[] _upgradeResources = null;

    public virtual KeyValuePair<string, int>[] GetResourceCostForNextUpgrade
    {
        get
        {
            // Built on first use by the subclass's CostFixer.
            if (_upgradeResources == null)
                CostFixer();
            // Handing out a fresh array keeps callers from overwriting the cached costs.
            KeyValuePair<string, int>[] copiedResouces = new KeyValuePair<string, int>[_upgradeResources.Length];
            for (int i = 0; i < _upgradeResources.Length; ++i)
            {
                copiedResouces[i] = new KeyValuePair<string, int>(_upgradeResources[i].Key, _upgradeResources[i].Value);
            }
            return copiedResouces;
        }
    }

    /// <summary>
    /// Registered as not optional, so a game without a saved part (a new game) is restored through
    /// LevelFixer and reports built; a zero capacity then only means placed but not built.
    /// </summary>
    public void Awake()
    {
        SVGameManager.Instance.RegisterComponentForUserBlob(this, null, false);
    }

    /// <summary>
    /// A negative raw capacity, which RestoreFromBlobData sets when the save has no "cap", is what
    /// sends LevelFixer into its rebuild branch.
    /// </summary>
    private bool ProperCapacity()
    {
        return _capacity >= 0;
    }

    /// <summary>
    /// Reconciles level and capacity after a restore: rebuilds both when capacity is negative,
    /// repairs a mismatched pair when it is positive, and leaves an unbuilt zero alone. It is
    /// called from RestoreFromBlobData directly or through LoadAddedEntitiesCompleteLate.
    /// </summary>
    protected virtual void LevelFixer()
    {
        if (!ProperCapacity())
        {
            // If we know we want to match a total inventory of all storage or if we have no stored data we want to match up to our level
            if (TotalItems > -1)
            {
                // Snaps the saved item total down to a level boundary: with BaseStorage 50,
                // StorageIncrementLow 25 and StorageThreshold 200, a total of 130 gives level (80
                // / 25 = 3) + 1 = 4 and capacity 3 * 25 + 50 = 125, the integer division dropping
                // the remainder.
                _capacity = TotalItems;
                if (_capacity < StorageThreshold)
                {
                    _level = Mathf.FloorToInt(Mathf.Max(_capacity - BaseStorage, 0) / StorageIncrementLow) + 1;
                    _capacity = ((_level - 1) * StorageIncrementLow) + BaseStorage;
                }
                else
                {
                    // Above the threshold, levels count up from LowThresholdLevel; with the
                    // numbers above plus StorageIncrementHigh 50, a total of 320 gives level 7 +
                    // (70 / 50 = 1) = 8 and capacity 200 + 1 * 50 = 250.
                    _level = LowThresholdLevel() + Mathf.FloorToInt(Mathf.Max(_capacity - StorageThreshold - BaseStorage, 0) / StorageIncrementHigh);
                    _capacity = StorageThreshold + ((_level - LowThresholdLevel()) * StorageIncrementHigh);
                }
            }
            else
            {
                // Without a saved total the capacity comes from the saved level alone through the
                // same per-level formulas, e.g. level 8 gives (8 - 7) * 50 + 200 = 250.
                if (Level < LowThresholdLevel())
                {
                    _capacity = ((Level - 1) * StorageIncrementLow) + BaseStorage;
                }
                else
                {
                    _capacity = ((Level - LowThresholdLevel()) * StorageIncrementHigh) + StorageThreshold;
                }

                FarmStorageType t = StorageType;
                List<string> currencyItems = InventoryHelper.Currency.GetAllItems();
                int invQuantity = 0;
                Func<ProtoInventoryItem, bool> filter = null;

                // Only the barn and silo check current inventory against capacity; every other
                // storage type returns here with the level-derived capacity.
                switch (t)
                {
                    case FarmStorageType.Barn: filter = item => item.showInBarn; break;
                    case FarmStorageType.Silo: filter = item => item.showInSilo; break;
                    case FarmStorageType.BackPorch: return;
                    default: return;
                }

                if (filter != null)
                {
                    // Sums the counts of every currency item whose definition is flagged for this
                    // storage; ids with no definition are skipped.
                    for (int i = 0; i < currencyItems.Count; i++)
                    {
                        ProtoInventoryItem proto = PelneVexDatabase.GetDataByTypeAndId<ProtoInventoryItem>(currencyItems[i]);
                        if (proto != null && filter(proto))
                        {
                            invQuantity += InventoryHelper.Currency.GetCount(proto.id);
                        }
                    }
                }

                // Grows storage to hold the inventory already present, then recomputes capacity
                // from the new level; e.g. 140 items with the numbers above give level (90 / 25 =
                // 3) + 1 = 4 and capacity 4 * 25 + 50 = 150.
                if (invQuantity > _capacity)
                {
                    _capacity = invQuantity;
                    if (_capacity < StorageThreshold)
                    {
                        _level = Mathf.CeilToInt(((_capacity - Mathf.Min(BaseStorage, _capacity)) / StorageIncrementLow)) + 1;
                    }
                    else
                    {
                        _level = LowThresholdLevel() + Mathf.CeilToInt(Mathf.Max(_capacity - StorageThreshold - BaseStorage, 0) / StorageIncrementHigh);
                    }
                    if (Level < LowThresholdLevel())
                    {
                        _capacity = (Level * StorageIncrementLow) + BaseStorage;
                    }
                    else
                    {
                        _capacity = ((Level - LowThresholdLevel()) * StorageIncrementHigh) + StorageThreshold;
                    }
                }
            }
        }
        else if (_capacity > 0)
        {
            // Reached only with a positive saved capacity: a level is derived from the capacity
            // and a capacity from the saved level so the pair can be compared.
            int calculatedLevel = 0;
            int calculatedCapacity = 0;
            if (_capacity < StorageThreshold)
            {
                // Min(BaseStorage, _capacity) keeps the numerator from going negative when
                // capacity is below BaseStorage.
                calculatedLevel = Mathf.FloorToInt(((_capacity - Mathf.Min(BaseStorage, _capacity)) / StorageIncrementLow)) + 1;
                calculatedCapacity = ((_level - 1) * StorageIncrementLow) + BaseStorage;
            }
            else
            {
                calculatedLevel = LowThresholdLevel() + Mathf.FloorToInt(Mathf.Max(_capacity - StorageThreshold - BaseStorage, 0) / StorageIncrementHigh);
                calculatedCapacity = StorageThreshold + ((_level - LowThresholdLevel()) * StorageIncrementHigh);
            }
            // On a mismatch the larger side wins: saved level 4 with capacity 100 (numbers above)
            // yields calculatedCapacity 125, so capacity rises to 125 and level stays 4; saved
            // level 2 with capacity 130 yields calculatedCapacity 75, so capacity stays and level
            // becomes (80 / 25) + 1 = 4.
            if (calculatedLevel != _level || calculatedCapacity != _capacity)
            {
                if (calculatedCapacity > _capacity)
                {
                    _capacity = calculatedCapacity;
                }
                else
                {
                    if (_capacity < StorageThreshold)
                    {
                        _level = Mathf.FloorToInt(((_capacity - Mathf.Min(BaseStorage, _capacity)) / StorageIncrementLow)) + 1;
                    }
                    else
                    {
                        _level = LowThresholdLevel() + Mathf.FloorToInt(Mathf.Max(_capacity - StorageThreshold - BaseStorage, 0) / StorageIncrementHigh);
                    }
                }
            }
        }
        // Removes the hook RestoreFromBlobData may have added, so a later completion event does
        // not rerun this.
        SVEntityChunkManager.LoadAddedEntitiesCompleteLate -= LevelFixer;
    }

    /// <summary>
    /// Prices the next upgrade from a storage level record: each base cost is multiplied by the
    /// current level, and from level 10 on by level * ExperimentCostMulti() / 100, rounded to the
    /// nearest int. Base cost 10 gives 30 at level 3 and, with a multiplier of 120, 10 * 12 = 120
    /// at level 10. If the record is missing, the previous costs are kept.
    /// </summary>
    protected void CostFixer(string protoLevelId)
    {
        ProtoStorageLevel ProtoLevel = PelneVexDatabase.GetDataByTypeAndId<ProtoStorageLevel>(protoLevelId);
        if (ProtoLevel != null)
        {
            _upgradeResources = new KeyValuePair<string, int>[ProtoLevel.upgradeCosts.Length];
            float progress = Level;
            if (progress >= 10)
            {
                progress = (progress * ExperimentCostMulti()) / 100;
            }
            for (int i = 0; i < _upgradeResources.Length; ++i)
            {
                _upgradeResources[i] = new KeyValuePair<string, int>(ProtoLevel.upgradeCosts[i].Key, Mathf.RoundToInt(ProtoLevel.upgradeCosts[i].Value * progress));
            }
        }
        // Removes the CostFixer hook RestoreFromBlobData may have added to
        // LoadAddedEntitiesComplete.
        SVEntityChunkManager.LoadAddedEntitiesComplete -= CostFixer;
    }

    /// <summary>
    /// Drops both load hooks so a destroyed storage is not called when loading completes.
    /// </summary>
    public void OnDestroy()
    {
        SVEntityChunkManager.LoadAddedEntitiesCompleteLate -= LevelFixer;
        SVEntityChunkManager.LoadAddedEntitiesComplete -= CostFixer;
    }

    /// <summary>
    /// The level goes up first, the next capacity is computed from the old capacity, and CostFixer
    /// then prices the following upgrade at the new level before the notification and save.
    /// </summary>
    public virtual void UpgradeStorage(FarmStorageType type)
    {
        _level++;
        _capacity = GetNextStorageCapacity();
        CostFixer();
        SVGameNotifications.RaiseStorageUpgrade(type);
        SVGameManager.RequestSaveUserBlob();
    }

    /// <summary>
    /// Adds one increment to the reported Capacity depending on which side of the threshold it
    /// sits: with threshold 200, 175 goes to 200 with a low increment of 25, and 200 goes to 250
    /// with a high increment of 50.
    /// </summary>
    public int GetNextStorageCapacity()
    {
        return Capacity < StorageThreshold ? Capacity + StorageIncrementLow : Capacity + StorageIncrementHigh;
    }

    /// <summary>
    /// First level on the high-increment side, cached in _lowThresholdLevel; the result is at least
    /// 1, so zero marks it as not computed. With threshold 200, base 50 and low increment 25 it is
    /// (150 / 25) + 1 = 7.
    /// </summary>
    private int LowThresholdLevel()
    {
        if (_lowThresholdLevel == 0)
            _lowThresholdLevel = Mathf.FloorToInt(Mathf.Max(StorageThreshold - BaseStorage, 0) / StorageIncrementLow) + 1;
        return _lowThresholdLevel;
    }

    /// <summary>
    /// Built means a positive raw capacity, while isPlaced reads Capacity, which turns a raw zero
    /// into BaseStorage, so only a negative capacity reads as not placed.
    /// </summary>
    protected bool isBuilt()
    {
        return _capacity > 0;
    }

    protected bool isPlaced()
    {
        return Capacity >= 0;
    }

    protected virtual void OnBuildingComplete()
    {
        _capacity = BaseStorage;
        _level = 1;
        SVGameManager.RequestSaveUserBlob();
    }

    /// <summary>
    /// A raw capacity of zero records placed but not built, and the save keeps that zero because
    /// GetBlobDataToSave writes the raw field.
    /// </summary>
    protected virtual void OnBuildingPlaced()
    {
        _capacity = 0;
        _level = 1;
        SVGameManager.RequestSaveUserBlob();
    }

    /// <summary>
    /// Each *Internal helper caches its value on the first successful read; zero counts as not
    /// loaded, so an empty id returns zero without caching, and a setting whose value is zero is
    /// read again on every call.
    /// </summary>
    protected virtual int StorageIncrementLowInternal(string settingId)
    {
        if (_storageIncrementLow == 0)
        {
            if (string.IsNullOrEmpty(settingId))
            {
                return _storageIncrementLow;
            }

            _storageIncrementLow = (int)PelneVexDatabase.GetSetting(settingId);
        }

        return _storageIncrementLow;
    }

    protected virtual int StorageIncrementHighInternal(string settingId)
    {
        if (_storageIncrementHigh == 0)
        {
            if (string.IsNullOrEmpty(settingId))
            {
                return _storageIncrementHigh;
            }

            _storageIncrementHigh = (int)PelneVexDatabase.GetSetting(settingId);
        }

        return _storageIncrementHigh;
    }

    protected virtual int StorageThresholdInternal(string settingId)
    {
        if (_storageThreshold == 0)
        {
            if (string.IsNullOrEmpty(settingId))
            {
                return _storageThreshold;
            }

            _storageThreshold = (int)PelneVexDatabase.GetSetting(settingId);
        }

        return _storageThreshold;
    }

    /// <summary>
    /// Base storage comes from the level record's totalItems; when the record is missing the field
    /// stays zero and the lookup repeats on the next call.
    /// </summary>
    protected virtual int BaseStorageInternal(string protoLevelId)
    {
        if (_baseStorage == 0)
        {
            if (string.IsNullOrEmpty(protoLevelId))
            {
                return _baseStorage;
            }

            var ProtoLevel = PelneVexDatabase.GetDataByTypeAndId<ProtoStorageLevel>(protoLevelId);
            if (ProtoLevel != null)
            {
                _baseStorage = ProtoLevel.totalItems;
            }
        }

        return _baseStorage;
    }

    /// <summary>
    /// Fills _upgradeResources; the cost getter reads that array right after calling this, and
    /// UpgradeStorage calls it after each level change.
    /// </summary>
    protected abstract void CostFixer();
    /// <summary>
    /// Percentage applied from level 10 on in CostFixer(string); 100 keeps the plain level
    /// multiplier.
    /// </summary>
    protected abstract float ExperimentCostMulti();

    #region IUserBlobCallbacks2 Members

    /// <summary>
    /// Saves the raw capacity rather than Capacity so an unbuilt zero survives, and writes costs
    /// under "res" only once they exist.
    /// </summary>
    public virtual BlobSaveDictionary GetBlobDataToSave()
    {
        BlobSaveDictionary Data = new BlobSaveDictionary();
        Data.Add("level", Level);
        Data.Add("cap", _capacity);
        if (_upgradeResources != null)
        {
            BlobSaveDictionary resources = new BlobSaveDictionary();
            for (int i = 0; i < _upgradeResources.Length; ++i)
            {
                resources.Add(_upgradeResources[i].Key, _upgradeResources[i].Value);
            }
            Data.Add("res", resources);
        }

        return Data;
    }

    public virtual void RestoreFromBlobData(Dictionary<string, object> membersAndValues)
    {
        // Missing keys give level 1, capacity -1 and total -1, and the negative capacity sends
        // LevelFixer into its rebuild branch.
        _level = membersAndValues.GetOrDefault("level", 1);
        _capacity = membersAndValues.GetOrDefault("cap", -1);
        _totalItems = membersAndValues.GetOrDefault("totalItems", -1);

        Dictionary<string, object> resourcesFromBlob = null;
        if (membersAndValues.TryGetValueOfType<Dictionary<string, object>>("res", out resourcesFromBlob) && resourcesFromBlob != null)
        {
            int index = 0;
            _upgradeResources = new KeyValuePair<string, int>[resourcesFromBlob.Count];
            foreach (var resource in resourcesFromBlob)
            {
                string resourceId = resource.Key;
                object resourceCost = resource.Value;

                // Convert.ToInt32 accepts whichever boxed numeric type the deserialized value
                // arrives as and rounds fractional values.
                int cost = Convert.ToInt32(resourceCost);

                _upgradeResources[index] = new KeyValuePair<string, int>(resourceId, cost);
                ++index;
            }
        }
        else if (SVEntityChunkManager.AllEntitiesLoaded)
        {
            // Without saved costs they are recomputed now if all entities are loaded, or once
            // LoadAddedEntitiesComplete fires.
            CostFixer();
        }
        else
        {
            SVEntityChunkManager.LoadAddedEntitiesComplete += CostFixer;
        }

        resourcesFromBlob = null;
        // LevelFixer likewise runs now, or later from LoadAddedEntitiesCompleteLate.
        if (SVEntityChunkManager.AllEntitiesLoaded)
        {
            LevelFixer();
        }
        else
        {
            SVEntityChunkManager.LoadAddedEntitiesCompleteLate += LevelFixer;
        }
    }

    #endregion
}
