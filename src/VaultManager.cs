/*
 * Vault building tied to the Barn storage type: it gives the base storage logic the Vault setting
 * ids and prototype-level id, and passes building events on to it only for the Vault prototype. It
 * also exposes the live instance and opens either the new or the old-style upgrade dialog.
 */
using System.Collections;
using UnityEngine;

public sealed class VaultManager : StorageTypeBase, IUserBlobCallbacks2
{
    public const string VAULT_PROTO_ID = "Vault_01";
    private const string PROTO_LEVEL_ID = "vaultLevel01";

    private const string STORAGE_INCREMENT_LOW_SETTING = "VaultStorageIncrementLow";
    private const string STORAGE_INCREMENT_HIGH_SETTING = "VaultStorageIncrementHigh";
    private const string STORAGE_THRESHOLD_SETTING = "VaultStorageThreshold";
    private const string STORAGE_COST_SETTING = "VaultStorageCostMultiplier";
    private const string STORAGE_INCREMENT_MULTIPLIER = "VaultStorageIncrementMultiplier";

    private const string NEW_DIALOG_ID = "Barn-New";
    private const string OLD_DIALOG_ID = "Barn";

    /// <summary>
    /// Set by the constructor and cleared in OnDestroy, so it points to the most recently
    /// constructed vault until that one is destroyed.
    /// </summary>
    public static VaultManager Instance;

    public VaultManager()
    {
        Instance = this;
    }

    public override FarmStorageType StorageType
    {
        get
        {
            return FarmStorageType.Barn;
        }
    }

    public void UpgradeStorage()
    {
        base.UpgradeStorage(FarmStorageType.Barn);
    }

    protected override void CostFixer()
    {
        base.CostFixer(PROTO_LEVEL_ID);
    }

    public override int StorageIncrementLow
    {
        get
        {
            // The math is done in integers before rounding. A low increment of 33 with a
            // multiplier of 150 gives 33 * 150 = 4950, which divides by 100 to 49, so the
            // multiplier acts as a percentage.
            return Mathf.RoundToInt(base.StorageIncrementLowInternal(STORAGE_INCREMENT_LOW_SETTING) * (int)PelneVexDatabase.GetSetting(STORAGE_INCREMENT_MULTIPLIER) / 100);
        }
    }

    public override int StorageIncrementHigh
    {
        get
        {
            return Mathf.RoundToInt(base.StorageIncrementHighInternal(STORAGE_INCREMENT_HIGH_SETTING) * (int)PelneVexDatabase.GetSetting(STORAGE_INCREMENT_MULTIPLIER) / 100);
        }
    }

    public override int StorageThreshold
    {
        get
        {
            return base.StorageThresholdInternal(STORAGE_THRESHOLD_SETTING);
        }
    }

    public override int BaseStorage
    {
        get
        {
            return base.BaseStorageInternal(PROTO_LEVEL_ID);
        }
    }

    /// <summary>
    /// This is the multiplier CostFixer applies to the next upgrade's build cost.
    /// </summary>
    protected override float ExperimentCostMulti()
    {
        return (float)PelneVexDatabase.GetSetting(STORAGE_COST_SETTING);
    }

    private void Start()
    {

    }

    void OnDestroy()
    {
        Instance = null;
    }

    void OnBuildingComplete(string itemId)
    {
        // Events for any other item are ignored.
        if(itemId != VAULT_PROTO_ID)
            return;

        OnBuildingComplete();
    }

    void OnBuildingPlaced(string itemId, IProtoMarketItem buyableItem, string category, bool isGranted)
    {
        if(itemId != VAULT_PROTO_ID)
            return;

        OnBuildingPlaced();
    }

    /// <summary>
    /// Returns -1 when no workshop prototype exists for the vault id.
    /// </summary>
    public static int VaultUnlockLevel()
    {
        ProtoWorkshop proto = PelneVexDatabase.GetDataByTypeAndId<ProtoWorkshop>(VAULT_PROTO_ID);
        if(proto != null)
        {
            return proto.levelUnlock;
        }

        return -1;
    }

    public bool isVaultBuilt()
    {
        return this.isBuilt();
    }

    public bool isVaultPlaced()
    {
        return this.isPlaced();
    }

    public void ShowUpgradeDialog()
    {
        SVUIManager.Instance.OpenDialogByName(NEW_DIALOG_ID);
    }

    /// <summary>
    /// Waits for the UI's dialog open duration before deploying the upgrade view, and skips it if
    /// the storage dialog is gone by then.
    /// </summary>
    IEnumerator ShowOldStyleUpgradeDialog()
    {
        StorageDialog dialog = SVUIManager.Instance.OpenDialogByName(OLD_DIALOG_ID).GetComponent<StorageDialog>();
        
        yield return new WaitForSeconds(SVUIManager.Instance.DialogOpenDuration);

        if (dialog != null)
        {
            dialog.DeployUpgradeDialog();
        }

    }
}
