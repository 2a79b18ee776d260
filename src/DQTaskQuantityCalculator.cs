/*
 * Works out how many units a generated quest task asks for. GetAmountForTask runs a fixed chain of
 * steps: a base amount, the task's multiplier, the series difficulty multiplier, an adjustment for
 * what the player can currently produce, and then a cap and a time clamp. The result is never
 * below 1. The capability steps read live world entities, workshop instances, ruin state and
 * currency counts, and several add random increments, so the same inputs can give different
 * amounts. The static clamp helpers are public, so other code can fit an amount to a time budget
 * or estimate workshop time without an instance.
 */
using System.Collections.Generic;
using UnityEngine;

public class DQTaskQuantityCalculator {
	/// <summary>
	/// Read only by the order board step; the other capability steps query live game objects
	/// instead.
	/// </summary>
	private DynamicGameStateSnapshot _gameStateSnapshot;
	/// <summary>
	/// Supplies the session target, the time limit, the difficulty tuning prefix and the crop and
	/// ruin tuning values.
	/// </summary>
	private ProtoDynamicQuestSeries _seriesData;

  public DQTaskQuantityCalculator(DynamicGameStateSnapshot snapshot, 
      ProtoDynamicQuestSeries seriesData) {
		_gameStateSnapshot = snapshot;
    _seriesData = seriesData;
  }

  public int GetAmountForTask(ProtoQuestTask task, ProtoDynamicQuestTask taskData, 
      ProtoQuest quest) {
		// Each step works on the previous step's output, so order matters: the difficulty
		// multiplier scales the already multiplied base, and the cap and time clamp act last on
		// whatever capability added. Example: base 5 with multiplier 1.5 gives 7, and difficulty
		// 0.8 then gives floor(5.6) = 5.
		int amount = GetStartingAmount(taskData);
		amount = ApplyMultiplier(taskData, amount);
    
    amount = ApplySeriesDifficultyMultiplier(task, taskData, amount);

		amount = AdjustAmountForCapability(task, taskData, amount);

		amount = AdjustForCap(task, taskData, amount);
		// The time clamps can return 0, for instance when one unit takes longer than the whole
		// budget, so this Max keeps every task at one unit or more.
		return Mathf.Max(amount, 1);
  }
  
  private int GetStartingAmount(ProtoDynamicQuestTask taskData) {
    var amount = taskData.amountBaseExpression.EvaluateOrDefault(1);
    return amount;
  }
  
  private int ApplyMultiplier(ProtoDynamicQuestTask taskData, int amount) {
    var mult = taskData.amountMultiplierExpression.EvaluateOrDefault(1f);
    // Flooring lets a multiplier below 1 take a small amount to 0, for example 1 * 0.5; later
    // steps then start from 0 until the final Max.
    return Mathf.FloorToInt(amount * mult);
  }

	private int AdjustAmountForCapability(ProtoQuestTask task, ProtoDynamicQuestTask taskData, int amount) {
		// Task type is tested before param class, so MarketSell and ItemUsed tasks never reach the
		// crop, item, mill or ruin branches whatever their param is. Tasks that match no branch
		// keep their amount.
		if (task.type == QuestTaskType.MarketSell) {
			amount = AdjustAmountForOrderboardCapability(task, taskData, amount);
		} else if (task.type == QuestTaskType.ItemUsed) {
			amount = AdjustAmountForInventoryAmount(task, taskData, amount);
		} else if (taskData.paramLocClass == ParamLocClass.ProtoCrop) {
			// The crop record is passed on so the crop step can count stock by its loot item
			// rather than by the crop id.
			amount = AdjustAmountForCropCapability(task, taskData, PelneVexDatabase.GetDataByTypeAndId<ProtoCrop>(taskData.param), amount);
		} else if (taskData.paramLocClass == ParamLocClass.ProtoInventoryItem) {
      var itemData = PelneVexDatabase.GetDataByTypeAndId<ProtoInventoryItem>(taskData.param);
      if (itemData != null) {
        amount = AdjustAmountForInventoryItemCapability(task, taskData, itemData, amount);
      }
    } else if (taskData.paramLocClass == ParamLocClass.ProtoMillGroup) {
		  // Here the param itself is the mill group name, so no record lookup is needed.
		  amount = AdjustAmountForMillCapability(task, taskData, taskData.param, amount);
		} else if (taskData.paramLocClass == ParamLocClass.ProtoRuin) {
      var ruinData = PelneVexDatabase.GetDataByTypeAndId<ProtoRuin>(taskData.param);
      // Passing no hero list makes the ruin step apply its exploration bonus and session target.
      amount = AdjustAmountForRuinCapability(task, taskData, ruinData, null, amount);
    }

    return amount;
	}
  
