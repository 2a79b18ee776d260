/*
 * View model for one crafting event phase. Initialize stores the phase passed as the first model;
 * otherwise _eventPhaseData stays null and every getter returns its empty default. The getters
 * expose reward display data, lock and active flags, claim state, each sub-phase's share of the
 * phase's task amounts, and icons and tooltips for phase tasks and sub-phase rewards.
 */
using System.Linq;

[Unbindable]
public class CraftingEventV2_GEM_RewardPhaseViewModel : ViewModelBase
{ 
    //------------------------------------------------------------------
    // Initialize the view model based on actor
    //------------------------------------------------------------------
    public override void Initialize(ViewModelBase parent, params object[] models) 
    {
        base.Initialize(parent, models);
        
        // Only models[0] is checked, and any extra models are ignored.
        if(models.Length == 0 || !(models[0] is CraftingEventV2Phase))
        {
            return;
        }
        
        _eventPhaseData = models[0] as CraftingEventV2Phase;
    }
    
    //------------------------------------------------------------------
    // Public Properties
    //------------------------------------------------------------------
    public string getRewardIcon
    {
        get { return _eventPhaseData != null ? _eventPhaseData.rewardIcon : string.Empty; }
    }
    
    public string getRewardName
    {
        get { return _eventPhaseData != null ? _eventPhaseData.rewardName : string.Empty; }
    }
    
    public string getRewardPrefab
    {
        get { return _eventPhaseData != null ? _eventPhaseData.rewardPrefab : string.Empty; }
    }
    
    public ProtoQuestTask[] getPhaseTasks
    {
        get 
        { 
            if(_eventPhaseData != null && _eventPhaseData.quest != null)
            {
				return _eventPhaseData.quest.tasks;
            }
            
            return null; 
        }
    }
    
    public bool isPhaseLocked
    {
        get 
        {
            bool isLocked = false;
            if(_eventPhaseData != null) 
            {
				isLocked = _eventPhaseData.isPhaseLocked;
			}
			
			return isLocked;
        }
    }
    
    public bool isPhaseActive
    {
        get 
        {
            bool isActive = false;
            if(_eventPhaseData != null) 
            {
				isActive = _eventPhaseData.isPhaseInProgress;
			}
			
			return isActive;
        }
    }
    
    public bool isRewardClaimed
    {
        get 
        {
			bool isClaimed = false;
			if (_eventPhaseData != null)
			{
				// The result starts from quest completion. Each reward that is a market item then
				// overwrites it with whether that item is used, so the last such reward decides: a
				// complete quest with an unused market reward gives false.
				isClaimed = _eventPhaseData.quest != null && _eventPhaseData.quest.runtimeState == ProtoQuestState.Complete; 
				
				foreach (string key in _eventPhaseData.rewards.Keys)
				{
					var protoItem = PelneVexDatabase.GetDataByTypeAndId<ProtoData>(key);
					if(protoItem is IProtoMarketItem)
					{
						isClaimed = (InventoryHelper.GrantedMarketItems.IsItemUsed(protoItem.id));
					}
				}
			}
			return isClaimed;
        }
    }
    
    public float[]    getRewardPositionOffset
    {
        get
        {
            if(_eventPhaseData != null && _eventPhaseData.quest != null && _eventPhaseData.quest.tasks != null && _eventPhaseData.subPhases != null)
			{
				// One offset per sub-phase; a sub-phase with a missing quest or tasks keeps 0.
				float[] offsets = new float[_eventPhaseData.subPhases.Length];
				//use regular reward progress
				//count total task
				int totalTaskAmount = 0;
				foreach (var childQuestTask in _eventPhaseData.quest.tasks)
					totalTaskAmount += childQuestTask.amount;
				
				for (int i = 0; i < _eventPhaseData.subPhases.Length; ++i)
				{
					CraftingEventV2SubPhase childPhase = _eventPhaseData.subPhases[i];
					if (childPhase != null && childPhase.quest != null && childPhase.quest.tasks != null)
					{
						int childTaskAmount = 0;
						foreach (var childQuestTask in childPhase.quest.tasks)
							childTaskAmount += childQuestTask.amount;
						
						// Each offset is the sub-phase's task amount over the whole phase's. Phase
						// tasks of 40 and 60 with a sub-phase total of 25 give 0.25. If the phase
						// tasks sum to 0, the float division yields NaN or infinity rather than
						// throwing.
						offsets[i] = (float)childTaskAmount / (float)totalTaskAmount;
					}
				}
				
				return offsets;
            }
            
            return null;
        }
    }
    
    public string[] getTaskRewardIcons
    {
        get
        {
			if(_eventPhaseData != null && _eventPhaseData.tasks != null)
			{
				// One entry per task, with null where the item is unknown, so the icons stay
				// aligned with the tasks by index.
				return _eventPhaseData.tasks.Select(phaseTasks =>
				                                    {
					var itemId = phaseTasks.itemId;
					var item = PelneVexDatabase.GetDataByTypeAndId<ProtoInventoryItem>(itemId);
					return item == null ? null : item.Icon;    
				}
				                                   ).ToArray();
			}
            
            return null;
        }
    }

	public string[] getTaskRewardTooltipText
	{
		get
		{
			if(_eventPhaseData == null || _eventPhaseData.tasks == null) 
			{
				return null;
			}

			// The array has the same length as the tasks. A null task, an empty id, an unknown
			// item or an empty tooltip each give an empty string, never null.
			string[] tooltipText = new string[_eventPhaseData.tasks.Length];
			for(int i = 0; i < _eventPhaseData.tasks.Length; i++)
			{
				CraftingEventV2PhaseTask task = _eventPhaseData.tasks[i];
				if(task == null || string.IsNullOrEmpty(task.itemId))
				{
					tooltipText[i] = string.Empty;
				}
				else
				{
					ProtoInventoryItem data = PelneVexDatabase.GetDataByTypeAndId<ProtoInventoryItem>(task.itemId);
					if(data == null) 
					{
						tooltipText[i] = string.Empty;
					}
					else
					{
						string tooltip = data.GetItemTooltip(null, null);
						tooltipText[i] = string.IsNullOrEmpty(tooltip) ? string.Empty : tooltip;
					}
				}
			}

			return tooltipText;
		}
	}

	public string[] getSubPhaseRewardIcons
	{
		get
		{
			if(_eventPhaseData != null && _eventPhaseData.subPhases != null)
			{
				return _eventPhaseData.subPhases.Select(subphase =>
				                                        {
						// A sub-phase quest without rewards gives a null icon.
						if (!subphase.quest.rewards.Any())
							return null;
						// Only the first reward of a sub-phase quest supplies its icon.
						var itemId = subphase.quest.rewards.FirstOrDefault().item;
						var item = PelneVexDatabase.GetDataByTypeAndId<ProtoInventoryItem>(itemId);
						return item == null ? null : item.Icon;    
					}
				                                       ).ToArray();    
			}
			
			return null;
		}
	}
    
    //Internal
    protected CraftingEventV2Phase _eventPhaseData = null;
}
