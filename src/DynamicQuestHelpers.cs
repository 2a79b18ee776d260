using System.Collections.Generic;
using Legacy.Wellezo.Dravalin.ZLocalization;
using UnityEngine;

/// <summary>
/// Lookups and tests shared by the dynamic quest builder, its calculators and the quest views:
/// the task data of a task, category sets, the fiction filters of quest templates, what a task's
/// params stand for (an item, a crop, a group of mills or workshops...) and the texts of a task.
/// </summary>
public static class DynamicQuestHelpers
{
	private const string LOC_PACKAGE = "Quest";
	private const string HINT_SUFFIX = "_hint";

	/// <summary>
	/// The entries of a LIST filter param: "a;b;c".
	/// </summary>
	private static readonly char[] LIST_DELIMITERS = { ';', ',' };

	public static ProtoDynamicQuestTask GetTaskDataForTaskId(string taskId)
	{
		if (string.IsNullOrEmpty(taskId))
		{
			return null;
		}
		return PelneVexDatabase.GetDataByTypeAndId<ProtoDynamicQuestTask>(taskId);
	}

	public static ProtoDynamicQuestTask GetTaskDataForTask(ProtoQuestTask task)
	{
		return task == null ? null : GetTaskDataForTaskId(task.dynamicTaskId);
	}

	public static int[] GetTaskSourceWeightArray(List<ProtoDynamicQuestTaskSource> taskPool)
	{
		int[] weights = new int[taskPool.Count];
		for (int i = 0; i < taskPool.Count; i++)
		{
			weights[i] = taskPool[i].weight;
		}
		return weights;
	}

	/// <summary>
	/// True when one of the task's categories is in the set.
	/// </summary>
	public static bool TaskBelongsToCategorySet(HashSet<string> categories, ProtoDynamicQuestTask taskData)
	{
		if (taskData == null || taskData.categories == null)
		{
			return false;
		}
		for (int i = 0; i < taskData.categories.Length; i++)
		{
			if (categories.Contains(taskData.categories[i]))
			{
				return true;
			}
		}
		return false;
	}

	public static bool TaskBelongsToCategorySet(HashSet<string> categories, ProtoQuestTask task)
	{
		return TaskBelongsToCategorySet(categories, GetTaskDataForTask(task));
	}

	/// <summary>
	/// True when the two tasks share a category.
	/// </summary>
	public static bool AreTasksInSameCategory(ProtoDynamicQuestTask taskData, ProtoDynamicQuestTask otherTaskData)
	{
		if (taskData == null || otherTaskData == null || otherTaskData.categories == null)
		{
			return false;
		}
		return TaskBelongsToCategorySet(new HashSet<string>(otherTaskData.categories), taskData);
	}

	/// <summary>
	/// True when the template has a type, param, category or id filter.
	/// </summary>
	public static bool QuestHasFictionFilter(ProtoDynamicQuest questData)
	{
		return questData.typeFilter != null || questData.paramFilter != null || questData.categoryFilter != null || questData.idFilter != null;
	}

	/// <summary>
	/// True when a type, param or category filter asks for counts (has param frequencies).
	/// </summary>
	public static bool HasCountFilters(ProtoDynamicQuest questData)
	{
		return IsCountFilter(questData.typeFilter) || IsCountFilter(questData.paramFilter) || IsCountFilter(questData.categoryFilter);
	}

	private static bool IsCountFilter(ProtoDynamicQuestFilter filter)
	{
		return filter != null && filter.paramFrequencies != null;
	}

	/// <summary>
	/// The value is one of the filter's params.
	/// </summary>
	public static bool StringPassesStringFilter(string param, ProtoDynamicQuestFilter filter)
	{
		if (param == null || filter.filterParams == null)
		{
			return false;
		}
		return System.Array.IndexOf(filter.filterParams, param) >= 0;
	}