  private int AdjustAmountForOrderboardCapability(ProtoQuestTask task, ProtoDynamicQuestTask taskData, 
      int amount) {
    // Only the leading run of completable orders counts, so a completable order after a blocked
    // one is ignored.
    var higherOrders = _gameStateSnapshot.OrdersSortedByNumItemAmountsRemaining;
    var numHigherOrders = 0;
    if (higherOrders != null) {
      foreach (var order in higherOrders) {
        if (! order.CanComplete()) {
          // This means we've hit the level where the player is not able to fulfill the order, so don't include this one.
          break;
        }
        numHigherOrders++;
      }
    }
    
    if (numHigherOrders > 0) {
      // Integer Random.Range excludes the max, so three completable orders add 0, 1 or 2, and a
      // single one adds nothing.
      amount += Random.Range(0, numHigherOrders);
    }

    return amount;
  }
  
  private int AdjustAmountForInventoryAmount(ProtoQuestTask task, ProtoDynamicQuestTask taskData, 
      int amount) {
    // Nothing more said by design at this time, it's fine to have the player use the same item repeatedly.
    return amount;
  }
  
  private int AdjustAmountForInventoryItemCapability(ProtoQuestTask task, ProtoDynamicQuestTask taskData, 
        ProtoInventoryItem item, int amount) {
    // Crop items take the crop path directly; for other items, the first location that is a
    // workshop, mill or ruin decides the adjustment.
    if (item.IsCrop()) {
      amount = AdjustAmountForCropCapability(task, taskData, item, amount);
    } else {
      // Locations come in a fixed order (workshop sources, then expansions, then the mill), so an
      // item with a workshop source never reaches the mill or ruin branch. Null entries and land
      // expansions are passed over, and if nothing matches the amount is unchanged.
      var locationData = GetItemLocationsAsData(item);
      foreach (var location in locationData) {
        if (location != null) {
          if (location is ProtoWorkshop) {
            amount = AdjustAmountForWorkshopCapability(task, taskData, item, location as ProtoWorkshop, amount);
            break;
          } else if (location is ProtoMill) {
            amount = AdjustAmountForMillCapability(task, taskData, (location as ProtoMill).groupName, amount);
            break;
          } else if (location is ProtoRuin) {
            // The hero list comes from param2. An empty param2 still splits into one empty entry,
            // so the ruin step then leaves the amount as it is.
            amount = AdjustAmountForRuinCapability(task, taskData, location as ProtoRuin, 
                taskData.param2.Split(','), amount);
            break;
          }
        }
      }
    }
    return amount;
  }
  
  private int AdjustAmountForMillCapability(ProtoQuestTask task, ProtoDynamicQuestTask taskData, string millGroup,
      int amount) {
		// Counts the mills of the group that exist in the world now, so building more mills raises
		// the target.
		HashSet<GameObject> mills = SVEntitiesManager.GetWorldEntitiesByGroupName(millGroup);
		
    int targetCount = GetTargetNumSessions();
    var targetAmount = mills.Count * targetCount;
    
    // Integer Random.Range excludes the max, and the amount is only raised when mills times
    // sessions is above it. With 2 mills and 3 sessions an amount of 4 becomes 4 or 5, and an
    // amount of 10 stays 10.
    if (amount < targetAmount) {
      amount = Random.Range(amount, targetAmount);
    }
    return amount;
  }
  
