/*
 * Timed stage. Activation records the start time, wires a FastFinish component to this stage's
 * timing and rush dialog, and schedules a local notification. Each frame while active, it
 * refreshes the component and completes once start time plus wait time has passed; paying to rush
 * through the dialog finishes it early. Static events report the start, viewing and paying for
 * fast finish, and completion. The start time is saved, so a reloaded stage resumes its countdown.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Legacy.Wellezo.Dravalin.ZLocalization;
using System.Linq; 

public class ObjectWaitStage:ObjectStage
{
	public delegate void ObjectWaitStartedHandler(ObjectWaitStage stage, string itemId);
	public static event ObjectWaitStartedHandler ObjectWaitStarted;
	public static void RaiseObjectWaitStarted(ObjectWaitStage stage, string itemId) 
	{
		if(ObjectWaitStarted != null)
			ObjectWaitStarted(stage, itemId);
	}
	
	public delegate void ObjectWaitViewFastFinishHandler(string itemId, int remainingSeconds);
	public static event ObjectWaitViewFastFinishHandler ObjectWaitViewFastFinish;
	public static void RaiseObjectWaitViewFastFinish(string itemId, int remainingSeconds) 
	{
		if(ObjectWaitViewFastFinish != null)
			ObjectWaitViewFastFinish(itemId, remainingSeconds);
	}
	
	public delegate void ObjectWaitFastFinishHandler(string currency, int amount, string itemId, int remainingSeconds);
	public static event ObjectWaitFastFinishHandler OnObjectWaitFastFinish;
    public static void RaiseObjectWaitFastFinish(string currency, int amount, string itemId, int remainingSeconds)
	{
		if(OnObjectWaitFastFinish != null)
			OnObjectWaitFastFinish(currency, amount, itemId, remainingSeconds);
	}
	
	public delegate void ObjectWaitCompleteHandler(ProtoMill harvestableComponent);
	public static event ObjectWaitCompleteHandler ObjectWaitComplete;
	public static void RaiseObjectWaitComplete(ProtoMill harvestableComponent) 
	{
		if(ObjectWaitComplete != null)
			ObjectWaitComplete(harvestableComponent);
	}
	
	public FastFinish fastFinishComponent;

	private int _fastFinishCompletionCost;
	private SVDataScript _dataScript;
	private ProtoMill _protoHarvestable;
	
	/// <summary>
	/// Selects the recipe used for wait time, loot item and loot table.
	/// </summary>
	public int _recipeIndex = 0;
	
	private long _startTime = 0;
	private int _waitTimeOverride = 0;

	public int WaitTimeOverride
	{
		get{return _waitTimeOverride;}
		set{_waitTimeOverride = value;}
	}
	
	private int GetWaitTime()
	{
		// A nonzero override takes priority, and zero means the recipe's wait time; for example,
		// an override of 60 with a recipe time of 300 gives 60.
		if(_waitTimeOverride != 0)
		{
			return _waitTimeOverride;
		}
		else
		{
			return ProtoData.recipeList[_recipeIndex].waitTime;
		}
	}
	
	private void Awake()
	{
        _dataScript = GetComponent<SVDataScript>();
	
		if(_dataScript == null)
		{
			return;
		}
        
        // Looked up once here, apart from ProtoData's lazy lookup; it stays null without an
        // SVDataScript, which turns off the icon, notification and loot parts.
        _protoHarvestable = PelneVexDatabase.GetDataByTypeAndId<ProtoMill>(_dataScript.ProtoInstanceName);
	}
	
	
	public override BlobSaveDictionary Save(out string key)
	{		
		BlobSaveDictionary ret = base.Save(out key);
		ret.Add("startTime", _startTime);
		return ret;
   	}
	
	public override void Load (Dictionary<string, object> data) 
	{
		base.Load(data);
		data = GetData(data);
		// StagesManager activates the stage before loading, so this overwrites the start time that
		// OnActivated just set; the FastFinish timing reads _startTime through GetTimeInfo and
		// follows the loaded value.
		_startTime = data.GetOrDefault("startTime", _startTime);
    }
	
	protected override string saveName
	{
		get{return "Wait";}
	}

	protected override void OnActivated()
	{
        RaiseObjectWaitStarted(this, _dataScript != null ? _dataScript.ProtoInstanceName : null);
		
		_startTime = SVTime.CurrentUnix ();
		
		fastFinishComponent = gameObject.GetComponent<FastFinish>();
		if (fastFinishComponent == null)
		{
			fastFinishComponent = gameObject.AddComponent<FastFinish>();
            // YOffset is set only when the component is newly added, so an existing component
            // keeps its offset.
            fastFinishComponent.YOffset = 32;
		}
        // The default icon is kept unless the recipe's loot item resolves through ItemManager.
        string icon = "icn-time-000";
        if (_protoHarvestable != null && !string.IsNullOrEmpty(_protoHarvestable.recipeList[_recipeIndex].lootItem))
        {
            var itemManager = ItemManager.Instance;
            if (itemManager != null)
            {
                var dataItem = itemManager.GetItem(_protoHarvestable.recipeList[_recipeIndex].lootItem);
                if (dataItem != null)
                {
                    icon = dataItem.Icon;
                }
            }
        }

		fastFinishComponent.SetupPick (this.transform, icon, ShowPayToRushDialog, null);
		fastFinishComponent.IsIdle = GetIsIdle;
        fastFinishComponent.SetupReadyPick(icon);
		
		ResetLocalNotification(true);

        fastFinishComponent.GetTime = GetTimeInfo;
		fastFinishComponent.CustomUpdate();
		// The cost is cached here and refreshed each frame in ActiveUpdate; OnPayToRush reports
		// this cached value, not its finishCost argument.
		_fastFinishCompletionCost = fastFinishComponent.GetFastFinishCost();
   	}
	
	/// <summary>
	/// Stage is idle when it is not active.
	/// </summary>
    private void GetIsIdle(out bool isIdle)
	{
        isIdle = !IsActive;
    }
	
	/// <summary>
	/// Gets the wait duration and end time.
	/// </summary>
    private void GetTimeInfo(out int duration, out long endTime)
    {
        duration = GetWaitTime();
        // End time is start plus wait, in seconds; for example, a start of 1000 with a wait of 300
        // ends at 1300.
        endTime = _startTime + GetWaitTime();
    }
		
	protected override void ActiveUpdate ()
	{
		fastFinishComponent.CustomUpdate();
		_fastFinishCompletionCost = fastFinishComponent.GetFastFinishCost();
		
		// Once FinishStage runs, CompleteStage clears the active flag, so Update stops calling
		// this method.
		if(SVTime.SecondsUntil(_startTime + GetWaitTime()) <= 0)
		{
			FinishStage();
		}
	}
	
	private bool canCollect()
	{
		return SVTime.CurrentUnix () >= _startTime + GetWaitTime();
	}
	
	public override bool OnTap()
	{
		ShowPayToRushDialog();
		return true;
	}
	
	private void ShowPayToRushDialog()
	{
		long endTime = _startTime + GetWaitTime();
		
		// Clamped so that a past end time shows 0 rather than a negative count; for example, end
		// 1300 at time 1350 gives 0.
		int remainingSeconds = Mathf.Max(0, (int)(SVTime.SecondsUntil(endTime)));
        RaiseObjectWaitViewFastFinish(_dataScript != null ? _dataScript.ProtoInstanceName : null, remainingSeconds);

		var textArgsDict = new Dictionary<string, object>();

        string itemName = null;
        if (_protoHarvestable != null && !string.IsNullOrEmpty(_protoHarvestable.recipeList[_recipeIndex].lootItem))
		{
            var itemManager = ItemManager.Instance;
            if (itemManager != null)
            {
                var dataItem = itemManager.GetItem(_protoHarvestable.recipeList[_recipeIndex].lootItem);
                if (dataItem != null)
                {
					// The peeked counts give how many of the recipe's loot item appear in the
					// text; TryGetValue leaves 0 when the item is missing.
					Dictionary<string, int> selectedDoobersForPeek=LootTableManager.Instance.PeekDoobers(_protoHarvestable.recipeList[_recipeIndex].lootTableId,(Dictionary<Boost,Dictionary<string,int>>)null);
					int selectedDoobersCount=0;
					
					selectedDoobersForPeek.TryGetValue(_protoHarvestable.recipeList[_recipeIndex].lootItem,out selectedDoobersCount);
					textArgsDict["count"]=selectedDoobersCount.ToStringInvariant();
					// A zero count passes Int32.MinValue to GetItemNameToken instead of 0.
					int countToDisplayInToast = selectedDoobersCount > 0 ? selectedDoobersCount : Int32.MinValue;
					textArgsDict["itemName"] = dataItem.GetItemNameToken(countToDisplayInToast);
                    textArgsDict["silentItem"] = dataItem.GetItemNameToken(countToDisplayInToast);
					itemName = dataItem.GetItemName();	
				}
            }
		}

        fastFinishComponent.Setup("FastFinish_SpeedSeed",
			GameProtoDatabase.GetHardCostCurrencyName(),
			0, textArgsDict, 
			null, itemName);
		// OnFastFinish is reassigned every time the dialog opens.
		fastFinishComponent.OnFastFinish = OnPayToRush;
		fastFinishComponent.ShowFastFinishPrompt("UI-Prefabs-F2M/SpeedSeed/PickWindowSpeedSeed");
	}
	
	private void OnPayToRush (int remainingSeconds, int totalSeconds, int finishCost)
	{
		RaiseObjectWaitFastFinish((string)PelneVexDatabase.GetSetting("HardCostCurrency"), _fastFinishCompletionCost, _dataScript != null ? _dataScript.ProtoInstanceName : null,
			(int)((GetWaitTime() - (SVTime.CurrentUnix () - _startTime))));
		
		FinishStage();
	}
	
	private void FinishStage()
	{
		// The pending ready notification is removed first, since the stage is finishing now.
		ResetLocalNotification(false);
		
		RaiseObjectWaitComplete(_protoHarvestable);
        CompleteStage();
	}
	
	private void ResetLocalNotification(bool addNew)
	{
        if (_protoHarvestable == null)
		{
		    return;
		}
        var lnManager = LocalNotificationManager.Instance;
		if (lnManager == null)
		{
			return;
		}
		// The notification is keyed by the parent StagesManager's uniqueId, so each staged object
		// has its own entry; without a manager or a loot item, nothing is scheduled.
		var stagesManager = transform.parent.gameObject.GetComponent<StagesManager>();
		if (stagesManager == null)
		{
			return;
		}
		string id = stagesManager.uniqueId;
        lnManager.RemoveBatchedNotification(LocalNotifBatch.NotifBatchId.resource_ready, (int)LocalNotifBatch.NotifBatchCategory.resource, id);
        if (addNew && !string.IsNullOrEmpty(_protoHarvestable.recipeList[_recipeIndex].lootItem))
        {
            // Scheduled at start plus wait time, the same end time the timer uses.
            lnManager.AddBatchedNotification(LocalNotifBatch.NotifBatchId.resource_ready, (int)LocalNotifBatch.NotifBatchCategory.resource, id, _protoHarvestable.recipeList[_recipeIndex].lootItem, _startTime + GetWaitTime());
        }
	}
	
	private ProtoMill ProtoData
	{
		get{
			if(base.ProtoData != null)
			{
				return base.ProtoData;
			}
			
			return null;
		}
	}
}
