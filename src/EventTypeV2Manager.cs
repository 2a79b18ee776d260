using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base of each event type's manager (Connect-4, co-op, crafting, leaderboard, weekly
/// challenge). EventV2Manager adds one per event proto to its object and calls Initialize; the
/// subclass builds its state machine and context, and saves both to the user blob.
/// </summary>
public abstract class EventTypeV2Manager : MonoBehaviour, IUserBlobCallbacksSimple, IUserBlobCallbacksUniqueIdentifier
{
	/// <summary>
	/// Several events of one type are saved side by side in the blob, each under its event id.
	/// </summary>
	public string UniqueIdentifier
	{
		get { return this.Context != null ? this.Context.ID : null; }
	}

	public abstract IEventTypeV2Context Context
	{
		get;
		protected set;
	}

	public abstract EventV2StateBase GetState();

	public abstract string GetStateName();

	public abstract BlobSaveDictionary GetBlobDataToSave();

	public abstract void RestoreFromBlobData(Dictionary<string, object> savedData);

	public virtual void Awake()
	{
	}

	/// <summary>
	/// Releases the bonus quests of the context.
	/// </summary>
	public virtual void OnDestroy()
	{
		if (this.Context != null && this.Context.BonusQuestManager != null)
		{
			this.Context.BonusQuestManager.Dispose();
			this.Context.BonusQuestManager = null;
		}
	}

	/// <summary>
	/// Lets a state that wants a tick (IEventV2StateUpdate) run every frame.
	/// </summary>
	public virtual void Update()
	{
		IEventV2StateUpdate updater = this.GetState() as IEventV2StateUpdate;
		if (updater != null)
		{
			updater.Update();
		}
	}

	/// <summary>
	/// Fills the context shared by every event type from the proto: id, times, requirements,
	/// gem tabs and bonus quests.
	/// </summary>
	public virtual void Initialize(ProtoEventV2 protoData)
	{
		IEventTypeV2Context context = this.Context;
		if (context == null || protoData == null)
		{
			return;
		}

		context.ID = protoData.id;
		context.manager = this;
		context.ProtoEventV2 = protoData;
		context.StartTimestamp = protoData.startTimestamp.EvaluateOrDefault(0L);
		context.EndTimestamp = protoData.endTimestamp.EvaluateOrDefault(0L);
		context.Requirements = protoData.requirements;
		context.GemTabs = protoData.gemTabs;
		if (protoData.bonusQuests != null && protoData.bonusQuests.Length > 0)
		{
			context.BonusQuestManager = new EventV2BonusQuestManager(context, protoData.bonusQuests);
		}
	}

	/// <summary>
	/// The event has started for everybody: its start time has passed and it has not ended.
	/// </summary>
	public bool IsActiveForAll()
	{
		IEventTypeV2Context context = this.Context;
		if (context == null)
		{
			return false;
		}
		long now = SVTime.CurrentUnix();
		return now >= context.StartTimestamp && now < context.EndTimestamp;
	}

	/// <summary>
	/// The current state counts as active for this player.
	/// </summary>
	public bool IsActiveForMe()
	{
		EventV2StateBase state = this.GetState();
		return state != null && state.IsActiveForMeState;
	}

	/// <summary>
	/// The player may take part: the event is running, its level is reached and its
	/// requirements hold.
	/// </summary>
	public virtual bool IsEligibleForMe()
	{
		IEventTypeV2Context context = this.Context;
		if (context == null || !this.IsActiveForAll())
		{
			return false;
		}
		if (context.ProtoEventV2 != null && SVLevelManager.Instance != null && context.ProtoEventV2.levelUnlock > SVLevelManager.Instance.Level)
		{
			return false;
		}
		if (context.Requirements != null && !context.Requirements.EvaluateOrDefault(false))
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// The end time has passed while the state still holds the event open.
	/// </summary>
	public bool IsEventExpiring()
	{
		IEventTypeV2Context context = this.Context;
		if (context == null || context.EndTimestamp <= 0)
		{
			return false;
		}
		EventV2StateBase state = this.GetState();
		if (state == null || state.IsEventOver)
		{
			return false;
		}
		return SVTime.CurrentUnix() >= context.EndTimestamp;
	}

	protected void ThrowInvalidTriggerError(Type state, string trigger)
	{
		throw new InvalidOperationException("Invalid trigger " + trigger + " in state " + (state != null ? state.Name : "null") + " of event " + (this.Context != null ? this.Context.ID : "null"));
	}

	/// <summary>
	/// A quest belongs to the event when it is its intro or end quest or one of its bonus
	/// quests.
	/// </summary>
	public static bool IsValidQuest(IEventTypeV2Context context, string questId)
	{
		if (context == null || context.ProtoEventV2 == null || string.IsNullOrEmpty(questId))
		{
			return false;
		}
		ProtoEventV2 proto = context.ProtoEventV2;
		if (questId == proto.introFTUEQuestId || questId == proto.endFTUEQuestId)
		{
			return true;
		}
		if (proto.bonusQuests != null)
		{
			foreach (ProtoEventV2BonusQuest bonusQuest in proto.bonusQuests)
			{
				if (bonusQuest != null && bonusQuest.questId == questId)
				{
					return true;
				}
			}
		}
		return false;
	}
}
