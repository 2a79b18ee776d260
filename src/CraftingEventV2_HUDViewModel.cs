/*
 * Feeds the HUD for a crafting event's current phase: progress toward the phase total, reward
 * icons, and per-sub-phase arrays for marker positions, icons and reward state. The per-sub-phase
 * arrays are built in subPhases order, so index i in each refers to the same sub-phase. Quest
 * notifications for this event and state transitions of this event's own context both call
 * UpdateProperties to re-notify the derived values. CollectSubPhaseRewards grants finished rewards
 * and then re-notifies only the reward-state values.
 */
using System.Linq;

[Unbindable]
public class CraftingEventV2_HUDViewModel : EventV2_HUDViewModel<CraftingEventV2Manager.EventContext>
{
	public CraftingEventV2Phase currentPhase 
	{
		get 
		{ 
			return _eventContext != null ? _eventContext.CurrentPhase : null; 
		}
	}
	
	public int currentPhaseIndex
	{
		get
		{
			if (_eventContext != null)
				return _eventContext.PhaseIndex;

			return 0;
		}
	}

	public float getPhaseProgress 
	{ 
		get
		{
			if(currentPhase != null)
			{
				float progress = 0f;
				foreach (var task in currentPhase.tasks)
				{
					progress += task.progress;
				}
				// Summed task progress over summed task amounts. Tasks with progress 5 and 10
				// against amounts 10 and 20 give 15/30 = 0.5.
				return progress / (float)getPhaseRequirement;
			}
			return 0f;
		} 
	}
	
	public int getPhaseRequirement
	{
		get
		{
			if (currentPhase == null)
				return -1;

			int numRequirement = 0;
			foreach (var task in currentPhase.tasks)
			{
				numRequirement += task.amount;
			}
			return numRequirement;
		}
	}
	
	public string getEndPhaseRewardIcon
	{
		get
		{
			// Unlike getPhaseRewardIcon, this getter never returns null.
			if (currentPhase != null && currentPhase.rewardIcon != null)
			{
				return currentPhase.rewardIcon;
			}
			return string.Empty;
		}
	}

	public string getPhaseRewardIcon
	{
		get
		{
			if (currentPhase != null)
			{
				return currentPhase.rewardIcon;
			}
			return string.Empty;
		}
	}

	public int getNumSubPhases
	{
		get
		{
			if (currentPhase != null && currentPhase.subPhases != null)
			{
				return currentPhase.subPhases.Length;
			}
			
			return 0;
		}
	}

	public bool[] getVisibleSubPhaseRewards
	{
		get
		{
			if (currentPhase != null && currentPhase.subPhases != null)
			{
				// True for each sub-phase whose reward has not been granted yet.
				return currentPhase.subPhases.Select(subphase => !subphase.IsRewardGranted)
					.ToArray();
			}
			
			return null;
		}
	}

	public float[] getRewardPositionOffset
	{
		get
		{
			if (currentPhase != null && currentPhase.quest != null && currentPhase.quest.tasks != null && currentPhase.subPhases != null)
			{
				// Entries for sub-phases that are skipped below stay at 0.
				float[] positions = new float[currentPhase.subPhases.Length];

				int currentPhaseNumRequirement = 0;
				foreach (var task in currentPhase.quest.tasks)
				{
					currentPhaseNumRequirement += task.amount;
				}
	
				for (int i = 0; i < currentPhase.subPhases.Length; ++i)
				{
					var subPhase = currentPhase.subPhases[i];

					if (subPhase == null || subPhase.quest == null || subPhase.quest.tasks == null)
					{
						continue;
					}
						
					int subPhaseNumRequirement = 0;
					foreach (var task in subPhase.quest.tasks)
					{
						subPhaseNumRequirement += task.amount;
					}
					// The offset is the sub-phase's own requirement as a fraction of the phase
					// quest's total. Sub-phase amounts of 10 and 15 against a phase total of 100
					// give 0.25.
					positions[i] = ((float)subPhaseNumRequirement) / ((float)currentPhaseNumRequirement); 		
				}
				
				return positions;
			}
			
			return null;
		}
	}