	/// <summary>
	/// The value is in one of the lists the filter's params hold ("a;b;c").
	/// </summary>
	public static bool StringPassesListFilter(string param, ProtoDynamicQuestFilter filter)
	{
		if (param == null || filter.filterParams == null)
		{
			return false;
		}
		for (int i = 0; i < filter.filterParams.Length; i++)
		{
			string list = filter.filterParams[i];
			if (list == null)
			{
				continue;
			}
			string[] entries = list.Split(LIST_DELIMITERS);
			for (int j = 0; j < entries.Length; j++)
			{
				if (entries[j].Trim() == param)
				{
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// The value is an item that is one of the filter's items or is made from one of them, directly
	/// or through its ingredients.
	/// </summary>
	public static bool StringPassesDerivedItemFilter(string param, ProtoDynamicQuestFilter filter)
	{
		if (param == null || filter.filterParams == null)
		{
			return false;
		}
		return IsDerivedFrom(param, new HashSet<string>(filter.filterParams), new HashSet<string>());
	}

	private static bool IsDerivedFrom(string itemId, HashSet<string> sources, HashSet<string> visited)
	{
		if (sources.Contains(itemId))
		{
			return true;
		}
		if (!visited.Add(itemId))
		{
			return false;
		}
		ProtoInventoryItem item = PelneVexDatabase.GetDataByTypeAndId<ProtoInventoryItem>(itemId);
		if (item == null || item.purchaseCosts == null)
		{
			return false;
		}
		foreach (KeyValuePair<string, int> cost in item.purchaseCosts)
		{
			if (cost.Key != itemId && IsDerivedFrom(cost.Key, sources, visited))
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Each filter param must occur among the values at least its frequency times.
	/// </summary>
	public static bool StringsPassCountFilter(string[] values, ProtoDynamicQuestFilter filter)
	{
		if (filter.filterParams == null || filter.paramFrequencies == null)
		{
			return true;
		}
		int count = Mathf.Min(filter.filterParams.Length, filter.paramFrequencies.Length);
		for (int i = 0; i < count; i++)
		{
			int found = 0;
			for (int j = 0; j < values.Length; j++)
			{
				if (values[j] == filter.filterParams[i])
				{
					found++;
				}
			}
			if (found < filter.paramFrequencies[i])
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Each filter param (a category) must be among the categories of at least its frequency of
	/// tasks.
	/// </summary>
	public static bool CategoriesPassCountFilter(string[][] taskCategories, ProtoDynamicQuestFilter filter)
	{
		if (filter.filterParams == null || filter.paramFrequencies == null)
		{
			return true;
		}
		int count = Mathf.Min(filter.filterParams.Length, filter.paramFrequencies.Length);
		for (int i = 0; i < count; i++)
		{
			int found = 0;
			for (int j = 0; j < taskCategories.Length; j++)
			{
				if (taskCategories[j] != null && System.Array.IndexOf(taskCategories[j], filter.filterParams[i]) >= 0)
				{
					found++;
				}
			}
			if (found < filter.paramFrequencies[i])
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// The proto data id a param stands for: a group of mills or workshops names the first mill or
	/// workshop of that group; any other param is an id already.
	/// </summary>
	public static string GetProtoDataIdFromParam(string param, ParamLocClass locClass)
	{
		switch (locClass)
		{
		case ParamLocClass.ProtoMillGroup:
			return GetIdOfGroup<ProtoMill>(param);
		case ParamLocClass.ProtoWorkshopGroup:
			return GetIdOfGroup<ProtoWorkshop>(param);
		}
		return param;
	}

	private static string GetIdOfGroup<T>(string groupName) where T : ProtoMarketItem
	{
		if (PelneVexDatabase.GetDataByTypeAndId<T>(groupName) != null)
		{
			return groupName;
		}
		Dictionary<string, T> all = PelneVexDatabase.GetDataByType<T>();
		if (all != null)
		{
			foreach (T data in all.Values)
			{
				if (data.groupName == groupName)
				{
					return data.id;
				}
			}
		}
		return groupName;
	}

	private static ProtoData GetParamData(string param, ParamLocClass locClass)
	{
		if (string.IsNullOrEmpty(param))
		{
			return null;
		}
		string id = GetProtoDataIdFromParam(param, locClass);
		switch (locClass)
		{
		case ParamLocClass.ProtoRuin:
			return PelneVexDatabase.GetDataByTypeAndId<ProtoRuin>(id);
		case ParamLocClass.ProtoHero:
			return PelneVexDatabase.GetDataByTypeAndId<ProtoHero>(id);
		case ParamLocClass.ProtoInventoryItem:
			return PelneVexDatabase.GetDataByTypeAndId<ProtoInventoryItem>(id);
		case ParamLocClass.ProtoCrop:
			return PelneVexDatabase.GetDataByTypeAndId<ProtoCrop>(id);
		case ParamLocClass.ProtoMillGroup:
			return PelneVexDatabase.GetDataByTypeAndId<ProtoMill>(id);
		case ParamLocClass.ProtoWorkshopGroup:
			return PelneVexDatabase.GetDataByTypeAndId<ProtoWorkshop>(id);
		}
		return null;
	}

	/// <summary>
	/// The player level that unlocks what the param stands for; 0 when it has none.
	/// </summary>
	public static int GetParamLevelUnlock(string param, ParamLocClass locClass)
	{
		ProtoData data = GetParamData(param, locClass);
		ProtoInventoryItem item = data as ProtoInventoryItem;
		if (item != null)
		{
			return item.levelUnlock;
		}
		ProtoCrop crop = data as ProtoCrop;
		if (crop != null)
		{
			return crop.levelUnlock;
		}
		IProtoMarketItem marketItem = data as IProtoMarketItem;
		if (marketItem != null)
		{
			return marketItem.levelUnlock;
		}
		return 0;
	}

	/// <summary>
	/// The player has reached the param's unlock level, and for a group of mills or workshops has
	/// one of them on the farm.
	/// </summary>
	public static bool IsParamUseable(string param, ParamLocClass locClass)
	{
		if (SVLevelManager.Instance == null || SVLevelManager.Instance.Level < GetParamLevelUnlock(param, locClass))
		{
			return false;
		}
		if (locClass == ParamLocClass.ProtoMillGroup || locClass == ParamLocClass.ProtoWorkshopGroup)
		{
			return SVEntitiesManager.GetWorldEntitiesByGroupName(param).Count > 0;
		}
		return true;
	}

	/// <summary>
	/// Both params of the task are usable and its filter holds.
	/// </summary>
	public static bool IsTaskUnlocked(ProtoDynamicQuestTask taskData)
	{
		if (taskData == null)
		{
			return false;
		}
		if (!string.IsNullOrEmpty(taskData.param) && !IsParamUseable(taskData.param, taskData.paramLocClass))
		{
			return false;
		}
		if (!string.IsNullOrEmpty(taskData.param2) && !IsParamUseable(taskData.param2, taskData.param2LocClass))
		{
			return false;
		}
		return taskData.filterExpression.EvaluateOrDefault(true);
	}

	/// <summary>
	/// Seconds one unit of the task takes: the task's own time per unit, else the creation time of
	/// the item it asks for; 0 when neither is known.
	/// </summary>
	public static int GetTimePerTaskUnit(ProtoDynamicQuestTask taskData)
	{
		int time = taskData.timePerUnitExpression.EvaluateOrDefault(0);
		if (time > 0)
		{
			return time;
		}
		ProtoInventoryItem item = null;
		if (taskData.paramLocClass == ParamLocClass.ProtoInventoryItem)
		{
			item = PelneVexDatabase.GetDataByTypeAndId<ProtoInventoryItem>(taskData.param);
		}
		else if (taskData.param2LocClass == ParamLocClass.ProtoInventoryItem)
		{
			item = PelneVexDatabase.GetDataByTypeAndId<ProtoInventoryItem>(taskData.param2);
		}
		return item != null ? Mathf.Max(item.creationTimeSeconds, 0) : 0;
	}

	/// <summary>
	/// Mends a dynamic quest read back from a save: it has tasks and rewards (maybe none), every
	/// task is dynamic and asks for at least one unit, and progress stays within the amount.
	/// </summary>
	public static void ValidateAndFix(ProtoQuest quest)
	{
		quest.isDynamic = true;
		if (quest.tasks == null)
		{
			quest.tasks = new ProtoQuestTask[0];
		}
		if (quest.rewards == null)
		{
			quest.rewards = new ProtoQuestReward[0];
		}
		for (int i = 0; i < quest.tasks.Length; i++)
		{
			ProtoQuestTask task = quest.tasks[i];
			if (task == null)
			{
				continue;
			}
			task.isDynamic = true;
			task.amount = Mathf.Max(task.amount, 1);
			task.runtimeProgress = Mathf.Clamp(task.runtimeProgress, 0, task.amount);
		}
	}

	/// <summary>
	/// The task's text: its loc key (and the suffix) in the quest package, with the amount and the
	/// names of its params.
	/// </summary>
	public static string GetLocalizedDescriptionForTask(ProtoQuestTask task, string locKeySuffix)
	{
		ProtoDynamicQuestTask taskData = GetTaskDataForTask(task);
		if (taskData == null || string.IsNullOrEmpty(taskData.locKey))
		{
			return string.Empty;
		}
		return ZLoc.T(LOC_PACKAGE, taskData.locKey + locKeySuffix, GetReplacements(task, taskData));
	}

	public static string GetLocalizedHintForTask(ProtoQuestTask task)
	{
		return GetLocalizedDescriptionForTask(task, HINT_SUFFIX);
	}

	private static Dictionary<string, object> GetReplacements(ProtoQuestTask task, ProtoDynamicQuestTask taskData)
	{
		Dictionary<string, object> replacements = new Dictionary<string, object>();
		replacements["amount"] = task.amount;
		ProtoData param = GetParamData(task.param, taskData.paramLocClass);
		if (param != null)
		{
			replacements["param"] = param.GetItemNameToken(task.amount);
		}
		ProtoData param2 = GetParamData(task.param2, taskData.param2LocClass);
		if (param2 != null)
		{
			replacements["param2"] = param2.GetItemNameToken(task.amount);
		}
		return replacements;
	}
}
