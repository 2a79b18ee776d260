/*
 * Builds one randomized dynamic quest for a series from a pool of weighted task sources.
 * BuildQuest runs a fixed pipeline over a single ProtoQuest. It picks up to three tasks by
 * weighted random draws, pruning and reweighting the pool after each pick. It then sizes each
 * task's amount and caps amounts when several tasks share one crafting source. Next it picks a
 * fiction definition whose filters fit the chosen tasks, and finally it applies that fiction and
 * rolls rewards. The calculators and task builder are created per build from one game-state
 * snapshot, so every step sees the same state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class DynamicQuestBuilder
{
	/// <summary>
	/// Private copy of the caller's pool. Picks and filters remove entries from it, so the caller's
	/// list keeps its length.
	/// </summary>
	private List<ProtoDynamicQuestTaskSource> _taskPool;
	private ProtoDynamicQuestSeries _seriesData;
	private DynamicQuestSeries _series;
	/// <summary>
	/// The calculators and task builder stay null until BuildQuest creates them, so the private
	/// steps work only when called from BuildQuest.
	/// </summary>
	private DQTaskWeightCalculator _taskWeightCalculator;
	private DQTaskQuantityCalculator _taskQuantityCalculator;
	private DynamicQuestTaskBuilder _taskBuilder;

	public DynamicQuestBuilder(List<ProtoDynamicQuestTaskSource> taskPool, DynamicQuestSeries series)
	{
		_taskPool = new List<ProtoDynamicQuestTaskSource>(taskPool);
		_seriesData = series.Data;
		_series = series;
	}

	/// <summary>
	/// The order of steps matters. Amounts need the chosen tasks, and the craft cap needs the
	/// amounts. The fiction filters inspect the final tasks, and ApplyQuestData and ChooseRewards
	/// need the chosen fiction.
	/// </summary>
	public ProtoQuest BuildQuest()
	{
		ProtoQuest quest = CreateQuestWithDefaults();

		// One snapshot is shared by the weight calculator, the quantity calculator and the task
		// builder, so all of them judge the same game state.
		DynamicGameStateSnapshot snapshot = new DynamicGameStateSnapshot();
		snapshot.TakeSnapshot();

		_taskWeightCalculator = new DQTaskWeightCalculator(snapshot, _seriesData);
		_taskQuantityCalculator = new DQTaskQuantityCalculator(snapshot, _seriesData);
		_taskBuilder = new DynamicQuestTaskBuilder(_seriesData, snapshot);

		ChooseTaskTypes(quest);
		DetermineAppropriateTaskAmounts(quest);
		CapTaskAmountsForCraftCollisions(quest);
		ProtoDynamicQuest questData = ChooseFictionGroup(quest);

		ApplyQuestData(quest, questData);
		ChooseRewards(quest, questData);

		return quest;
	}

	/// <summary>
	/// Fills every field that does not depend on the chosen fiction. ApplyQuestData later overrides
	/// the animations and dialogs only when the fiction supplies a non-empty value.
	/// </summary>
	private ProtoQuest CreateQuestWithDefaults()
	{
		return new ProtoQuest {
			visible = true,
			questLine = _seriesData.id,
			showIntroDialog = false,
			introDialog = "UI-Prefabs-F2M/QuestSystem/QuestIntro",
			progressDialog = "UI-Prefabs-F2M/QuestSystem/Quest",
			completeDialog = "UI-Prefabs-F2M/QuestSystem/QuestComplete",
			autoStart = true,
			autoSpawn = true,
			autoComplete = true,
			giverIntroAnimation = "ui_idle_01",
			giverProgressAnimation = "ui_idle_01",
			giverCompletionAnimation = "celebrate",
			expireSilently = true,
			markCompleteOnExpire = true,
			isDynamic = true,
			logPriority = _seriesData.questLogPriority,
			resetTimerOnFirstSight = true,
			showAfterCompleteUntilExpire = true,
			spawns = new List<ProtoQuest>(0),
		};
	}

	/// <summary>
	/// The id, giver name and reward overrides are copied unconditionally, even when empty. The
	/// four string overrides keep the defaults from CreateQuestWithDefaults when the fiction leaves
	/// them null or empty.
	/// </summary>
	private ProtoQuest ApplyQuestData(ProtoQuest quest, ProtoDynamicQuest questData)
	{
		quest.id = questData.questId;
		quest.giverName = questData.giverName;
		quest.rewardIconOverride = questData.rewardIconOverride;
		quest.rewardTextOverride = questData.rewardTextOverride;

		if (questData.giverProgressAnimation.IsNotNullOrEmpty())
		{
			quest.giverProgressAnimation = questData.giverProgressAnimation;
		}

		if (questData.giverCompletionAnimation.IsNotNullOrEmpty())
		{
			quest.giverCompletionAnimation = questData.giverCompletionAnimation;
		}

		if (questData.progressDialog.IsNotNullOrEmpty())
		{
			quest.progressDialog = questData.progressDialog;
		}

		if (questData.completeDialog.IsNotNullOrEmpty())
		{
			quest.completeDialog = questData.completeDialog;
		}

		// Runs after the fiction is known, so the task builder can apply fiction-specific data to
		// each already-sized task.
		for (int index = 0; index < quest.tasks.Length; index++)
		{
			_taskBuilder.ApplyQuestDataToTask(quest, index, quest.tasks[index]);
		}

		return quest;
	}
	
	/// <summary>
	/// A candidate is kept only if it passes three checks in order: the optional fiction filter
	/// against the chosen tasks, not having been seen recently in this series, and its own filter
	/// expression. A null or empty search space yields an empty list.
	/// </summary>
	private List<ProtoDynamicQuest> GetPassingQuests(ProtoQuest quest, ProtoDynamicQuest[] questSearchSpace, bool filtered = true)
	{
		List<ProtoDynamicQuest> passingQuests = new List<ProtoDynamicQuest>(0);


		if (questSearchSpace != null && questSearchSpace.Length > 0)
		{
			for (int index = 0; index < questSearchSpace.Length; index++)
			{
				ProtoDynamicQuest data = questSearchSpace[index];

				if (filtered && !QuestPassesFictionFilter(quest, data))
				{
					continue;
				}

				if (_series.HasQuestBeenSeenRecently(data.questId))
				{
					continue;
				}

				// A definition without a usable expression counts as passing, because the call
				// defaults to true.
				if (!data.filterExpression.EvaluateOrDefault(true))
				{
					continue;
				}

				passingQuests.Add(data);
			}
		}

		return passingQuests;
	}

	/// <summary>
	/// Tries the tiers in priority order: match-all filtered, then filtered, then generic, and
	/// stops at the first tier with any passing quest. Only if all three are empty does it fall
	/// back to every unfiltered definition. When the fallback list is also empty, it throws. For
	/// example, if the filtered tier yields 2 passing quests, the generic tier is never evaluated
	/// and one of those 2 is picked uniformly.
	/// </summary>
	private ProtoDynamicQuest ChooseFictionGroup(ProtoQuest quest)
	{
		List<ProtoDynamicQuest> passingQuests = null;

		passingQuests = GetPassingQuests(quest, _seriesData.matchAllFilteredQuestDefinitions);

		if (passingQuests.Count == 0)
		{
			passingQuests = GetPassingQuests(quest, _seriesData.filteredQuestDefinitions);

			if (passingQuests.Count == 0)
			{
				passingQuests = GetPassingQuests(quest, _seriesData.genericQuestDefinitions);
			}
		}

		if (passingQuests.Count == 0)
		{
			passingQuests.AddRange(_seriesData.questDefinitions);
		}

		if (passingQuests.Count == 0)
		{
			passingQuests.AddRange(_seriesData.questDefinitions);
			throw new Exception("No valid quest definitions were found");
		}

		// Integer Range excludes the upper bound, so any index from 0 to Count-1 can come up.
		int index = UnityEngine.Random.Range(0, passingQuests.Count);
		return passingQuests[index];
	}

	/// <summary>
	/// Without count filters, each task is tested on its own. When mustMatchAll is false, the first
	/// passing task accepts the quest. When it is true, the first failing task rejects it. If the
	/// loop ends, all tasks agreed, so mustMatchAll is itself the answer. With zero tasks, that
	/// means true only for match-all definitions.
	/// </summary>
	private bool QuestPassesFictionFilter(ProtoQuest quest, ProtoDynamicQuest questData)
	{
		if (DynamicQuestHelpers.HasCountFilters(questData))
		{
			return QuestPassesFictionFilterWithCounts(quest, questData);
		}


		for (int index = 0; index < quest.tasks.Length; index++)
		{
			bool result = QuestTaskPassesFictionFilter(quest.tasks[index], DynamicQuestHelpers.GetTaskDataForTask(quest.tasks[index]), questData);

			if (result && !questData.mustMatchAll)
			{
				return true;
			}
			else if (!result && questData.mustMatchAll)
			{
				return false;
			}
		}

		return questData.mustMatchAll;
	}


	/// <summary>
	/// Each configured count filter (type, param, category) is checked in that order and uses the
	/// same any/all short-circuit as the per-task path. Filters without paramFrequencies are
	/// skipped. If no configured filter short-circuits, the result is mustMatchAll.
	/// </summary>
	private bool QuestPassesFictionFilterWithCounts(ProtoQuest quest, ProtoDynamicQuest questData)
	{
		if (questData.typeFilter != null && questData.typeFilter.paramFrequencies != null)
		{
			string[] types = new string[quest.tasks.Length];
			for (int index = 0; index < quest.tasks.Length; index++)
			{
				types[index] = quest.tasks[index].type.ToStringInvariant();
			}
			bool result = DynamicQuestHelpers.StringsPassCountFilter(types, questData.typeFilter);

			if (result && !questData.mustMatchAll)
			{
				return true;
			}
			else if (!result && questData.mustMatchAll)
			{
				return false;
			}
		}

		if (questData.paramFilter != null && questData.paramFilter.paramFrequencies != null)
		{
			string[] mainParams = new string[quest.tasks.Length];
			for (int index = 0; index < quest.tasks.Length; index++)
			{
				mainParams[index] = quest.tasks[index].param;
			}
			bool result = DynamicQuestHelpers.StringsPassCountFilter(mainParams, questData.paramFilter);

			if (result && !questData.mustMatchAll)
			{
				return true;
			}
			else if (!result && questData.mustMatchAll)
			{
				return false;
			}
		}

		if (questData.categoryFilter != null && questData.categoryFilter.paramFrequencies != null)
		{

			// Jagged array: each row holds one task's category list, so a category counts per task
			// rather than merged across tasks.
			string[][] allTaskCategories = new string[quest.tasks.Length][];
			for (int index = 0; index < quest.tasks.Length; index++)
			{
				ProtoDynamicQuestTask taskData = DynamicQuestHelpers.GetTaskDataForTask(quest.tasks[index]);
				allTaskCategories[index] = taskData.categories;
			}
			bool result = DynamicQuestHelpers.CategoriesPassCountFilter(allTaskCategories, questData.categoryFilter);

			if (result && !questData.mustMatchAll)
			{
				return true;
			}
			else if (!result && questData.mustMatchAll)
			{
				return false;
			}
		}

		return questData.mustMatchAll;
	}
	
	/// <summary>
	/// A task passes if any configured filter matches it. Each configured filter that fails sets
	/// anyFiltersExist, so a task fails only when at least one filter exists and none matched. A
	/// definition with no filters passes every task.
	/// </summary>
	private bool QuestTaskPassesFictionFilter(ProtoQuestTask task, ProtoDynamicQuestTask taskData, ProtoDynamicQuest questData)
	{
		bool anyFiltersExist = false;
		if (questData.typeFilter != null)
		{
			if (StringPassesFilter(task.type.ToStringInvariant(), questData.typeFilter))
			{
				return true;
			}
			anyFiltersExist = true;
		}

		if (questData.paramFilter != null)
		{
			// CLASS filters compare the param's location class instead of the param value. Either
			// param slot matching is enough.
			if (questData.paramFilter.filterType == QuestFictionFilterType.CLASS)
			{
				if (StringPassesFilter(taskData.paramLocClass.ToStringInvariant(), questData.paramFilter) || StringPassesFilter(taskData.param2LocClass.ToStringInvariant(), questData.paramFilter))
				{
					return true;
				}
			}
			else
			{
				if (StringPassesFilter(task.param, questData.paramFilter) || StringPassesFilter(task.param2, questData.paramFilter))
				{
					return true;
				}
			}
			anyFiltersExist = true;
		}

		if (questData.categoryFilter != null)
		{
			// One matching category is enough to pass.
			for (int index = 0; index < taskData.categories.Length; index++)
			{
				string category = taskData.categories[index];
				if (StringPassesFilter(category, questData.categoryFilter))
				{
					return true;
				}
			}
			anyFiltersExist = true;
		}

		if (questData.idFilter != null)
		{
			if (StringPassesFilter(task.dynamicTaskId, questData.idFilter))
			{
				return true;
			}
			anyFiltersExist = true;
		}

		return !anyFiltersExist;
	}

	/// <summary>
	/// STRING and CLASS share the same string comparison. Any filter type not listed here makes the
	/// string fail.
	/// </summary>
	private bool StringPassesFilter(string param, ProtoDynamicQuestFilter filter)
	{
		switch (filter.filterType)
		{
			case (QuestFictionFilterType.STRING):
			case (QuestFictionFilterType.CLASS):
				{
					return DynamicQuestHelpers.StringPassesStringFilter(param, filter);
				}

			case (QuestFictionFilterType.LIST):
				{
					return DynamicQuestHelpers.StringPassesListFilter(param, filter);
				}

			case (QuestFictionFilterType.DERIVED_ITEM):
				{
					return DynamicQuestHelpers.StringPassesDerivedItemFilter(param, filter);
				}
		}

		return false;
	}

	/// <summary>
	/// After each successful pick, the pool is filtered and reweighted for the next pick only. A
	/// null task or a null built task skips that slot, so the quest can end up with fewer than
	/// three tasks, or none if the pool runs dry.
	/// </summary>
	private ProtoQuest ChooseTaskTypes(ProtoQuest quest)
	{
		int targetNumberOfTasks = GetTargetNumberOfTasks();

		// With three target tasks, the last-task flag is false on this first pass.
		FilterTaskPool(_taskPool, null, null, (targetNumberOfTasks == 1));

		// This call resolves to the bool overload, which defaults to the initial weighting.
		AdjustTaskPoolWeights(_taskPool);

		List<ProtoQuestTask> chosenTasks = new List<ProtoQuestTask>();
		for (int i = 0; i < targetNumberOfTasks; i++)
		{
			ProtoDynamicQuestTask task = ChooseNextTask(_taskPool, chosenTasks, i);
			if (task != null)
			{
				ProtoQuestTask xTask = _taskBuilder.BuildTask(i, task);
				if (xTask != null)
				{
					chosenTasks.Add(xTask);

					int nextIndex = i + 1;
					if (nextIndex < targetNumberOfTasks)
					{
						// With three tasks: after pick 0, nextIndex is 1 and the flag is false.
						// After pick 1, nextIndex is 2, which equals 3-1, so the
						// guaranteed-category filter applies before the final pick.
						bool isLastTask	= ((nextIndex) == (targetNumberOfTasks - 1));

						//remove the last chosen task and anything else we don't want to have come up
						FilterTaskPool(_taskPool, chosenTasks, xTask.dynamicTaskId,	isLastTask);
						// chosenTasks cannot bind to the bool parameter, so this call goes to the
						// overload that forces readjustment with isInitial false.
						AdjustTaskPoolWeights(_taskPool, chosenTasks, xTask, task, nextIndex);
					}
				}
			}
		}

		quest.tasks = chosenTasks.ToArray();
		return quest;
	}

	private int GetTargetNumberOfTasks()
	{
		return 3;
	}

	private ProtoDynamicQuestTask ChooseNextTask(List<ProtoDynamicQuestTaskSource> taskPool, List<ProtoQuestTask> chosenTasks, int index)
	{
		if (taskPool.Count == 0)
		{
			return null;
		}

		return ChooseRandomTask(taskPool, index);
	}

	/// <summary>
	/// Draws an index with probability proportional to each source's current weight, then resolves
	/// that source's task data.
	/// </summary>
	private ProtoDynamicQuestTask ChooseRandomTask(List<ProtoDynamicQuestTaskSource> taskPool, int index)
	{
		int taskIndex = OrderboardHelpers.GetRandomWeightedIndexFromArray(DynamicQuestHelpers.GetTaskSourceWeightArray(taskPool), -1);
		
		ProtoDynamicQuestTaskSource taskSource = taskPool[taskIndex];
		ProtoDynamicQuestTask taskData = DynamicQuestHelpers.GetTaskDataForTaskId(taskSource.taskId);
		
		return taskData;
	}

	/// <summary>
	/// Sorts the pool in place in descending weight order and returns the first entry's task.
	/// </summary>
	private ProtoDynamicQuestTask ChooseTaskWithHighestWeight(List<ProtoDynamicQuestTaskSource> taskPool, int index)
	{
		//sort the tasks so we get the one with the highest weight
		taskPool.Sort(delegate(ProtoDynamicQuestTaskSource a, ProtoDynamicQuestTaskSource b)
		{
			return b.weight.CompareTo(a.weight);
		});

		return PelneVexDatabase.GetDataByTypeAndId<ProtoDynamicQuestTask>(taskPool[0].taskId);
	}

	private ProtoDynamicQuestTask GetTaskFromTaskSource(ProtoDynamicQuestTaskSource taskSource)
	{
		return PelneVexDatabase.GetDataByTypeAndId<ProtoDynamicQuestTask>(taskSource.taskId);
	}

	/// <summary>
	/// When lastChosenTask is set, removes only the first pool entry with that id. It then removes
	/// every task sharing one of its xor categories and every task whose id is in its xor id list.
	/// The guaranteed-category step runs only before the last pick.
	/// </summary>
	private void FilterTaskPool(List<ProtoDynamicQuestTaskSource> taskPool, List<ProtoQuestTask> chosenTasks, string lastChosenTask, bool isLastTask)
	{
		if (lastChosenTask != null)
		{
			//remove the task we chose
			for (int index = 0; index < taskPool.Count; index++)
			{
				ProtoDynamicQuestTaskSource taskSource = taskPool[index];

				if (taskSource.taskId == lastChosenTask)
				{
					taskPool.RemoveAt(index);
					break;
				}
			}

			//remove the mutually exclusive categories of the chosen task
			ProtoDynamicQuestTask taskData = DynamicQuestHelpers.GetTaskDataForTaskId(lastChosenTask);
			if (taskData.xorCategories != null && taskData.xorCategories.Length > 0)
			{
				HashSet<string> tempCategoriesAsSet = new HashSet<string>(taskData.xorCategories);
				FilterTaskPoolForCategories(taskPool, tempCategoriesAsSet, true);
			}


			if (taskData.xorTaskIds != null && taskData.xorTaskIds.Length > 0)
			{
				HashSet<string> tempCategoriesAsSet = new HashSet<string>(taskData.xorTaskIds);
				FilterTaskPoolForIds(taskPool, tempCategoriesAsSet, true);
			}
		}

		//if it's the last task, remove the other tasks that don't fall into the guaranteed categories
		if (isLastTask && (_seriesData.guaranteeAtLeastOneTaskFromTheseCategories.Length > 0))
		{
			HashSet<string> guaranteedTaskCategoriesAsSet = new HashSet<string>(_seriesData.guaranteeAtLeastOneTaskFromTheseCategories);

			//come the last task, if we didn't get a match already, filter task pool for match on containment required set
			if ((chosenTasks == null) || (chosenTasks.Count == 0) || !AtLeastOneTaskHasCategoryInSet(guaranteedTaskCategoriesAsSet, chosenTasks))
			{
				FilterTaskPoolForCategories(taskPool, guaranteedTaskCategoriesAsSet, false);
			}
		}
	}

	/// <summary>
	/// matchOnContain true removes tasks inside the set, and false removes tasks outside it. The
	/// index is decremented after RemoveAt so the element shifted into that slot is not skipped.
	/// </summary>
	private void FilterTaskPoolForCategories(List<ProtoDynamicQuestTaskSource> taskPool, HashSet<string> categoriesAsSet, bool matchOnContain)
	{
		for (int index = 0; index < taskPool.Count; index++)
		{
			ProtoDynamicQuestTaskSource taskSource = taskPool[index];

			ProtoDynamicQuestTask taskData = DynamicQuestHelpers.GetTaskDataForTaskId(taskSource.taskId);

			if (DynamicQuestHelpers.TaskBelongsToCategorySet(categoriesAsSet, taskData) == matchOnContain)
			{
				taskPool.RemoveAt(index);
				index--;
			}
		}
	}

	/// <summary>
	/// Same removal rule as the category filter, but it compares the task data id against the set.
	/// </summary>
	private void FilterTaskPoolForIds(List<ProtoDynamicQuestTaskSource> taskPool, HashSet<string> idsToFilter, bool matchOnContain)
	{
		for (int index = 0; index < taskPool.Count; index++)
		{
			ProtoDynamicQuestTaskSource taskSource = taskPool[index];

			ProtoDynamicQuestTask taskData = DynamicQuestHelpers.GetTaskDataForTaskId(taskSource.taskId);

			//remove on group matching containment status
			if (idsToFilter.Contains(taskData.id) == matchOnContain)
			{
				taskPool.RemoveAt(index);
				index--;
			}
		}
	}

	private bool AtLeastOneTaskHasCategoryInSet(HashSet<string> categoriesAsSet, List<ProtoQuestTask> tasks)
	{
		for (int index = 0; index < tasks.Count; index++)
		{
			if (DynamicQuestHelpers.TaskBelongsToCategorySet(categoriesAsSet, tasks[index]))
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Sources whose task data cannot be found are removed here, so later picks never draw them.
	/// Every other source's weight is overwritten, either with the initial weight or with a
	/// readjustment that depends on the tasks chosen so far and the next slot index.
	/// </summary>
	private void AdjustTaskPoolWeights(List<ProtoDynamicQuestTaskSource> taskPool, bool isInitial = true, List<ProtoQuestTask> chosenTasks = null, ProtoQuestTask lastChosenTask = null, ProtoDynamicQuestTask lastChosenTaskData = null, int nextIndex = 0)
	{
		for (int index = 0; index < taskPool.Count; index++)
		{
			ProtoDynamicQuestTaskSource taskSource = taskPool[index];

			ProtoDynamicQuestTask taskData = GetTaskFromTaskSource(taskSource);
			if (taskData == null)
			{
				taskPool.RemoveAt(index);
				index--;
				continue;
			}

			if (isInitial)
			{
				taskSource.weight = _taskWeightCalculator.AdjustInitialWeightForTask(taskSource, taskData);
			}
			else
			{
				taskSource.weight = _taskWeightCalculator.ReadjustWeightForTask(taskSource, taskData, chosenTasks, lastChosenTask, lastChosenTaskData, nextIndex);
			}
		}
	}

	private void AdjustTaskPoolWeights(List<ProtoDynamicQuestTaskSource> taskPool, List<ProtoQuestTask> chosenTasks, ProtoQuestTask lastChosenTask = null, ProtoDynamicQuestTask lastChosenTaskData = null, int nextIndex = 0)
	{
		AdjustTaskPoolWeights(taskPool, false, chosenTasks, lastChosenTask, lastChosenTaskData, nextIndex);
	}

	private ProtoQuest DetermineAppropriateTaskAmounts(ProtoQuest quest)
	{
		for (int index = 0; index < quest.tasks.Length; index++)
		{
			ProtoQuestTask task = quest.tasks[index];

			// Each amount is calculated per task, with the quest passed in so the builder can
			// consider the other tasks.
			ProtoDynamicQuestTask taskData = PelneVexDatabase.GetDataByTypeAndId<ProtoDynamicQuestTask>(task.dynamicTaskId);
			
			_taskBuilder.CalculateAmount(_taskQuantityCalculator, task, taskData, quest);
		}

		return quest;
	}

	//for tradeskill tasks for the same item, make sure we haven't exceeded the max time per game logic
	private ProtoQuest CapTaskAmountsForCraftCollisions(ProtoQuest quest)
	{
		// Falls back to 28800 seconds when the series expression gives no value.
		int maxTimeSeconds = _seriesData.maxTimeSecondsExpression.EvaluateOrDefault(28800);

		// Tasks are grouped by their item's source1. An item is found through the first param
		// whose location class is an inventory item. Tasks whose item has no source1 are not
		// grouped.
		Dictionary<string, List<ProtoQuestTask>> itemIdToTasksDict = new Dictionary<string, List<ProtoQuestTask>>();
		int totalColissions = 0;
		for (int index = 0; index < quest.tasks.Length; index++)
		{
			ProtoQuestTask task = quest.tasks[index];

			ProtoDynamicQuestTask taskData = PelneVexDatabase.GetDataByTypeAndId<ProtoDynamicQuestTask>(task.dynamicTaskId);

			ProtoInventoryItem inventoryItem = null;
			if (taskData.paramLocClass == ParamLocClass.ProtoInventoryItem)
			{
				inventoryItem = PelneVexDatabase.GetDataByTypeAndId<ProtoInventoryItem>(taskData.param);
			}
			else if (taskData.param2LocClass == ParamLocClass.ProtoInventoryItem)
			{
				inventoryItem = PelneVexDatabase.GetDataByTypeAndId<ProtoInventoryItem>(taskData.param2);
			}

			if (inventoryItem != null && !string.IsNullOrEmpty(inventoryItem.source1))
			{
				List<ProtoQuestTask> tasksForThisItemIdAlreadyComputed = null;
				if (!itemIdToTasksDict.TryGetValue(inventoryItem.source1, out tasksForThisItemIdAlreadyComputed))
				{
					tasksForThisItemIdAlreadyComputed = new List<ProtoQuestTask>();
					itemIdToTasksDict.Add(inventoryItem.source1, tasksForThisItemIdAlreadyComputed);
				}
				else
				{
					// Counts every task beyond the first in a group. With zero collisions the cap
					// pass is skipped.
					totalColissions++;
				}
				tasksForThisItemIdAlreadyComputed.Add(task);
			}
		}

		if (totalColissions > 0)
		{
			foreach (KeyValuePair<string, List<ProtoQuestTask>> itemIdAndTasks in itemIdToTasksDict)
			{
				if (itemIdAndTasks.Value.Count > 1)
				{
					int effectiveTaskTime = 0;
					foreach (ProtoQuestTask task in itemIdAndTasks.Value)
					{
						ProtoDynamicQuestTask taskData = PelneVexDatabase.GetDataByTypeAndId<ProtoDynamicQuestTask>(task.dynamicTaskId);
						effectiveTaskTime += DQTaskQuantityCalculator.GetEffectiveTimeForWorkshop(taskData, task.amount, 1);
					}

					// The budget is split evenly across the group. For example, two tasks on one
					// source taking 20000 seconds each give 40000, which exceeds 28800, so each is
					// clamped to a 14400-second share. Integer division drops any remainder.
					if (effectiveTaskTime > maxTimeSeconds)
					{
						int timeForEachTask = maxTimeSeconds / itemIdAndTasks.Value.Count;
						foreach (ProtoQuestTask task in itemIdAndTasks.Value)
						{
							ProtoDynamicQuestTask taskData = PelneVexDatabase.GetDataByTypeAndId<ProtoDynamicQuestTask>(task.dynamicTaskId);
							task.amount = DQTaskQuantityCalculator.ClampDownTaskForWorkshop(taskData, task.amount, timeForEachTask, itemIdAndTasks.Value.Count);
						}
					}
				}
			}
		}

		return quest;
	}

	private ProtoQuest ChooseRewards(ProtoQuest quest, ProtoDynamicQuest questData)
	{
		ProtoQuestReward[] rewards = null;

		// A loot-table reward is stored as one entry with an empty item and amount 1, and the
		// table is kept for later resolution. Otherwise the table is rolled now into concrete item
		// rewards.
		if (questData.rewardIsLootTable)
		{
			rewards = new ProtoQuestReward[1];
			ProtoQuestReward newReward = new ProtoQuestReward(string.Empty, 1);
			newReward.ignoreStorageLimit = true;
			newReward.lootTable = questData.rewardLootTableId;
			rewards[0] = newReward;
		}
		else
		{
			Dictionary<string, int> rolledRewardsToAmounts = LootTableManager.Instance.RollDoobers(questData.rewardLootTableId, null);
			// An empty roll produces a zero-length reward array, not null.
			rewards = new ProtoQuestReward[rolledRewardsToAmounts.Count];

			if (rewards.Length > 0)
			{
				int index = 0;
				foreach (KeyValuePair<string, int> reward in rolledRewardsToAmounts)
				{
					ProtoQuestReward newReward = new ProtoQuestReward(reward.Key, reward.Value);
					// Rolled amounts are raised to at least 1.
					newReward.amount = Mathf.Max(newReward.amount,1);
					newReward.ignoreStorageLimit = true;
					rewards[index] = newReward;
					index++;
				}
			}
		}

		quest.rewards = rewards;
		return quest;
	}

	/// <summary>
	/// Sums the dynamic reward values of all tasks. For example, tasks worth 0.5, 1 and 1.5 give 3.
	/// With no tasks it returns 0, and questData is not read.
	/// </summary>
	private float GetRewardMultiplierForQuest(ProtoQuest quest, ProtoDynamicQuest questData)
	{
		float questMultiplier = 0;

		for (int index = 0; index < quest.tasks.Length; index++)
		{
			ProtoQuestTask task = quest.tasks[index];
			questMultiplier += task.dynamicRewardValue;
		}

		return questMultiplier;
	}
}
