using System;
using System.Collections.Generic;
using System.ComponentModel;
using UnityEngine;

/// <summary>
/// A mill on the farm: idle until one of its recipes is fed (the recipe's first cost, dragged on
/// with a recipe tool), then working for the recipe's wait time, then done until harvested; the
/// harvest rolls the recipe's loot table. A mill whose recipes cost nothing starts again by
/// itself. The state and start time are kept in the user blob.
/// </summary>
public class MillStage : MonoBehaviour, IToolInteractDelegate, IUserBlobCallbacks2, INotifyPropertyChanged
{
	public delegate void ObjectWaitStartedHandler(MillStage stage, string itemId);
	public static event ObjectWaitStartedHandler ObjectWaitStarted;
	public static void RaiseObjectWaitStarted(MillStage stage, string itemId)
	{
		if (ObjectWaitStarted != null)
			ObjectWaitStarted(stage, itemId);
	}

	public delegate void ObjectWaitCompleteHandler(ProtoMill harvestableComponent);
	public static event ObjectWaitCompleteHandler ObjectWaitComplete;
	public static void RaiseObjectWaitComplete(ProtoMill harvestableComponent)
	{
		if (ObjectWaitComplete != null)
			ObjectWaitComplete(harvestableComponent);
	}

	public delegate void CollectHandler(string itemId, Dictionary<string, int> lootItems);
	public static event CollectHandler Collect;
	public static void RaiseCollect(string itemId, Dictionary<string, int> lootItems)
	{
		if (Collect != null)
			Collect(itemId, lootItems);
	}

	public delegate void ObjectCollectedHandler(MillStage stage, string itemId);
	public static event ObjectCollectedHandler ObjectCollected;
	public static void RaiseObjectCollected(MillStage stage, string itemId)
	{
		if (ObjectCollected != null)
			ObjectCollected(stage, itemId);
	}

	public delegate void ObjectToolTapHandler(ProtoMill interactData);
	public static event ObjectToolTapHandler ObjectToolTap;
	public static void RaiseObjectToolTap(ProtoMill interactData)
	{
		if (ObjectToolTap != null)
			ObjectToolTap(interactData);
	}

	public delegate void ObjectToolCompleteTapHandler(ProtoMill interactData, int recipeIndex);
	public static event ObjectToolCompleteTapHandler ObjectToolCompleteTap;
	public static void RaiseObjectToolCompleteTap(ProtoMill interactData, int recipeIndex)
	{
		if (ObjectToolCompleteTap != null)
			ObjectToolCompleteTap(interactData, recipeIndex);
	}

	public event PropertyChangedEventHandler PropertyChanged;

	/// <summary>
	/// The tool name a harvest drag passes to every entity it crosses.
	/// </summary>
	public const string HARVEST_TOOL = "harvest_drag_tool";

	/// <summary>
	/// The fast-finish prompt shown when a working mill is tapped.
	/// </summary>
	public string FastFinishPrefabPath = "UI-Prefabs-F2M/SpeedSeed/PickWindowSpeedSeed";

	protected MillStageState _state = MillStageState.Idle;
	protected int _recipeIndex = -1;
	protected long _startTime;
	private int _waitTimeOverride;
	private ProtoMill _protoData;
	private SVDataScript _dataScript;
	protected FastFinish _fastFinish;

	public int WaitTimeOverride
	{
		get { return _waitTimeOverride; }
		set { _waitTimeOverride = value; }
	}

	/// <summary>
	/// The id of the mill's data (the proto the entity is made from).
	/// </summary>
	public string ProtoId
	{
		get
		{
			SVDataScript dataScript = DataScript;
			return dataScript != null ? dataScript.ProtoInstanceName : null;
		}
	}

	public ProtoMill ProtoData
	{
		get
		{
			if (_protoData == null && !string.IsNullOrEmpty(ProtoId))
			{
				_protoData = PelneVexDatabase.GetDataByTypeAndId<ProtoMill>(ProtoId);
			}
			return _protoData;
		}
	}

