using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A crop plot: the mill of one crop at a time. A seed tool plants a crop (paying its cost and
/// using one of its seeds when the player has any); it grows for the crop's wait time through
/// the seeded and growing states, and once grown the harvest tool rolls the crop's loot table,
/// if storage has room, and leaves the plot empty.
/// </summary>
public class GenericCropStage : MillStage
{
	public new delegate void ObjectWaitStartedHandler(GenericCropStage stage, string itemId);
	public static new event ObjectWaitStartedHandler ObjectWaitStarted;
	public static void RaiseObjectWaitStarted(GenericCropStage stage, string itemId)
	{
		if (ObjectWaitStarted != null)
			ObjectWaitStarted(stage, itemId);
	}

	public new delegate void ObjectCollectedHandler(GenericCropStage stage, string itemId);
	public static new event ObjectCollectedHandler ObjectCollected;
	public static void RaiseObjectCollected(GenericCropStage stage, string itemId)
	{
		if (ObjectCollected != null)
			ObjectCollected(stage, itemId);
	}

	/// <summary>
	/// This plot's own events: its crop was planted, its crop was harvested.
	/// </summary>
	public event ObjectWaitStartedHandler MyObjectWaitStarted;
	public event CollectHandler MyCollect;

	private ProtoCrop _protoCrop;
	private GenericCropState _cropState = GenericCropState.Idle;

	/// <summary>
	/// The plot's state: empty, seeded, growing (two stages) or grown.
	/// </summary>
	public GenericCropState CurrentState
	{
		get { return _cropState; }
	}

	/// <summary>
	/// The id of the crop planted; null when the plot is empty.
	/// </summary>
	public string GetCropId()
	{
		return _protoCrop != null ? _protoCrop.id : null;
	}

	/// <summary>
	/// Sets the crop of the plot. Planting starts it growing; otherwise only the crop is set.
	/// </summary>
	public void SetProtoCrop(ProtoCrop crop, bool plant)
	{
		_protoCrop = crop;
		if (plant)
		{
			StartRecipe(0);
		}
	}

	/// <summary>
	/// A plot is readied only through ReadyForRUX(crop), which knows the crop to plant.
	/// </summary>
	public override void ReadyForRUX()
	{
	}

	/// <summary>
	/// A returning player's gameboard is filled: an empty plot gets this crop (free) and a planted
	/// one is grown at once. A null crop leaves an empty plot empty.
	/// </summary>
	public void ReadyForRUX(ProtoCrop crop)
	{
		if (crop != null && _state == MillStageState.Idle)
		{
			SetProtoCrop(crop, false);
		}
		if (_protoCrop != null)
		{
			CompleteMill();
		}
	}

	protected override int GetTotalWaitTime()
	{
		if (WaitTimeOverride != 0)
		{
			return WaitTimeOverride;
		}
		return _protoCrop != null ? BoostManager.ApplyBoost(_protoCrop.waitTime, BoostModifierType.GrowTime, _protoCrop.lootItem) : 0;
	}

	/// <summary>
	/// A crop id plants that crop on an empty plot; the harvest tool harvests a grown one.
	/// </summary>
	public override bool OnInteract(string tool)
	{
		if (string.IsNullOrEmpty(tool))
		{
			return false;
		}
		if (tool == HARVEST_TOOL)
		{
			return Harvest();
		}
		if (_state != MillStageState.Idle)
		{
			return false;
		}
		ProtoCrop crop = PelneVexDatabase.GetDataByTypeAndId<ProtoCrop>(tool.Split(':')[0]);
		if (crop == null)
		{
			return false;
		}
		SVInventory currency = InventoryHelper.Currency;
		if (!string.IsNullOrEmpty(crop.costType) && crop.costAmount > 0)
		{
			if (currency.GetCount(crop.costType) < crop.costAmount)
			{
				return false;
			}
			currency.Remove(crop.costType, crop.costAmount, "plant", crop.id);
		}
		if (!string.IsNullOrEmpty(crop.lootItem) && currency.GetCount(crop.lootItem) > 0)
		{
			currency.Remove(crop.lootItem, 1, "plant", crop.id);
		}
		_protoCrop = crop;
		StartRecipe(0);
		return true;
	}

	protected override void Update()
	{
		base.Update();
		if (_state == MillStageState.Active)
		{
			UpdateCropState();
		}
	}

	protected override void OnWaitStarted()
	{
		UpdateCropState();
		RaiseObjectWaitStarted(this, GetCropId());
		if (MyObjectWaitStarted != null)
		{
			MyObjectWaitStarted(this, GetCropId());
		}
	}

	protected override bool Harvest()
	{
		if (_state != MillStageState.Done || _protoCrop == null)
		{
			return false;
		}
		Dictionary<string, int> loot = new Dictionary<string, int>();
		if (!string.IsNullOrEmpty(_protoCrop.lootTableId) && LootTableManager.Instance != null)
		{
			StorageCheckResult result = FarmStorageManager.Instance.CheckForOverflow(LootTableManager.Instance.PeekDoobers(_protoCrop.lootTableId, null));
			if (!result.success && !FTUEManager.IsFTUEActive())
			{
				FarmStorageManager.ShowUpgradeDialog(result, FarmStorageType.Silo);
				return false;
			}
			loot = LootTableManager.Instance.SpawnHarvestPackageAt(new LootArgs(_protoCrop.lootTableId), transform.position, false);
		}
		string cropId = _protoCrop.id;
		RaiseCollect(cropId, loot);
		if (MyCollect != null)
		{
			MyCollect(cropId, loot);
		}
		RaiseObjectCollected(this, cropId);
		WaitTimeOverride = 0;
		_recipeIndex = -1;
		_protoCrop = null;
		SetState(MillStageState.Idle);
		SVGameManager.RequestSaveUserBlob();
		return true;
	}

	protected override void SetState(MillStageState state)
	{
		_state = state;
		UpdateCropState();
	}

	/// <summary>
	/// Maps the mill state and the growth so far onto the crop states: the first third of the
	/// wait is seeded, the second growing 1, the last growing 2.
	/// </summary>
	private void UpdateCropState()
	{
		GenericCropState cropState;
		switch (_state)
		{
		case MillStageState.Active:
			int total = GetTotalWaitTime();
			float grown = total > 0 ? 1f - (float)GetWaitTime() / total : 1f;
			cropState = grown < 1f / 3f ? GenericCropState.Seeded : (grown < 2f / 3f ? GenericCropState.Growing_01 : GenericCropState.Growing_02);
			break;
		case MillStageState.Done:
			cropState = GenericCropState.Grown;
			break;
		default:
			cropState = GenericCropState.Idle;
			break;
		}
		if (cropState != _cropState)
		{
			_cropState = cropState;
			NotifyPropertyChanged("CurrentState");
		}
	}

	public override FastFinishParams GetFastFinishParams
	{
		get
		{
			FastFinishParams fastFinishParams = base.GetFastFinishParams;
			if (fastFinishParams != null && _protoCrop != null)
			{
				fastFinishParams.ItemDescription = _protoCrop.GetItemName();
			}
			return fastFinishParams;
		}
	}

	public override BlobSaveDictionary GetBlobDataToSave()
	{
		BlobSaveDictionary data = base.GetBlobDataToSave();
		data["crop"] = GetCropId() ?? string.Empty;
		return data;
	}

	public override void RestoreFromBlobData(Dictionary<string, object> membersAndValues)
	{
		string cropId = membersAndValues.GetOrDefault("crop", string.Empty);
		_protoCrop = string.IsNullOrEmpty(cropId) ? null : PelneVexDatabase.GetDataByTypeAndId<ProtoCrop>(cropId);
		base.RestoreFromBlobData(membersAndValues);
	}
}