  private int AdjustAmountForWorkshopCapability(ProtoQuestTask task, ProtoDynamicQuestTask taskData, 
      ProtoInventoryItem item, ProtoWorkshop workshop, int amount) {
    
    // Without a live workshop instance, the amount drops to 1 in the else branch below.
    var workshopHUD = WorkshopCollect.GetInstanceById(workshop.id);
    if (workshopHUD != null) {
      // For each purchase cost, the ratio is the cost divided by what the player holds of that
      // currency, or 0 when they hold none. Any zero ratio makes the minimum 0, which skips the
      // bump below.
      float[] heavyRatios = new float[item.purchaseCosts.Length];
      int[] resources = new int[item.purchaseCosts.Length];
      for (int iCost = 0; iCost < item.purchaseCosts.Length; iCost++) {
        var cost = item.purchaseCosts[iCost];
        resources[iCost] = InventoryHelper.Currency.GetCount(cost.Key);
        heavyRatios[iCost] = resources[iCost] > 0 ? ((float)cost.Value) / ((float)resources[iCost]) : 0f;
      }
      float bestRatio = Mathf.Min(heavyRatios);
      if (bestRatio >= 1.0f) {
        // Example: a cost of 10 with 5 held gives ratio 2, so an amount of 3 becomes
        // Random.Range(3, 5), that is 3 or 4.
        amount = Random.Range(amount, Mathf.RoundToInt(amount + bestRatio));
      } 
      
      // Example: workshop level 1 gives 3 queues. With 60 seconds per craft and 240 from scratch,
      // 3 * 60 / 180 = 1 in integer math, so only 1 queue counts toward the target.
      var level = workshopHUD.GetLevel() + 2;
      
      var numQueues = level;
      var numCrafts = level * item.creationTimeSeconds;
      var numWorkshopSeconds = item.creationTimeFromScratchSeconds - item.creationTimeSeconds;
      // When the from-scratch time is not longer than the craft time, no throughput cap is applied
      // and all level-based queues count.
      if (numWorkshopSeconds > 0) {
        var capByWorkshoping = (numCrafts / numWorkshopSeconds);
        numQueues = Mathf.Min(numQueues, capByWorkshoping);
      }
      
      var targetSessions = GetTargetNumSessions();
      var targetAmount = numQueues * targetSessions;
      // Raised toward queues times sessions with the max excluded, and never lowered.
      if (amount < targetAmount) {
        amount = Random.Range(amount, targetAmount);
      }
      
      var numCompletedCrafts = 0;
      // Finished jobs whose reward is this item are already made, so each one can add to the
      // amount; with n of them, the increase is 0 to n - 1.
      var inProgressJobs = workshopHUD.GetCurrentFinishedJobs();
      foreach (var inProgressJob in inProgressJobs) {
        if (inProgressJob.RewardName == item.id) {
          numCompletedCrafts++;
        }
      }
      if (numCompletedCrafts > 0) {
        amount += Random.Range(0, numCompletedCrafts);
      }
    } else {
      amount = 1;
    }
    return amount;
  }

