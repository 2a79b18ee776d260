/// <summary>
/// The different types of bonus quests.
/// QuestWithIntermediateRewards: Each quest has its own rewards, which are retrieved when the quest is fulfilled.
/// SingleRepeatableQuest: If this is a replayable quest and there are no freeQuests, then it is a single quest that gives
/// rewards each time that you fulfill it.
/// MultiRepeatableQuest: A sequence of X quests that gives rewards each time that a quest is fulfilled. The sequence is considered
/// complete when the last one is fulfilled, and then it does not loop back to the beginning.
/// MultiQuestWithLastRepaeatable: A sequence of quests that have rewards where the last quest is repeatable.
/// </summary>
public enum BonusQuestType
{
	/// <summary>
	/// Declaration order sets the numbers 0 to 3, so QuestWithIntermediateRewards is the zero
	/// default. Add new types at the end to keep existing numbers.
	/// </summary>
	QuestWithIntermediateRewards,
	SingleRepeatableQuest,
	MultiRepeatableQuest,
	MultiQuestWithLastRepeatable
}
