/*
 * Scores candidate tasks for a dynamic quest, so that tasks matching the player's current state
 * get larger weights. AdjustInitialWeightForTask starts from the source weight and adds bonuses in
 * a fixed chain, using the state snapshot, the live level manager and series settings.
 * ReadjustWeightForTask restarts from the source weight, which drops those bonuses, and sets the
 * weight to 1 when the task shares a category with the last chosen task.
 */
using System.Collections.Generic;

using UnityEngine;

public class DQTaskWeightCalculator {
	private DynamicGameStateSnapshot _gameStateSnapshot;
	private ProtoDynamicQuestSeries _seriesData;

  public DQTaskWeightCalculator(DynamicGameStateSnapshot snapshot, 
      ProtoDynamicQuestSeries seriesData) {
		_gameStateSnapshot = snapshot;
    _seriesData = seriesData;
  }

  public int AdjustInitialWeightForTask(ProtoDynamicQuestTaskSource taskSource, 
      ProtoDynamicQuestTask taskData) {
		// Every step only adds or keeps the weight, so the initial weight is never below the
		// source weight.
		var weight = taskSource.weight;
		weight = AdjustWeightForOrderboard(taskData, weight);
		weight = AdjustWeightForQuests(taskData, weight);
		weight = AdjustWeightForCurrentInventory(taskData, weight);
		weight = AdjustWeightForFlagData(taskData, weight);
		weight = AdjustWeightForEngagementData(taskData, weight);
    weight = AdjustWeightForRecentUnlock(taskData, weight);
    
    return weight;
  }
  
	public int ReadjustWeightForTask(ProtoDynamicQuestTaskSource taskSource, 
	    ProtoDynamicQuestTask taskData, List<ProtoQuestTask> chosenTasks, 
	    ProtoQuestTask lastChosenTask, ProtoDynamicQuestTask lastChosenTaskData, int nextIndex) {
		var weight = taskSource.weight;
		weight = AdjustWeightForRecentlyChosenTask(taskData, lastChosenTask, 
		    lastChosenTaskData, weight);
    return weight;
  }
  
	private int AdjustWeightForRecentlyChosenTask(ProtoDynamicQuestTask taskData, ProtoQuestTask recentTask, 
	    ProtoDynamicQuestTask recentTaskData, int weight) {
    // A task in the same category as the last pick drops to weight 1, whatever its source weight.
    if (DynamicQuestHelpers.AreTasksInSameCategory(taskData, recentTaskData)) {
      weight = 1;
    }
    return weight;
	}
	
	private int AdjustWeightForCurrentInventory(ProtoDynamicQuestTask taskData, int weight) {
		// Only ItemUsed tasks qualify. Holding more than 15 of the item adds 8 for the barn and 8
		// for the silo, up to 16 in all.
		if (taskData.type == QuestTaskType.ItemUsed) {
			if (_gameStateSnapshot.TopBarnItems.ContainsKey(taskData.param) 
			    && _gameStateSnapshot.TopBarnItems[taskData.param] > 15) {
				weight += 8;
			}
			if (_gameStateSnapshot.TopSiloItems.ContainsKey(taskData.param) 
			    && _gameStateSnapshot.TopSiloItems[taskData.param] > 15) {
				weight += 8;
			}
		}
		return weight;
	}

	private int AdjustWeightForOrderboard(ProtoDynamicQuestTask taskData, int weight) {
		if (taskData.paramLocClass == ParamLocClass.ProtoInventoryItem) {
			if (_gameStateSnapshot.CurrentOrderItems.ContainsKey(taskData.param)) {
				weight += 1;
			}
			if (_gameStateSnapshot.CurrentOrderItemDeficits.ContainsKey(taskData.param)) {
				// Deficits add their full value, so an ordered item with a deficit of 5 gains 1 +
				// 5 = 6.
				weight += _gameStateSnapshot.CurrentOrderItemDeficits[taskData.param];
			}
		}
		return weight;
	}
	