	protected SVDataScript DataScript
	{
		get
		{
			if (_dataScript == null)
			{
				_dataScript = GetComponent<SVDataScript>();
			}
			return _dataScript;
		}
	}

	/// <summary>
	/// A mill whose recipes cost nothing: it needs no feeding and restarts after each harvest.
	/// </summary>
	public static bool IsAutoStartMill(ProtoMill mill)
	{
		if (mill == null || mill.recipeList == null || mill.recipeList.Length == 0)
		{
			return false;
		}
		foreach (ProtoMillRecipe recipe in mill.recipeList)
		{
			if (recipe.costs != null && recipe.costs.Length > 0)
			{
				return false;
			}
		}
		return true;
	}

	public virtual void Awake()
	{
		SVGameManager.Instance.RegisterComponentForUserBlob(this, null, false);
	}

	protected virtual void Start()
	{
		SetupFastFinish();
		if (_state == MillStageState.Idle && ProtoData != null && ProtoData.startHarvestable && _recipeIndex < 0)
		{
			_recipeIndex = ProtoData.recipeList != null && ProtoData.recipeList.Length > 0 ? ProtoData.recipeList.Length - 1 : -1;
			if (_recipeIndex >= 0)
			{
				SetState(MillStageState.Done);
			}
		}
	}

	protected virtual void Update()
	{
		if (_state == MillStageState.Active)
		{
			if (_fastFinish != null)
			{
				_fastFinish.CustomUpdate();
			}
			if (SVTime.CurrentUnix() >= _startTime + GetTotalWaitTime())
			{
				FinishWaiting();
			}
		}
	}

	/// <summary>
	/// The entity's id on the farm (its object name, unique among entities).
	/// </summary>
	public string GetId()
	{
		return gameObject.name;
	}

	/// <summary>
	/// True when a tap should open the recipe window (the mill is idle). A tap on a done mill
	/// harvests it, and on a working mill offers to finish it for premium currency.
	/// </summary>
	public bool Interact
	{
		get
		{
			switch (_state)
			{
			case MillStageState.Done:
				OnInteract(HARVEST_TOOL);
				return false;
			case MillStageState.Active:
				ShowFastFinishPrompt();
				return false;
			}
			return !IsAutoStartMill(ProtoData);
		}
	}

	/// <summary>
	/// The recipe being worked or waiting to be harvested; null while idle.
	/// </summary>
	public ProtoMillRecipe getActiveRecipe()
	{
		ProtoMill data = ProtoData;
		if (data == null || data.recipeList == null || _recipeIndex < 0 || _recipeIndex >= data.recipeList.Length)
		{
			return null;
		}
		return data.recipeList[_recipeIndex];
	}

	public string getGroupName()
	{
		return ProtoData != null ? ProtoData.groupName : null;
	}

	public string getLootTableId()
	{
		ProtoMillRecipe recipe = getActiveRecipe();
		return recipe != null ? recipe.lootTableId : null;
	}

	public bool canCollect()
	{
		return _state == MillStageState.Done;
	}

	/// <summary>
	/// Seconds the active recipe takes under the running boosts (the override when set).
	/// </summary>
	protected virtual int GetTotalWaitTime()
	{
		if (_waitTimeOverride != 0)
		{
			return _waitTimeOverride;
		}
		ProtoMillRecipe recipe = getActiveRecipe();
		return recipe != null ? BoostManager.ApplyBoost(recipe.waitTime, BoostModifierType.GrowTime, recipe.lootItem) : 0;
	}

	/// <summary>
	/// Seconds left until the work is done; 0 unless working.
	/// </summary>
	public int GetWaitTime()
	{
		if (_state != MillStageState.Active)
		{
			return 0;
		}
		return Mathf.Max(0, (int)SVTime.SecondsUntil(_startTime + GetTotalWaitTime()));
	}

