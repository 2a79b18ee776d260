/*
 * Turns a dynamic quest task template into a concrete quest task for one game-state snapshot.
 * BuildTask makes a blank dynamic task, copies type and subtype, picks one parameter by weighted
 * random draw or from the snapshot's top inventory item where the template asks for it, and sets
 * an icon. The caller then ties the task to its quest with ApplyQuestDataToTask and fills in
 * amount, skip prices and reward value with CalculateAmount, which needs the quest and a quantity
 * calculator.
 */
using UnityEngine;

public class DynamicQuestTaskBuilder
{
  private ProtoDynamicQuestSeries _seriesData;
  private DynamicGameStateSnapshot _snapshot;

  public DynamicQuestTaskBuilder(ProtoDynamicQuestSeries seriesData, DynamicGameStateSnapshot snapshot)
  {
    this._seriesData = seriesData;
    this._snapshot = snapshot;
  }

  public ProtoQuestTask BuildTask(int taskIndex, ProtoDynamicQuestTask taskData)
  {
    ProtoQuestTask task = this.CreateDefaultTask(taskIndex, taskData);
    return this.ApplyTaskData(task, taskData);
  }

  public ProtoQuestTask ApplyQuestDataToTask(ProtoQuest quest, int taskIndex, ProtoQuestTask task)
  {
    // Example: quest id "q7" and index 2 give task id "q7,2".
    task.id = quest.id + "," + taskIndex.ToString();
    task.quest = quest.id;
    return task;
  }

  private ProtoQuestTask CreateDefaultTask(int index, ProtoDynamicQuestTask taskData)
  {
    // The task is marked dynamic and linked to its template id; its id and quest are set later by
    // ApplyQuestDataToTask.
    return new ProtoQuestTask(null, null) { dynamicTaskId = taskData.id, isDynamic = true };
  }

  private ProtoQuestTask ApplyTaskData(ProtoQuestTask task, ProtoDynamicQuestTask taskData)
  {
    task.type = taskData.type;
    task.subtype = taskData.subType;
    // Only the parameter named by paramChoiceTarget is chosen; the other is copied from the
    // template, and any other target copies both.
    switch (taskData.paramChoiceTarget)
    {
      case ParamChoiceTarget.param:
        task.param = this.ChooseParam(taskData);
        task.param2 = taskData.param2;
        break;
      case ParamChoiceTarget.param2:
        task.param = taskData.param;
        task.param2 = this.ChooseParam(taskData);
        break;
      default:
        task.param = taskData.param;
        task.param2 = taskData.param2;
        break;
    }
    this.ApplyIconData(task, taskData);
    return task;
  }

  private ProtoQuestTask ApplyIconData(ProtoQuestTask task, ProtoDynamicQuestTask taskData)
  {
    task.icon = taskData.genericIcon;
    // The generic icon stays unless it is empty or param was chosen; then the icon of the crop,
    // item or ruin named by param replaces it, and if the lookup fails the generic icon, possibly
    // empty, is kept.
    if (string.IsNullOrEmpty(task.icon) || taskData.paramChoiceTarget == ParamChoiceTarget.param)
    {
      switch (taskData.paramLocClass)
      {
        case ParamLocClass.ProtoCrop:
          ProtoCrop crop = PelneVexDatabase.GetDataByTypeAndId<ProtoCrop>(task.param);
          if (crop == null)
            break;
          task.icon = crop.icon;
          break;
        case ParamLocClass.ProtoInventoryItem:
          ProtoInventoryItem item = PelneVexDatabase.GetDataByTypeAndId<ProtoInventoryItem>(task.param);
          if (item == null)
            break;
          task.icon = item.icon;
          break;
        case ParamLocClass.ProtoRuin:
          ProtoRuin ruin = PelneVexDatabase.GetDataByTypeAndId<ProtoRuin>(task.param);
          if (ruin == null)
            break;
          task.icon = ruin.icon;
          break;
      }
    }
    return task;
  }

  public ProtoQuestTask CalculateAmount(DQTaskQuantityCalculator taskQuantityCalculator, ProtoQuestTask task, ProtoDynamicQuestTask taskData, ProtoQuest quest)
  {
    // Amount must come first because the reward value is derived from it.
    task.amount = taskQuantityCalculator.GetAmountForTask(task, taskData, quest);
    this.DetermineSkipPrice(task, taskData);
    this.CalculateRewardValue(task, taskData);
    return task;
  }

  private ProtoQuestTask DetermineSkipPrice(ProtoQuestTask task, ProtoDynamicQuestTask taskData)
  {
    // Skip prices default to zero when their expressions give nothing.
    task.hardCash = taskData.hardSkipPrice.EvaluateOrDefault(0);
    task.softCash = taskData.softSkipPrice.EvaluateOrDefault(0);
    return task;
  }

  private ProtoQuestTask CalculateRewardValue(ProtoQuestTask task, ProtoDynamicQuestTask taskData)
  {
    float valueForMultiplier = taskData.rewardValueMultiplier.EvaluateOrDefault(1f);
    // Example: multiplier 1.5 and amount 20 give 30; with the default multiplier 1 the value
    // equals the amount.
    task.dynamicRewardValue = valueForMultiplier * task.amount;
    return task;
  }

  private string ChooseParam(ProtoDynamicQuestTask taskData)
  {
    string chosenParam = null;
    switch (taskData.paramChoiceType)
    {
      case ParamChoiceType.RandomWeightedList:
        // Each option's weight comes from its expression, defaulting to 1, and the returned index
        // picks that option's param.
        chosenParam = taskData.possibleParams[OrderboardHelpers.GetRandomWeightedIndexFromArray(this.GetParamWeightArray(taskData.possibleParams), -1)].param;
        break;
      case ParamChoiceType.InventoryDensity:
        // The first of the snapshot's top combined inventory items is used; with none, or another
        // choice type, the param stays null.
        if (this._snapshot.TopCombinedInventoryItems.Count > 0)
        {
          chosenParam = this._snapshot.TopCombinedInventoryItems[0];
          break;
        }
        break;
    }
    return chosenParam;
  }

  private int[] GetParamWeightArray(ProtoDynamicQuestTaskParam[] possibleParams)
  {
    // The weights line up index for index with possibleParams.
    int[] numArray = new int[possibleParams.Length];
    for (int index = 0; index < possibleParams.Length; ++index)
      numArray[index] = possibleParams[index].weightExpression.EvaluateOrDefault(1);
    return numArray;
  }
}