  private int AdjustAmountForRuinCapability(ProtoQuestTask task, ProtoDynamicQuestTask taskData, 
      ProtoRuin ruin, string[] heroes, int amount) {
		// If no heroes are sent into the ruin quest, make sure it goes well.
    if (heroes == null || heroes.Length == 0) {
      // Ruin state comes from the live hero manager rather than from the snapshot.
      RuinBehavior ruinBehavior = HeroManager.Instance.GetRuin(ruin.id);
      if (ruinBehavior.IsExploring) {
        var baseProbability = _seriesData.dqTaskQuantityConfig.baseRuinAddChance;
        // Fewer seconds left than the low threshold selects the low chance, more than the high
        // threshold selects the high chance, and anything in between keeps the base chance. A
        // Random.value below that chance adds one unit.
        if (ruinBehavior.SecondsRemainingForExploration < _seriesData.dqTaskQuantityConfig.lowRuinAddSeconds) {
          baseProbability = _seriesData.dqTaskQuantityConfig.lowRuinAddChance;
        }
        else if (ruinBehavior.SecondsRemainingForExploration > _seriesData.dqTaskQuantityConfig.highRuinAddSeconds) {
          baseProbability = _seriesData.dqTaskQuantityConfig.highRuinAddChance;
        }
        if (Random.value < baseProbability) {
          amount++;
        }
      }
      // Example: with 3 target sessions, an amount of 1 becomes 1 or 2, and an amount of 3 or more
      // stays as it is.
      var targetCount = GetTargetNumSessions();
      if (amount < targetCount) {
        amount = Random.Range(amount, targetCount);
      }
    }
    return amount;
  }
  
  private int AdjustAmountForCropCapability(ProtoQuestTask task, ProtoDynamicQuestTask taskData, 
      ProtoData crop, int amount) {
    // The plot count is every crop-group entity in the world; it serves both as the planting width
    // and as the cap on each round.
    var plotsStarted = GetNumPlotsForPlanting();
    
    var targetNumSessions = GetTargetNumSessions();
    var cropTaskCap = _seriesData.dqTaskQuantityConfig.cropTaskCapExpression.EvaluateOrDefault(1);
    
    var cropIdUse = crop.id;
    if (crop is ProtoCrop) {
      cropIdUse = (crop as ProtoCrop).lootItem;
    }
		// For a crop record, stock is counted by its loot item; for an inventory item, by its own
		// id.
		var amountInStock = InventoryHelper.Currency.GetCount(cropIdUse);
    
    if (task.type == QuestTaskType.CropCompletedEvent) {
      // Completion tasks get one fewer round of capacity than the session target.
      targetNumSessions = targetNumSessions - 1;
    }
    
    // Start with the way we plant it
		var roundsCapacity = 0;
		// Example: 2 in stock, 6 plots and 3 rounds give 2 + 4 + 6 = 12. A crop cap of 10 then
		// makes 10 the ceiling, and an amount of 4 becomes a value from 4 to 9.
		var roundPotential = Mathf.Min(amountInStock, plotsStarted);
		for (int iRound = 0; iRound < targetNumSessions; iRound++) {
			roundsCapacity += roundPotential;
			// Mimic how the player plants crops, multiplied amounts.
			roundPotential = Mathf.Min(roundPotential * 2, plotsStarted);
		}
    
    var bestOptionForPlayer = Mathf.Min(roundsCapacity, cropTaskCap);
    
    // The amount is only raised when the capacity is above it, so it never decreases here.
    if (amount < bestOptionForPlayer) {
      amount = Random.Range(amount, bestOptionForPlayer);
    }
    return amount;
  }