	private int AdjustWeightForQuests(ProtoDynamicQuestTask taskData, int weight) {
    if (_gameStateSnapshot.CurrentIncompleteQuestTaskList.Count > 0) {
      // The sorted list's first entry is treated as easiest and gives +1, and its last as hardest
      // and gives +2. With a single entry both match, so a matching task gains 3.
      var easiestTask = _gameStateSnapshot.TasksSortedByNumIncompleteActions[0];
      if (taskData.param == easiestTask.param) {
        weight += 1;
      }
      var hardestTask = _gameStateSnapshot.TasksSortedByNumIncompleteActions[
          _gameStateSnapshot.TasksSortedByNumIncompleteActions.Count - 1];
      if (taskData.param == hardestTask.param) {
        weight += 2;
      }
    }
		return weight;
	}
  
	private int AdjustWeightForRecentUnlock(ProtoDynamicQuestTask taskData, int weight) {
    // Both conditions must hold: every set param is usable now, and its unlock level is within the
    // buffer of the player's level.
    if (IsTaskImmediatelyDoable(taskData)
        && IsTaskConsideredRecentlyUnlocked(taskData)) {
      weight += 3;
    }
		return weight;
	}

  private int AdjustWeightForEngagementData(ProtoDynamicQuestTask taskData, 
      int weight) {
		// Each low-activity area adds 1 to tasks of its class: crops below 15 actions a day, and
		// mills and crafting below 10.
		if (taskData.paramLocClass == ParamLocClass.ProtoCrop 
		    && _gameStateSnapshot.AvgCropActionsPerDay 
		    < 15) {
			weight += 1;
		}
		if (taskData.paramLocClass == ParamLocClass.ProtoMillGroup  
		    && _gameStateSnapshot.AvgMillActionsPerDay 
		    < 10) {
			weight += 1;
		}
		if (taskData.paramLocClass == ParamLocClass.ProtoWorkshopGroup 
		    && _gameStateSnapshot.AvgCraftActionsPerDay 
		    < 10) {
			weight += 1;
		}
		
    return weight;
	}

  private int AdjustWeightForFlagData(ProtoDynamicQuestTask taskData, 
      int weight) {
		return weight;
	}

  private bool IsTaskImmediatelyDoable(ProtoDynamicQuestTask taskData) {
    var result = false;
    if (SVLevelManager.Instance != null) {
      var paramUsable = true;
      // An empty param counts as usable, and with no level manager the task is not doable.
      if (!string.IsNullOrEmpty(taskData.param)) {
        paramUsable = DynamicQuestHelpers.IsParamUseable(taskData.param, taskData.paramLocClass);
      }
      var param2Usable = true;
      if (!string.IsNullOrEmpty(taskData.param2)) {
        param2Usable = DynamicQuestHelpers.IsParamUseable(taskData.param2, taskData.param2LocClass);
      }
      result = paramUsable && param2Usable;
    }
    return result;
  }
  
  private bool IsTaskConsideredRecentlyUnlocked(ProtoDynamicQuestTask taskData) {
    var result = false;
    if (SVLevelManager.Instance != null) {
      var playerLevel = SVLevelManager.Instance.Level;
      // The content level is the higher unlock level of the two params, or 0 when both are empty.
      var contentLevel = 0;
      if (!string.IsNullOrEmpty(taskData.param)) {
        contentLevel = Mathf.Max(contentLevel, DynamicQuestHelpers.GetParamLevelUnlock(taskData.param, taskData.paramLocClass));
      }
      if (!string.IsNullOrEmpty(taskData.param2)) {
        contentLevel = Mathf.Max(contentLevel, DynamicQuestHelpers.GetParamLevelUnlock(taskData.param2, taskData.param2LocClass));
      }
      
      // A negative setting is treated as 0.
      var levelBuffer = Mathf.Max((int)PelneVexDatabase.GetSetting(_seriesData.recentContentLevelRangeSettingId), 0);
      if (levelBuffer < 0) {
        levelBuffer = 0;
      }
      // Example: content level 5 with a buffer of 2 counts as recent for a player at level 7, but
      // not at level 8.
      result = (contentLevel + levelBuffer >= playerLevel);
    }
    return result;
  }
}
