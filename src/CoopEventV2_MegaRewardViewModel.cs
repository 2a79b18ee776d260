/*
 * Backs the mega reward popup. Setup initializes it from an event context and an optional
 * callback. The getters read the event's mega reward loot table and win condition, and the button
 * closes the dialog and then runs the callback.
 */
using UnityEngine;
using System;

[Unbindable]
public class CoopEventV2_MegaRewardViewModel : ViewModelBase
{
	protected CoopEventV2Manager.EventContext _eventContext;
	protected System.Action _callback;
	
	public void Setup(CoopEventV2Manager.EventContext _eventContext, System.Action callback = null)
	{
		Initialize(null, _eventContext);
		_callback = callback;
	}
	
	public override void Initialize(ViewModelBase parent, params object[] models)
	{
		base.Initialize(parent, models);
		if (models.Length != 1 || !(models[0] is CoopEventV2Manager.EventContext))
		{
			LogError("Wrong argument types");
			return;
		}
		_eventContext = models[0] as CoopEventV2Manager.EventContext;
	}

	private ProtoLootTable rewardLootTable
	{
		get
		{
            if (_eventContext != null && _eventContext.ProtoEventV2 as ProtoCoopEventV2 != null)
            {
                ProtoLootTable table = PelneVexDatabase.GetDataByTypeAndId<ProtoLootTable>((_eventContext.ProtoEventV2 as ProtoCoopEventV2).megaRewardLootTableId);
                if (table != null)
                {
                    return table;
                }
            }
			// With no usable table an empty ProtoLootTable is returned, so rewardImage and
			// rewardName always have a table to read.
			return new ProtoLootTable();
		}
	}

	public string rewardImage
	{
		get
		{
			return rewardLootTable.icon;
		}
	}

	public string rewardName
	{
		get
		{
			return rewardLootTable.GetItemName();
		}
	}

	public bool megaRewardWon
	{
		get
		{
			if (_eventContext != null
			    && _eventContext.ProtoEventV2 != null
			    && _eventContext.ProtoEventV2 as ProtoCoopEventV2 != null)
			{
				// The win condition is evaluated on each read; if it cannot be evaluated it counts
				// as not won.
				return (_eventContext.ProtoEventV2 as ProtoCoopEventV2).megaRewardWinCondition.EvaluateOrDefault(false); 
			}
			return false; 
		}
	}

	private void OnButtonClick()
	{
		// Without a callback the click does nothing, not even closing the dialog.
		if(_callback != null)
		{
			SVDialog dialog = base.GetComponent<SVDialog>();
			if (dialog != null)
			{
				// The dialog is closed before the callback runs.
				dialog.CloseDialog(false, false);
			}
			_callback();
		}
	}
}