	public static List<ProtoData> GetItemLocationsAsData(ProtoInventoryItem item) {
		// The order is fixed: up to three workshop sources, then two expansions, then the mill.
		// The amount step acts on the first usable entry, so this order decides which production
		// path wins.
		List<ProtoData> locationDataStack = new List<ProtoData>(0);
		if (item.source1 != null && item.source1.Length > 0) {
			locationDataStack.Add(PelneVexDatabase.GetDataByTypeAndId<ProtoWorkshop>(
				DynamicQuestHelpers.GetProtoDataIdFromParam(item.source1, ParamLocClass.ProtoWorkshopGroup)));
		}
		if (item.source2 != null && item.source2.Length > 0) {
			locationDataStack.Add(PelneVexDatabase.GetDataByTypeAndId<ProtoWorkshop>(
				DynamicQuestHelpers.GetProtoDataIdFromParam(item.source2, ParamLocClass.ProtoWorkshopGroup)));
		}
		if (item.source3 != null && item.source3.Length > 0) {
			locationDataStack.Add(PelneVexDatabase.GetDataByTypeAndId<ProtoWorkshop>(
				DynamicQuestHelpers.GetProtoDataIdFromParam(item.source3, ParamLocClass.ProtoWorkshopGroup)));
		}
		if (item.expansion1 != null && item.expansion1.Length > 0) {
			// An expansion id is tried as a ruin first, and only then as a land expansion.
			ProtoData locationData = PelneVexDatabase.GetDataByTypeAndId<ProtoRuin>(item.expansion1);
      if (locationData == null) {
				locationData = PelneVexDatabase.GetDataByTypeAndId<ProtoLandExpansion>(item.expansion1);
      }
			locationDataStack.Add(locationData);
		}
		if (item.expansion2 != null && item.expansion2.Length > 0) {
			ProtoData locationData = PelneVexDatabase.GetDataByTypeAndId<ProtoRuin>(item.expansion2);
      if (locationData == null) {
				locationData = PelneVexDatabase.GetDataByTypeAndId<ProtoLandExpansion>(item.expansion2);
      }
			locationDataStack.Add(locationData);
		}
		if (item.millSource != null && item.millSource.Length > 0) {
			locationDataStack.Add(PelneVexDatabase.GetDataByTypeAndId<ProtoMill>(
				DynamicQuestHelpers.GetProtoDataIdFromParam(item.millSource, ParamLocClass.ProtoMillGroup)));
		}
		return locationDataStack;
	}
  
  private int ApplySeriesDifficultyMultiplier(ProtoQuestTask task, ProtoDynamicQuestTask taskData, 
      int amount) {
    // The tuning id is the series prefix followed by DifficultyMultiplier. The product is floored,
    // so 7 at 0.8 gives 5.
    var difficultyMult = 1 * GetProtoTuningDifficultyForSeries(_seriesData).expressionValue.EvaluateOrDefault(1f);
    amount = Mathf.FloorToInt(amount * difficultyMult);
    return amount;
  }
  
  public static ProtoTuning GetProtoTuningDifficultyForSeries(ProtoDynamicQuestSeries seriesData) {
    return PelneVexDatabase.GetDataByTypeAndId<ProtoTuning>(seriesData.dynamicTuningPrefix + "DifficultyMultiplier");
  }
  
  private int GetTargetNumSessions() {
    return _seriesData.targetNumSessionsExpression.EvaluateOrDefault(3);
  }
  
	private int AdjustForCap(ProtoQuestTask task, ProtoDynamicQuestTask taskData, int amount) {
    // A cap of 0 or below, including the -1 fallback, means no cap.
    var cap = taskData.amountCapExpression.EvaluateOrDefault(-1);
		if (cap > 0) {
      amount = Mathf.Min(amount, cap);
    }
    var maxTimeSeconds = _seriesData.maxTimeSecondsExpression.EvaluateOrDefault(28800);
    var amountTri = ClampDownTaskToTime(task, taskData, amount, maxTimeSeconds);
    return amountTri;
	}