	/// <summary>
	/// A recipe tool ("itemId:count", or just "itemId") feeds the idle mill the recipe whose
	/// first cost is that item; the harvest tool harvests a done mill.
	/// </summary>
	public virtual bool OnInteract(string tool)
	{
		if (string.IsNullOrEmpty(tool))
		{
			return false;
		}
		if (tool == HARVEST_TOOL)
		{
			return Harvest();
		}
		if (_state != MillStageState.Idle || ProtoData == null || ProtoData.recipeList == null)
		{
			return false;
		}
		string itemId = tool.Split(':')[0];
		for (int i = 0; i < ProtoData.recipeList.Length; i++)
		{
			ProtoMillRecipe recipe = ProtoData.recipeList[i];
			if (recipe.costs == null || recipe.costs.Length == 0 || recipe.costs[0].Key != itemId)
			{
				continue;
			}
			if (!InventoryHelper.CheckItems(recipe.costs, InventoryHelper.Currency))
			{
				return false;
			}
			InventoryHelper.DeductRequirements(recipe.costs, InventoryHelper.Currency, "mill");
			RaiseObjectToolTap(ProtoData);
			StartRecipe(i);
			RaiseObjectToolCompleteTap(ProtoData, i);
			return true;
		}
		return false;
	}

	/// <summary>
	/// Starts an auto-start mill that stands idle (after its harvest).
	/// </summary>
	public void AutoStartMill()
	{
		if (_state == MillStageState.Idle && IsAutoStartMill(ProtoData))
		{
			StartRecipe(ProtoData.recipeList.Length - 1);
		}
	}

	/// <summary>
	/// Finishes the work now (a scripted step, or a fast finish).
	/// </summary>
	public void CompleteMill()
	{
		if (_state == MillStageState.Idle && _recipeIndex < 0 && ProtoData != null && ProtoData.recipeList != null && ProtoData.recipeList.Length > 0)
		{
			_recipeIndex = 0;
		}
		if (_state != MillStageState.Done)
		{
			FinishWaiting();
		}
	}

	/// <summary>
	/// A returning player's gameboard is filled: a working mill, or an idle one that has recipes,
	/// is done and ready to harvest.
	/// </summary>
	public virtual void ReadyForRUX()
	{
		if (_state == MillStageState.Active || (ProtoData != null && ProtoData.recipeList != null && ProtoData.recipeList.Length > 0))
		{
			CompleteMill();
		}
	}

	/// <summary>
	/// A visiting friend's speed seed: the work finishes at once.
	/// </summary>
	public void FastFinishFromVisit(long playerId)
	{
		if (_state == MillStageState.Active)
		{
			FinishWaiting();
		}
	}

	/// <summary>
	/// What the fast-finish prompt shows for this mill's work.
	/// </summary>
	public virtual FastFinishParams GetFastFinishParams
	{
		get
		{
			if (_state != MillStageState.Active)
			{
				return null;
			}
			FastFinishParams fastFinishParams = new FastFinishParams();
			fastFinishParams.BodyTextLocKey = FastFinish.LOC_KEY_SPEED_SEED;
			fastFinishParams.FinishCostOverride = ProtoData != null ? ProtoData.finishCostOverride : 0;
			ProtoMillRecipe recipe = getActiveRecipe();
			if (recipe != null && !string.IsNullOrEmpty(recipe.lootItem) && ItemManager.Instance != null)
			{
				ProtoInventoryItem item = ItemManager.Instance.GetItem(recipe.lootItem);
				if (item != null)
				{
					fastFinishParams.ItemDescription = item.GetItemName();
				}
			}
			return fastFinishParams;
		}
	}

	public virtual string GetFastFinishPrefabPath
	{
		get { return FastFinishPrefabPath; }
	}

