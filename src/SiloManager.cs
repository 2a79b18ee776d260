/*
 * Silo-specific storage logic that passes the silo's database setting names and proto ids to base
 * class helpers and scales the storage increments by a percentage setting. The constructor
 * publishes the instance through a static field, and OnDestroy clears it. Start subscribes to
 * market purchase and construction events, and OnDestroy unsubscribes them. Both handlers act only
 * on the silo proto id before delegating to the base class.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;



public sealed class SiloManager : StorageTypeBase,
	IUserBlobCallbacks2
{
	public const string SILO_PROTO_ID = "Silo_01";
	
	public static SiloManager Instance;

	private const string PROTO_LEVEL_ID = "siloLevel01";

	public override FarmStorageType StorageType { get {return FarmStorageType.Silo;} }

	public SiloManager() : base()
	{
		// Each construction overwrites the static, and only OnDestroy resets it to null.
		Instance = this;
	}

	public void UpgradeStorage()
	{
		base.UpgradeStorage(FarmStorageType.Silo);
	}

	protected override void CostFixer()
	{
		base.CostFixer(PROTO_LEVEL_ID);
	}

	// Silo storage multipliers
	public override int StorageIncrementLow
	{
		get
		{
			// The multiplier is a percentage applied to the base value: a base of 10 with a
			// setting of 150 gives 10 * 150 / 100 = 15.
			return Mathf.RoundToInt( base.StorageIncrementLowInternal(STORAGE_INCREMENT_LOW_SETTING) * (int)PelneVexDatabase.GetSetting(STORAGE_INCREMENT_MULTIPLIER)/100);
		}
	}
	public override int StorageIncrementHigh
	{
		get
		{
			return Mathf.RoundToInt( base.StorageIncrementHighInternal(STORAGE_INCREMENT_HIGH_SETTING) * (int)PelneVexDatabase.GetSetting(STORAGE_INCREMENT_MULTIPLIER)/100);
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

	protected override float ExperimentCostMulti()
	{
		// The database value is used directly as a float factor, with no percentage scaling,
		// unlike the increment multiplier.
		return (float)PelneVexDatabase.GetSetting(STORAGE_COST_SETTING);
	}

	private const string STORAGE_INCREMENT_LOW_SETTING			= "SiloStorageIncrementLow";
	private const string STORAGE_INCREMENT_HIGH_SETTING			= "SiloStorageIncrementHigh";
	private const string STORAGE_THRESHOLD_SETTING				= "SiloStorageThreshold";
	private const string STORAGE_COST_SETTING					= "SiloStorageCostMultiplier";
	private const string STORAGE_INCREMENT_MULTIPLIER			= "SiloStorageIncrementMultiplier";

	private const string NEW_DIALOG_ID							= "Silo-New";
	private const string OLD_DIALOG_ID							= "Silo";


	private void Start()
	{
        SVGameNotifications.MarketBuyComplete += OnBuildingPlaced;
        SVGameNotifications.BuildingConstructionComplete += OnBuildingComplete;
	}
	
	private void OnDestroy()
	{
		Instance = null;
        SVGameNotifications.MarketBuyComplete -= OnBuildingPlaced;
        SVGameNotifications.BuildingConstructionComplete -= OnBuildingComplete;
	}

	private void OnBuildingComplete(string itemId)
	{
		if (itemId == SILO_PROTO_ID)
		{
			// Base completion handling runs first, and then the storage manager reloads the silo.
			base.OnBuildingComplete();
			FarmStorageManager.Instance.LoadSilo();
		}
	}

    private void OnBuildingPlaced(string itemId, IProtoMarketItem buyableItem, string category, bool isGranted, bool wasStored)
	{
		if (itemId == SILO_PROTO_ID)
		{
			base.OnBuildingPlaced();
		}
	}

	public static int SiloUnlockLevel()
	{
		ProtoWorkshop proto = PelneVexDatabase.GetDataByTypeAndId<ProtoWorkshop>(SILO_PROTO_ID);
		if (proto != null)
		{
			return proto.levelUnlock;
		}
		// A return of -1 means the database has no workshop entry for the silo.
		return -1;
	}

	public bool isSiloBuilt()
	{
		return isBuilt();
	}

	public bool isSiloPlaced()
	{
		return isPlaced();
	}

	public void ShowUpgradeDialog()
	{
		SVUIManager.Instance.OpenDialogByName(NEW_DIALOG_ID);
	}

	private IEnumerator ShowOldStyleUpgradeDialog()
	{
	    var dialog = SVUIManager.Instance.OpenDialogByName(OLD_DIALOG_ID).GetComponent<StorageDialog>();		
		// Waits for the UI manager's dialog open duration before deploying the upgrade view, and
		// skips that step if the opened object has no StorageDialog.
		yield return new WaitForSeconds(SVUIManager.Instance.DialogOpenDuration);
		if (dialog != null)
		{
			dialog.DeployUpgradeDialog();
		}
	}
}