  public static int ClampDownTaskToTime(ProtoQuestTask task, ProtoDynamicQuestTask taskData, int amount, 
      int targetTimeSeconds) {
    // Amounts of 0 or less become 1, and a single unit is returned without any time check.
    amount = Mathf.Max(amount, 1);
    if (amount == 1) {
      return amount;
    }

    var timePerUnit = DynamicQuestHelpers.GetTimePerTaskUnit(taskData);
		// Items made in a workshop, at a mill or as crops, as well as mill groups and crops, use
		// their own clamps. Anything else, including an item with none of those sources or one not
		// found, falls through to the plain per-unit check.
		switch (taskData.paramLocClass) {
      case ParamLocClass.ProtoInventoryItem:
        var invData = PelneVexDatabase.GetDataByTypeAndId<ProtoInventoryItem>(taskData.param);
        if (invData != null) {
          if (! string.IsNullOrEmpty(invData.source1)) {
            return ClampDownTaskForWorkshop(invData.source1, 
                invData.id, timePerUnit, amount, targetTimeSeconds);
          } else if (! string.IsNullOrEmpty(invData.millSource)) {
            // Units are tied to mills, use mill calculation.
            return ClampDownTaskForMill(invData.millSource, 
                timePerUnit, amount, targetTimeSeconds);
          } else if (invData.IsCrop()) {
            // For a crop-started task, the crop clamp allows one extra planting.
            return ClampDownTaskForCrop(task.type == QuestTaskType.CropStartedEvent, 
                timePerUnit, amount, targetTimeSeconds);
          }
        }
        break;
      case ParamLocClass.ProtoMillGroup:
        // Units are tied to mills, use mill calculation.
        return ClampDownTaskForMill(task.param, 
            timePerUnit, amount, targetTimeSeconds);
      case ParamLocClass.ProtoCrop:
        // Units are tied to crops, use crop calculation.
        return ClampDownTaskForCrop(task.type == QuestTaskType.CropStartedEvent,  
            timePerUnit, amount, targetTimeSeconds);
    }
    // Example: 120 seconds per unit, 300 units and 28800 seconds allowed gives 36000, which is
    // over the limit, so the result is 28800 / 120 = 240 units.
    if (timePerUnit * amount > targetTimeSeconds) {
      return targetTimeSeconds / timePerUnit;
    }
    return amount;
  }
  
  private static int ClampDownTaskForMill(string mill, int timePerUnit, int amount,
      int targetTimeSeconds) {
		HashSet<GameObject> mills = SVEntitiesManager.GetWorldEntitiesByGroupName(mill);

    // With no mills, the per-mill count stays 0, so the time is 0 and the amount is never clamped.
    float numerationPerMill = 0f;
    if (mills.Count > 0) {
      numerationPerMill = ((float)amount) / mills.Count;
    }
    var timeRatio = Mathf.RoundToInt(timePerUnit * numerationPerMill);
    if (timeRatio > targetTimeSeconds) {
      // Example: 4 mills and 40 units at 600 seconds each, with 3600 allowed. Ten per mill takes
      // 6000 seconds, so the result is ceil(3600 / 600 * 4) = 24.
      return Mathf.CeilToInt(((float)targetTimeSeconds) / timePerUnit * mills.Count);
    }
    return amount;
  }
  
  private static int ClampDownTaskForCrop(bool isStarted, int timePerUnit, int amount,
      int targetTimeSeconds) {
    var plotsPerPlanting = GetNumPlotsForPlanting();

    // Plantings needed is the amount divided by the plot count. For a started task, one planting
    // is left out of the timed part and added back in the result.
    float numerationPerPlanting = ((float)amount) / plotsPerPlanting;
    if (isStarted) {
      numerationPerPlanting = numerationPerPlanting - 1;
    }
    var timeRatio = Mathf.RoundToInt(numerationPerPlanting * timePerUnit);
    if (timeRatio > targetTimeSeconds) {
      // Example: 6 plots, 60 units, 1800 seconds per planting and 7200 allowed. Not started, 10
      // plantings take 18000, so floor(4) * 6 = 24. Started, 9 take 16200, so floor(5) * 6 = 30.
      return Mathf.FloorToInt(((float)targetTimeSeconds) / timePerUnit + (isStarted ? 1 : 0)) * plotsPerPlanting;
    }
    return amount;
  }

  public static int ClampDownTaskForWorkshop(ProtoDynamicQuestTask taskData, 
      int amount, int targetTimeSeconds, int queueDivisor) {
    var itemData = PelneVexDatabase.GetDataByTypeAndId<ProtoInventoryItem>(taskData.param);
    if (itemData != null) {
      // The workshop is the item's first source; an item missing from the database leaves the
      // amount unclamped.
      return ClampDownTaskForWorkshop(itemData.source1, taskData.param, 
          DynamicQuestHelpers.GetTimePerTaskUnit(taskData), amount, targetTimeSeconds, queueDivisor);
    }
    return amount;
  }
  
