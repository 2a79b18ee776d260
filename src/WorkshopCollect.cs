using System;
using System.Collections.Generic;
using System.Linq;
using Legacy.Wellezo.Dravalin.ZLocalization;
using UnityEngine;

/// <summary>
/// A workshop on the farm (the view model of the workshop entity). Its crafting jobs are kept by
/// CraftingManager under the workshop's id; its level, by WorkshopManager. The level gives the
/// queue slots (level plus the workshop's free slots) and the most of an item crafted at once.
/// A tap collects finished goods, or opens the crafting dialog (or the unlock panel while the
/// workshop is locked on the game board).
/// </summary>
public class WorkshopCollect : ViewModelBase
{
	public delegate void WorkshopUnlockedCallback();

	public delegate void WorkshopCollectDestroyedHandler(WorkshopCollect workshop);
	public static event WorkshopCollectDestroyedHandler WorkshopCollectDestroyed;
	public static void RaiseWorkshopCollectDestroyed(WorkshopCollect workshop)
	{
		if (WorkshopCollectDestroyed != null)
			WorkshopCollectDestroyed(workshop);
	}

	/// <summary>
	/// The workshops on the farm, by id.
	/// </summary>
	private static readonly Dictionary<string, WorkshopCollect> _instances = new Dictionary<string, WorkshopCollect>();

	/// <summary>
	/// The unlock panel opened by a tap while locked.
	/// </summary>
	public SVDialog LockedPanelPrefab;

	private ProtoWorkshop _protoData;

	public static WorkshopCollect GetInstanceById(string id)
	{
		WorkshopCollect workshop;
		if (id != null && _instances.TryGetValue(id, out workshop) && workshop != null)
		{
			return workshop;
		}
		return null;
	}

	/// <summary>
	/// The first workshop on the farm among the ids.
	/// </summary>
	public static WorkshopCollect GetInstanceByIdHashSet(HashSet<string> ids)
	{
		foreach (string id in ids)
		{
			WorkshopCollect workshop = GetInstanceById(id);
			if (workshop != null)
			{
				return workshop;
			}
		}
		return null;
	}

	public static WorkshopCollect[] GetAllInstances()
	{
		return _instances.Values.Where(w => w != null).ToArray();
	}

	/// <summary>
	/// Cancels, in every workshop, the jobs making items that can no longer be had (their unlock
	/// expression no longer holds, as when a themed phase ends); with refund, their ingredients
	/// are given back.
	/// </summary>
	public static void CancelAllWorkshopsWithExpiredItems(bool refund)
	{
		foreach (WorkshopCollect workshop in GetAllInstances())
		{
			List<CraftingJob> jobs = CraftingManager.Instance.GetJobsByName(workshop.GetId());
			if (jobs == null)
			{
				continue;
			}
			foreach (CraftingJob job in jobs.ToList())
			{
				ProtoInventoryItem item = ItemManager.Instance.GetItem(job.RewardName);
				if (item == null || !item.expressionLocked())
				{
					continue;
				}
				if (CraftingManager.Instance.Cancel(job) && refund && item.purchaseCosts != null)
				{
					foreach (KeyValuePair<string, int> cost in item.purchaseCosts)
					{
						InventoryHelper.Currency.Add(cost.Key, cost.Value * job.RewardCount, "CraftCancelExpired- " + workshop.GetId());
					}
				}
			}
		}
		SVGameManager.RequestSaveUserBlob();
	}

	private void Awake()
	{
		if (ProtoData != null)
		{
			_instances[GetId()] = this;
		}
	}

	/// <summary>
	/// The workshop's fast finish hurries its working job: its time is the working job's, and a
	/// paid finish completes the job.
	/// </summary>
	private void Start()
	{
		FastFinish fastFinish = GetComponent<FastFinish>();
		if (fastFinish == null)
		{
			return;
		}
		fastFinish.GetTime = GetWorkingJobTime;
		fastFinish.IsIdle = GetIsIdle;
		fastFinish.OnFastFinish += OnPayToRush;
	}

	private void GetWorkingJobTime(out int duration, out long endTime)
	{
		duration = CraftingManager.Instance.GetWorkingJobDurationSeconds(GetId());
		endTime = CraftingManager.Instance.GetWorkingJobFinishSeconds(GetId());
	}

	private void GetIsIdle(out bool isIdle)
	{
		isIdle = CraftingManager.Instance.GetWorkingJobByName(GetId()) == null;
	}

	/// <summary>
	/// A paid finish completes the working job; elbow grease (a finish that cost nothing, as the
	/// crafting dialog tells them apart) takes its time off the job.
	/// </summary>
	private void OnPayToRush(int remainingSeconds, int totalSeconds, int finishCost)
	{
		string currency = finishCost == 0 ? "elbowgrease" : GameProtoDatabase.GetHardCostCurrencyName();
		CraftingManager.Instance.PerformFastFinish(GetId(), transform.position, finishCost, currency);
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		if (ProtoData != null && GetInstanceById(GetId()) == this)
		{
			_instances.Remove(GetId());
		}
		RaiseWorkshopCollectDestroyed(this);
	}

