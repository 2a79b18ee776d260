/// <summary>
/// One event of the event board: its data, its times, and its progress through its milestones.
/// Progress is the event quest's task progress; each milestone adds its amount to the target,
/// and each has a loot table paid when it is passed.
/// </summary>
public class EventBoardEvent
{
	public EventBoardEvent(ProtoEventBoardEvent data)
	{
		Data = data;
	}

	public ProtoEventBoardEvent Data { get; private set; }

	public long StartTimestampEvaluated
	{
		get { return Data.startTimestamp != null ? Data.startTimestamp.EvaluateOrDefault(0L) : 0L; }
	}

	public long StopTimestampEvaluated
	{
		get { return Data.stopTimestamp != null ? Data.stopTimestamp.EvaluateOrDefault(0L) : 0L; }
	}

	/// <summary>
	/// Running now and its requirements hold.
	/// </summary>
	public bool IsActive
	{
		get
		{
			long now = SVTime.CurrentUnix();
			return now >= StartTimestampEvaluated && now < StopTimestampEvaluated && (Data.activeRequirementsExpression == null || Data.activeRequirementsExpression.EvaluateOrDefault(true));
		}
	}

	/// <summary>
	/// Running now and would be shown if the player met the active requirements.
	/// </summary>
	public bool WouldBeActive
	{
		get
		{
			long now = SVTime.CurrentUnix();
			return now >= StartTimestampEvaluated && now < StopTimestampEvaluated && (Data.wouldBeActiveRequirementsExpression == null || Data.wouldBeActiveRequirementsExpression.EvaluateOrDefault(true));
		}
	}

	private ProtoQuest Quest
	{
		get { return SVQuestManager.Instance != null && !string.IsNullOrEmpty(Data.questId) ? SVQuestManager.Instance.GetQuest(Data.questId) : null; }
	}

	/// <summary>
	/// The progress made: the event quest's task progress.
	/// </summary>
	public int GetMilestoneProgress()
	{
		ProtoQuest quest = Quest;
		int progress = 0;
		if (quest != null && quest.tasks != null)
		{
			foreach (ProtoQuestTask task in quest.tasks)
			{
				progress += task.runtimeProgress;
			}
		}
		return progress;
	}

	/// <summary>
	/// The stat the event counts: its quest's first task param, "no_event" without a quest.
	/// </summary>
	public string GetEventTypeStat()
	{
		ProtoQuest quest = Quest;
		if (quest == null || quest.tasks == null || quest.tasks.Length == 0)
		{
			return "no_event";
		}
		return quest.tasks[0].param;
	}

	private int MilestoneCount
	{
		get { return Data.milestones != null ? Data.milestones.Length : 0; }
	}

	/// <summary>
	/// The milestone being worked toward; the milestone count once all are passed.
	/// </summary>
	public int CurrentMilestoneIndex
	{
		get
		{
			int progress = GetMilestoneProgress();
			int total = 0;
			for (int i = 0; i < MilestoneCount; i++)
			{
				total += Data.milestones[i];
				if (progress < total)
				{
					return i;
				}
			}
			return MilestoneCount;
		}
	}

	/// <summary>
	/// The sum of the milestones passed.
	/// </summary>
	public int PastTotalMilestones
	{
		get
		{
			int total = 0;
			int current = CurrentMilestoneIndex;
			for (int i = 0; i < current && i < MilestoneCount; i++)
			{
				total += Data.milestones[i];
			}
			return total;
		}
	}

	/// <summary>
	/// The amount of the milestone being worked toward, 0 once all are passed.
	/// </summary>
	public int CurrentIncrementalMilestone
	{
		get
		{
			int current = CurrentMilestoneIndex;
			return current < MilestoneCount ? Data.milestones[current] : 0;
		}
	}

	/// <summary>
	/// How far into the current milestone the progress is, 0..1; 1 once all are passed.
	/// </summary>
	public float GetMilestoneProgressRatio()
	{
		int increment = CurrentIncrementalMilestone;
		if (increment <= 0)
		{
			return 1f;
		}
		return UnityEngine.Mathf.Clamp01((float)(GetMilestoneProgress() - PastTotalMilestones) / increment);
	}

	private static string At(string[] values, int index)
	{
		return values != null && index >= 0 && index < values.Length ? values[index] : null;
	}

	private ProtoData GetMilestoneLoot(int index)
	{
		string lootTableId = At(Data.milestoneLootTables, index);
		return string.IsNullOrEmpty(lootTableId) ? null : PelneVexDatabase.GetDataByID(lootTableId);
	}

	/// <summary>
	/// The milestone's reward: its loot table id.
	/// </summary>
	public string GetMilestoneRewardID(int index)
	{
		return At(Data.milestoneLootTables, index);
	}

	public string GetMilestoneRewardIcon(int index)
	{
		IProtoLootTable loot = GetMilestoneLoot(index) as IProtoLootTable;
		return loot != null ? loot.icon : null;
	}

	/// <summary>
	/// One reward per milestone.
	/// </summary>
	public int GetMilestoneRewardQuantity(int index)
	{
		return GetMilestoneLoot(index) != null ? 1 : 0;
	}

	public string GetMilestoneIncompleteIcon(int index)
	{
		return At(Data.milestoneIncompleteIcons, index);
	}

	public string GetMilestoneIncompleteRewardId(int index)
	{
		return At(Data.milestoneIncompleteRewardId, index);
	}
}
