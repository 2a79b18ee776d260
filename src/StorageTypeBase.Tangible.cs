/*
 * Base for farm storage buildings: subclasses supply a storage type, setting ids and a
 * prototype-level id, and this class turns them into capacity changes, upgrade-cost adjustments
 * and blob-backed save state. Placing or completing the building adjusts the StorageManager key
 * for its type, reprices the next upgrade level and marks the building dirty. DirtyState sets
 * update-pending on m_blobVersion, UnDirtyState clears it, and SubmitState queues a put only from
 * the pending state. PreProcessState must run first, since the state properties read m_blobVersion
 * without a null check.
 */
using Legacy;
using UnityEngine;
using System.Collections.Generic;

public abstract class StorageTypeBase : Tangible, IUserBlobCallbacks2
{
    protected const string GRANTED_UPGRADE = "upgraded";

    public abstract FarmStorageType StorageType { get; }

    protected abstract void CostFixer();

    /// <summary>
    /// The three setting readers share one body: only the caller's settingId picks the value, which
    /// is cast straight to int.
    /// </summary>
    protected int StorageIncrementLowInternal(string settingId)
    {
        return (int)PelneVexDatabase.GetSetting(settingId);
    }

    protected int StorageIncrementHighInternal(string settingId)
    {
        return (int)PelneVexDatabase.GetSetting(settingId);
    }

    protected int StorageThresholdInternal(string settingId)
    {
        return (int)PelneVexDatabase.GetSetting(settingId);
    }

    protected int BaseStorageInternal(string protoLevelId)
    {
        ProtoLevel proto = PelneVexDatabase.GetDataByTypeAndId<ProtoLevel>(protoLevelId);

        return proto.effect.amount;
    }

    protected override void OnBuildingComplete()
    {
        // BaseStorage goes to the key-if-below call before the cost refresh. Only when a cap
        // exists is BaseStorage added to the raw cap, and the building is then marked dirty so the
        // new cap gets saved.
        StorageManager.UnsavedKeyIfBelow(StorageType, BaseStorage);

        CostFixer();

        if(StorageManager.HasCap(StorageType) == true)
        {
            StorageManager.UnsavedSetKey(StorageType, StorageManager.CurrentCapRaw(StorageType) + BaseStorage);
            DirtyState();
        }
    }

    protected override void OnBuildingPlaced()
    {
        StorageManager.UnsavedKeyIfBelow(StorageType, BaseStorage);

        CostFixer();

        // The completion work is repeated only for an already built building. The second CostFixer
        // call leaves the cost as it is, because the applied multiplier is unchanged.
        if(isBuilt())
        {
            CostFixer();
            if(StorageManager.HasCap(StorageType) == true)
            {
                StorageManager.UnsavedSetKey(StorageType, StorageManager.CurrentCapRaw(StorageType) + BaseStorage);
                DirtyState();
            }
        }
    }

    public abstract int StorageIncrementLow { get; }
    public abstract int StorageIncrementHigh { get; }
    public abstract int StorageThreshold { get; }
    public abstract int BaseStorage { get; }

    protected virtual float ExperimentCostMulti()
    {
        return 1f;
    }

    // Experiment multiplier last applied to each shared upgrade prototype.
    private static readonly Dictionary<ProtoLevel, float> s_appliedCostMulti = new Dictionary<ProtoLevel, float>();

    /// <summary>
    /// When level0's install currency matches level1's build currency, level1's build amount is
    /// copied from level0's install amount and its cost multiplier is rescaled. Example:
    /// buildCostMulti 2 with multiplier 1.5 becomes 3; a later call with 2 divides by 1.5 and
    /// multiplies by 2, giving 4. If either level is missing or the currencies differ, nothing
    /// changes.
    /// </summary>
    protected void CostFixer(string protoLevelId)
    {
        StorageLimit storageLimit = StorageManager.GetStorageLimitByType(StorageType);

        int currentLevelValue = storageLimit.currentUpgradeLevel;
        // The prototypes are changed in place; the multiplier already applied to a prototype is
        // divided out first, so repeated calls leave buildCostMulti scaled only once.
        ProtoLevel level0 = PelneVexDatabase.GetUpgradeablePrototype(protoLevelId, currentLevelValue);
        ProtoLevel level1 = PelneVexDatabase.GetUpgradeablePrototype(protoLevelId, currentLevelValue + 1);

        if(level0 != null && level1 != null)
        {
            if(level0.instCur == level1.buildCur)
            {
                level1.buildAmt = level0.instAmt;

                float multi = ExperimentCostMulti();
                float applied;
                if(s_appliedCostMulti.TryGetValue(level1, out applied))
                {
                    if(applied == multi)
                    {
                        return;
                    }
                    level1.buildCostMulti /= applied;
                }
                level1.buildCostMulti *= multi;
                s_appliedCostMulti[level1] = multi;

                return;
            }
        }
    }

    public void OnBlobPutPending(string blobId) { }
    public void OnBlobPutDeleted(string blobId) { }

    public void OnBlobPutFailedTooBig(string blobId, long actualSize, long expectedSize)
    {
        const string str = "Blob {0} put failed because {1} > {2}";
        GameGlobals.ErrorMessage(string.Format(str, blobId, actualSize, expectedSize));
    }

    protected BlobVersion m_blobVersion;

    protected void dataInit()
    {
        if(m_blobVersion == null)
        {
            m_blobVersion = new BlobVersion();
        }
    }

    public override bool hasStateChange { get { return m_blobVersion.revisionState == FarmTransactionBase.STATE_UPDATE_PENDING; } }
    public override bool hasPendingSubmit { get { return m_blobVersion.revisionState == FarmTransactionBase.STATE_PENDING; } }

    /// <summary>
    /// The revision state and the blob's dirty mark change only on the first call after a clean
    /// state, so repeated calls do not dirty the blob again.
    /// </summary>
    public override void DirtyState()
    {
        base.DirtyState();
        if(hasStateChange == false)
        {
            m_blobVersion.revisionState = FarmTransactionBase.STATE_UPDATE_PENDING;
            m_blobVersion.Dirty(HashCode);
        }
    }

    public override void PreProcessState()
    {
        base.PreProcessState();
        dataInit();
    }

    public override void UnDirtyState()
    {
        base.UnDirtyState();
        if(hasStateChange == true)
        {
            m_blobVersion.revisionState = FarmTransactionBase.STATE_NONE;
            m_blobVersion.UnDirty();
        }
    }

    /// <summary>
    /// Only a blob in the pending state is submitted, and it is moved to submitted before the put
    /// is queued; in any other state this returns false.
    /// </summary>
    public override bool SubmitState(string id, FarmTransactionSubmitData submitData, FarmTransactionSuccess successCallback, FarmTransactionFailure failCallback, PendingTransaction appPt)
    {
        if(hasPendingSubmit == true)
        {
            m_blobVersion.revisionState = FarmTransactionBase.STATE_SUBMITTED;
            return FarmTransactionsQueued.PutBlob(id, submitData, m_blobVersion, successCallback, failCallback, appPt);
        }
        return false;
    }

    public override bool PostProcessState()
    {
        // Syncs this building's level to the storage limit's current upgrade level and always
        // returns false.
        SetLevel(StorageManager.GetStorageLimitByType(StorageType).currentUpgradeLevel);
        return false;
    }

    public override bool UpgradeableChecks(ProtoLevelData p, List<UpgradeFailReason> failReasons)
    {
        return true;
    }

    private void OnDestroy()
    {
        UnRegisterForStateChange();
    }
}