	protected void StartRecipe(int recipeIndex)
	{
		_recipeIndex = recipeIndex;
		_startTime = SVTime.CurrentUnix();
		_waitTimeOverride = GetTotalWaitTime();
		SetState(MillStageState.Active);
		OnWaitStarted();
		if (_fastFinish != null)
		{
			_fastFinish.CustomUpdate();
		}
		SVGameManager.RequestSaveUserBlob();
	}

	/// <summary>
	/// Raises the wait-started events; a crop raises its own.
	/// </summary>
	protected virtual void OnWaitStarted()
	{
		RaiseObjectWaitStarted(this, ProtoId);
	}

	protected void FinishWaiting()
	{
		SetState(MillStageState.Done);
		RaiseObjectWaitComplete(ProtoData);
		SVGameManager.RequestSaveUserBlob();
	}

	/// <summary>
	/// Rolls the recipe's loot at the mill, raises the collect events and goes back to idle.
	/// </summary>
	protected virtual bool Harvest()
	{
		if (_state != MillStageState.Done)
		{
			return false;
		}
		string lootTableId = getLootTableId();
		Dictionary<string, int> loot = new Dictionary<string, int>();
		if (!string.IsNullOrEmpty(lootTableId) && LootTableManager.Instance != null)
		{
			loot = LootTableManager.Instance.SpawnHarvestPackageAt(new LootArgs(lootTableId), transform.position, false);
		}
		RaiseCollect(ProtoId, loot);
		OnCollected();
		_waitTimeOverride = 0;
		_recipeIndex = -1;
		SetState(MillStageState.Idle);
		SVGameManager.RequestSaveUserBlob();
		return true;
	}

	/// <summary>
	/// Raises the collected event; a crop raises its own.
	/// </summary>
	protected virtual void OnCollected()
	{
		RaiseObjectCollected(this, ProtoId);
	}

	protected virtual void SetState(MillStageState state)
	{
		if (_state == state)
		{
			return;
		}
		_state = state;
		NotifyPropertyChanged("CurrentState");
	}

	protected void NotifyPropertyChanged(string propertyName)
	{
		if (PropertyChanged != null)
		{
			PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
		}
	}

	private void SetupFastFinish()
	{
		_fastFinish = GetComponent<FastFinish>();
		if (_fastFinish == null)
		{
			return;
		}
		_fastFinish.GetTime = GetTimeInfo;
		_fastFinish.IsIdle = GetIsIdle;
		_fastFinish.OnFastFinish = OnPayToRush;
	}

	private void GetTimeInfo(out int duration, out long endTime)
	{
		duration = GetTotalWaitTime();
		endTime = _startTime + duration;
	}

	private void GetIsIdle(out bool isIdle)
	{
		isIdle = _state != MillStageState.Active;
	}

	private void ShowFastFinishPrompt()
	{
		FastFinishParams fastFinishParams = GetFastFinishParams;
		if (_fastFinish == null || fastFinishParams == null)
		{
			return;
		}
		_fastFinish.Setup(fastFinishParams);
		_fastFinish.ShowFastFinishPrompt(GetFastFinishPrefabPath);
	}

	private void OnPayToRush(int remainingSeconds, int totalSeconds, int finishCost)
	{
		if (_state == MillStageState.Active)
		{
			FinishWaiting();
		}
	}

	public virtual BlobSaveDictionary GetBlobDataToSave()
	{
		BlobSaveDictionary data = new BlobSaveDictionary();
		data["state"] = (int)_state;
		data["recipe"] = _recipeIndex;
		data["startTime"] = _startTime;
		data["waitTimeOverride"] = _waitTimeOverride;
		return data;
	}

	public virtual void RestoreFromBlobData(Dictionary<string, object> membersAndValues)
	{
		_recipeIndex = membersAndValues.GetOrDefault("recipe", _recipeIndex);
		_startTime = membersAndValues.GetOrDefault("startTime", _startTime);
		_waitTimeOverride = membersAndValues.GetOrDefault("waitTimeOverride", _waitTimeOverride);
		SetState((MillStageState)membersAndValues.GetOrDefault("state", (int)_state));
	}
}