	public ProtoWorkshop ProtoData
	{
		get
		{
			if (_protoData == null)
			{
				SVDataScript dataScript = GetComponent<SVDataScript>();
				if (dataScript != null)
				{
					_protoData = PelneVexDatabase.GetDataByTypeAndId<ProtoWorkshop>(dataScript.ProtoInstanceName);
				}
			}
			return _protoData;
		}
	}

	/// <summary>
	/// The workshop's id: the id of its data, and the name of its crafting jobs.
	/// </summary>
	public string GetId()
	{
		return ProtoData != null ? ProtoData.id : null;
	}

	public int GetLevel()
	{
		return WorkshopManager.Instance.GetUpgradeLevel(GetId());
	}

	/// <summary>
	/// The data of the given level of this workshop; null past the last level.
	/// </summary>
	public ProtoWorkshopLevel LevelData(int level)
	{
		return PelneVexDatabase.GetDataByTypeAndId<ProtoWorkshopLevel>(ProtoData.groupName + "," + level);
	}

	/// <summary>
	/// The most of an item crafted in one job at this level.
	/// </summary>
	public int GetLimit()
	{
		ProtoWorkshopLevel levelData = LevelData(GetLevel());
		return levelData != null ? levelData.limit : 1;
	}

	/// <summary>
	/// The queue slots: the level plus the free slots.
	/// </summary>
	private int GetSlotCount()
	{
		return GetLevel() + ProtoData.freeSlots;
	}

	/// <summary>
	/// The jobs queued or working.
	/// </summary>
	public List<CraftingJob> GetCurrentJobs()
	{
		List<CraftingJob> jobs = CraftingManager.Instance.GetJobsByNameAndStates(GetId(), new[] { CraftingJobState.Idle, CraftingJobState.Working });
		return jobs ?? new List<CraftingJob>();
	}

	/// <summary>
	/// The jobs done and waiting to be collected.
	/// </summary>
	public List<CraftingJob> GetCurrentFinishedJobs()
	{
		List<CraftingJob> jobs = CraftingManager.Instance.GetJobsByNameAndStates(GetId(), new[] { CraftingJobState.Done });
		return jobs ?? new List<CraftingJob>();
	}

	/// <summary>
	/// When every queued job will be done (0 with no jobs).
	/// </summary>
	public long GetTimestampForAllDone()
	{
		return CraftingManager.Instance.GetTimestampUntilAllDone(GetId());
	}

	public bool GetHasAvailableQueueSlot()
	{
		return GetCurrentJobs().Count < GetSlotCount();
	}

	/// <summary>
	/// True while the finished goods waiting at the workshop leave room for another job's goods.
	/// </summary>
	public bool GetHasAvailableDooberSlot()
	{
		return GetCurrentFinishedJobs().Count + GetCurrentJobs().Count < GetSlotCount();
	}

	/// <summary>
	/// The index of the queue slot the next job takes; -1 when the queue is full.
	/// </summary>
	public int GetNextAvailableQueueSlotIndex()
	{
		return GetHasAvailableQueueSlot() ? GetCurrentJobs().Count : -1;
	}

	/// <summary>
	/// The index of the queue slot of the last job queued; -1 with none.
	/// </summary>
	public int GetLastUsedQueueSlotIndex()
	{
		return GetCurrentJobs().Count - 1;
	}

	public WorkshopCollectState QueryCurrentState
	{
		get
		{
			if (IsLocked())
			{
				return WorkshopCollectState.Locked;
			}
			return CraftingManager.Instance.GetState(GetId());
		}
	}

	/// <summary>
	/// A game-board workshop stays locked until its unlock expression holds or the player pays
	/// its unlock cost.
	/// </summary>
	private bool IsLocked()
	{
		ProtoWorkshop data = ProtoData;
		if (data == null || !data.isGameboardBuilding || WorkshopManager.Instance.IsUnlocked(GetId()))
		{
			return false;
		}
		return data.gameboardUnlockExpression == null || !data.gameboardUnlockExpression.EvaluateOrDefault(false);
	}

	/// <summary>
	/// True when there is a next level and the player has what it costs.
	/// </summary>
	public bool CanPurchaseUpgrade
	{
		get
		{
			ProtoWorkshopLevel next = LevelData(GetLevel() + 1);
			return next != null && (next.upgradeCosts == null || InventoryHelper.CheckItems(next.upgradeCosts, InventoryHelper.Currency));
		}
	}