	public string[] getSubPhaseRewardIcons
	{
		get
		{
			if (currentPhase != null && currentPhase.subPhases != null)
			{
				return currentPhase.subPhases.Select(subphase =>
				{
					// Uses only the first reward of each sub-phase quest; no reward or an unknown
					// item id yields a null icon.
					if (!subphase.quest.rewards.Any())
						return null;
					string rewardId = subphase.quest.rewards.FirstOrDefault().item;
					var itemDef = PelneVexDatabase.GetDataByTypeAndId<ProtoInventoryItem>(rewardId);
					return itemDef == null ? null : itemDef.Icon;
				}).ToArray();
			}
			
			return null;
		}
	}

	public bool[] hasCollectableSubPhaseRewardsArray
	{
		get
		{
			if (currentPhase != null && currentPhase.subPhases != null)
			{
				// True only where a sub-phase is finished but its reward is still ungranted. This
				// is the same test that hasCollectableSubPhaseRewards and CollectSubPhaseRewards
				// use.
				return currentPhase.subPhases.Select(subphase => subphase.IsFinished && !subphase.IsRewardGranted)
					.ToArray();
			}

			return null;
		}
	}

	public bool hasCollectableSubPhaseRewards
	{
		get
		{
			if (currentPhase != null && currentPhase.subPhases != null)
			{
				foreach (var subphase in currentPhase.subPhases)
				{
					if (subphase.IsFinished && !subphase.IsRewardGranted)
					{
						return true;
					}
				}
			}
			return false;
		}
	}

	public void CollectSubPhaseRewards()
	{
		if (currentPhase != null)
		{
			bool subphaseRewardCollected = false;
			foreach (var subphase in currentPhase.subPhases)
			{
				if (subphase.IsFinished && !subphase.IsRewardGranted)
				{
					subphase.GrantReward();
					subphaseRewardCollected = true;
				}
			}
			
			// No change notices are sent when nothing was granted.
			if (subphaseRewardCollected)
			{
				NotifyPropertyChanged("hasCollectableSubPhaseRewards");
				NotifyPropertyChanged("hasCollectableSubPhaseRewardsArray");
				NotifyPropertyChanged("getSubPhaseRewardIcons");
				NotifyPropertyChanged("getVisibleSubPhaseRewards");
			}
		}
	}
	
	public override void Initialize(ViewModelBase parent, params object[] models)
	{
		base.Initialize(parent, models);
		
		// Subscribes only when the single model is a string. Otherwise no quest updates reach this
		// view model.
		if (models.Length != 1 || !(models[0] is string))
			return;

		TormeVexNotifications.QuestEvent += OnQuestEvent;
	}

	public override void OnDestroy()
	{
		base.OnDestroy();
		
		TormeVexNotifications.QuestEvent -= OnQuestEvent;
	}

	protected override void OnEventTransition(IEventTypeV2Context context, EventV2StateBase newState)
	{
		base.OnEventTransition(context, newState);

		// Transitions of other events' contexts are ignored.
		if (context == _eventContext)
		{
			UpdateProperties();
		}
	}

	private void OnQuestEvent(string questId, SVQuestEventType questEventType)
	{
		if (!CraftingEventV2Manager.IsValidQuest(_eventContext, questId))
			return;

		UpdateProperties();
	}
	
	private void UpdateProperties()
	{
		NotifyPropertyChanged("getPhaseRewardIcon");
		NotifyPropertyChanged("getPhaseProgress");
		NotifyPropertyChanged("getRewardPositionOffset");
		NotifyPropertyChanged("getSubPhaseRewardIcons");
		NotifyPropertyChanged("getVisibleSubPhaseRewards");
		NotifyPropertyChanged("hasCollectableSubPhaseRewards");
		NotifyPropertyChanged("hasCollectableSubPhaseRewardsArray");
	}
}