	private static int ClampDownTaskForWorkshop(string workshopId, string itemName, int timePerUnit, 
	    int amount, int targetTimeSeconds, int queueDivisor = 1) {
    var numCompletedCrafts = 0;
    var additionalSecondsPerCraft = 0;
    
    var workshopData = PelneVexDatabase.GetDataByTypeAndId<ProtoWorkshop>(DynamicQuestHelpers.GetProtoDataIdFromParam(workshopId, ParamLocClass.ProtoWorkshopGroup));
    var workshopHUD = WorkshopCollect.GetInstanceById(workshopData.id);
    if (workshopHUD != null) {
      // The wait is the seconds until every current job is done, never negative, divided by
      // queueDivisor in integer math; it is added once to the quest time.
      additionalSecondsPerCraft = Mathf.Max((int) SVTime.SecondsUntil(workshopHUD.GetTimestampForAllDone()), 0) / queueDivisor;
      var inProgressJobs = workshopHUD.GetCurrentFinishedJobs();
      foreach (var inProgressJob in inProgressJobs) {
        if (inProgressJob.RewardName == itemName) {
          numCompletedCrafts++;
        }
      }
    }
    
    // Finished jobs of this item count as done units, so only the rest need crafting time.
    // Example: 600 seconds waiting, 300 per unit, 20 units, 2 finished and 3600 allowed gives 600
    // + 5400 = 6000, which is over, so the result is ceil(3000 / 300) + 2 = 12.
    var timeForQuest = additionalSecondsPerCraft + (timePerUnit * (amount - numCompletedCrafts));
    if (timeForQuest > targetTimeSeconds && amount > 1) {
      return Mathf.CeilToInt(((float)(targetTimeSeconds - additionalSecondsPerCraft)) / timePerUnit) + numCompletedCrafts;
    }
    return amount;
  }
  
  /// <summary>
  /// Uses the same wait-plus-crafting formula as the private workshop clamp, but returns the
  /// seconds instead of clamping. An unknown item or a missing workshop instance leaves only the
  /// per-unit time times the amount.
  /// </summary>
  public static int GetEffectiveTimeForWorkshop(
      ProtoDynamicQuestTask taskData, int amount, int queueDivisor = 1) {
    var numCompletedCrafts = 0;
    var additionalSecondsPerCraft = 0;
    
    var itemData = PelneVexDatabase.GetDataByTypeAndId<ProtoInventoryItem>(taskData.param);
    if (itemData != null) {
      var workshopData = PelneVexDatabase.GetDataByTypeAndId<ProtoWorkshop>(DynamicQuestHelpers.GetProtoDataIdFromParam(itemData.source1, ParamLocClass.ProtoWorkshopGroup));
      var workshopHUD = WorkshopCollect.GetInstanceById(workshopData.id);
      if (workshopHUD != null) {
        additionalSecondsPerCraft = Mathf.Max((int) SVTime.SecondsUntil(workshopHUD.GetTimestampForAllDone()), 0) / queueDivisor;
        var inProgressJobs = workshopHUD.GetCurrentFinishedJobs();
        foreach (var inProgressJob in inProgressJobs) {
          if (inProgressJob.RewardName == taskData.param) {
            numCompletedCrafts++;
          }
        }
      }
    }
    
    var timeForQuest = additionalSecondsPerCraft + (DynamicQuestHelpers.GetTimePerTaskUnit(taskData) * (amount - numCompletedCrafts));
    return timeForQuest;
  }
  
	/// <summary>
	/// Counts all crop-group entities in the world; the crop steps treat this as the number of
	/// units one planting covers.
	/// </summary>
	private static int GetNumPlotsForPlanting() {
		var plots = SVEntitiesManager.GetWorldEntitiesByGroupName(SeedDragController.CROP_GROUP);
    var plotsPerPlanting = plots.Count;
    return plotsPerPlanting;
	}
}