	/// <summary>
	/// What the next level costs; empty past the last level.
	/// </summary>
	public KeyValuePair<string, int>[] LevelUpRequirements
	{
		get
		{
			ProtoWorkshopLevel next = LevelData(GetLevel() + 1);
			return next != null && next.upgradeCosts != null ? next.upgradeCosts : new KeyValuePair<string, int>[0];
		}
	}

	/// <summary>
	/// Buys the next level when the player has what it costs.
	/// </summary>
	public void PurchaseUpgrade()
	{
		if (CanPurchaseUpgrade)
		{
			PerformUpgrade();
		}
	}

	/// <summary>
	/// Takes the next level's costs (what the player lacks was bought before) and raises the
	/// level.
	/// </summary>
	public void PerformUpgrade()
	{
		int level = GetLevel();
		ProtoWorkshopLevel next = LevelData(level + 1);
		if (next == null)
		{
			return;
		}
		if (next.upgradeCosts != null)
		{
			InventoryHelper.DeductRequirements(next.upgradeCosts, InventoryHelper.Currency, "Workshop_Upgrade- " + GetId());
		}
		WorkshopManager.Instance.SetUpgradeLevel(GetId(), level + 1);
		CraftingManager.RaiseWorkshopUpgraded(this);
	}

	/// <summary>
	/// Collects a finished job: its goods fly from the position, and the job is removed.
	/// </summary>
	public void FinishCraftJob(CraftingJob job, bool showDialogsOnFailure, bool isUIPosition, Vector3 dooberPosition)
	{
		if (job == null || job.State != CraftingJobState.Done)
		{
			return;
		}
		if (!job.CanDooberReward(showDialogsOnFailure))
		{
			return;
		}
		Vector3 worldPosition = isUIPosition ? transform.position : dooberPosition;
		if (job.DooberReward(worldPosition, dooberPosition, "CraftCollect- " + GetId()))
		{
			CraftingManager.Instance.Finish(GetId(), job);
		}
	}

	/// <summary>
	/// The fast-finish prompt's text for the working job.
	/// </summary>
	public FastFinishParams GetFastFinishParams
	{
		get
		{
			FastFinishParams fastFinishParams = new FastFinishParams();
			fastFinishParams.BodyTextLocKey = FastFinish.LOC_KEY_SPEED_SEED;
			string reward = CraftingManager.Instance.GetWorkingJobReward(GetId());
			ProtoInventoryItem item = string.IsNullOrEmpty(reward) ? null : ItemManager.Instance.GetItem(reward);
			if (item != null)
			{
				fastFinishParams.ItemDescription = item.GetItemName();
			}
			return fastFinishParams;
		}
	}

	public void SpawnFullFlyOffText(Vector3 position)
	{
		SpawnFlyOffText("Crafting_StorageFull", position);
	}

	public void SpawnSlotsFullFlyOffText(Vector3 position)
	{
		SpawnFlyOffText("Crafting_QueueFull", position);
	}

	private static void SpawnFlyOffText(string key, Vector3 position)
	{
		if (SVFlyOffTextManager.Instance != null)
		{
			SVFlyOffTextManager.Instance.SpawnText(ZLoc.T("Dialogs", key, null), position, 1.5f);
		}
	}

	/// <summary>
	/// The tap on the workshop: finished goods are collected; otherwise the crafting dialog opens
	/// (the unlock panel while locked).
	/// </summary>
	public void OnTap()
	{
		if (IsLocked())
		{
			if (LockedPanelPrefab != null)
			{
				GameObject panel = SVUIManager.Instance.OpenDialog(LockedPanelPrefab);
				WorkshopLockedPanel lockedPanel = panel != null ? panel.GetComponent<WorkshopLockedPanel>() : null;
				if (lockedPanel != null)
				{
					lockedPanel.Initialize(this, ProtoData, (WorkshopUnlockedCallback)Unlock);
				}
			}
			return;
		}
		List<CraftingJob> finished = GetCurrentFinishedJobs();
		if (finished.Count > 0)
		{
			foreach (CraftingJob job in finished)
			{
				FinishCraftJob(job, true, false, transform.position);
			}
			return;
		}
		CraftingDialog dialog = SVUIManager.Instance.OpenCustomDialog<CraftingDialog>();
		if (dialog != null)
		{
			dialog.Initialize(this);
		}
	}

	/// <summary>
	/// Pays the unlock cost and unlocks the workshop.
	/// </summary>
	private void Unlock()
	{
		KeyValuePair<string, int>[] costs = ProtoData.gameboardUnlockCosts;
		if (costs != null && !InventoryHelper.CheckItems(costs, InventoryHelper.Currency))
		{
			return;
		}
		if (costs != null)
		{
			InventoryHelper.DeductRequirements(costs, InventoryHelper.Currency, "Workshop_Unlock- " + GetId());
		}
		WorkshopManager.Instance.SetUnlocked(GetId());
		NotifyPropertyChanged("QueryCurrentState");
	}
}
