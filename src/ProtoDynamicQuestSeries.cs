/*
 * Configures a series of dynamic quests as a ProtoData subtype registered under tag 256 and
 * checked by its own series validator. It holds the quest definitions and the task sources, along
 * with expressions for requirements, the number of quests, the maximum time and the target number
 * of sessions. It also names settings for history filters, flags for win and lose streaks,
 * notification keys and a quantity config. Three public arrays carry no ProtoMember attribute, so
 * they are never serialized and are left null until other code fills them.
 */
using ProtoBuf;

[ProtoContract]
[ProtoDerivedFromData(256, typeof(ProtoData))]
[ProtoDynamicSeriesValidator]
public class ProtoDynamicQuestSeries : ProtoData
{
	/// <summary>
	/// These three arrays have no initializer and are not cleared by the constructor, so they stay
	/// null until assigned.
	/// </summary>
	public ProtoDynamicQuest[] matchAllFilteredQuestDefinitions;
	public ProtoDynamicQuest[] filteredQuestDefinitions;
	public ProtoDynamicQuest[] genericQuestDefinitions;

	/// <summary>
	/// The constructor sets the four serialized arrays to empty, so code that loops over them gets
	/// zero items instead of null when nothing else assigns them.
	/// </summary>
	public ProtoDynamicQuestSeries()
	{
		questDefinitions = new ProtoDynamicQuest[0];
		guaranteeAtLeastOneTaskFromTheseCategories = new string[0];
		specificTaskSources = new ProtoDynamicQuestTaskSource[0];
		excludeCategories = new string[0];
	}

	[ProtoMember(2, IsRequired = false)]
	public ProtoDynamicQuest[] questDefinitions { get; set; }

	[ProtoMember(3, IsRequired = false)]
	public int activeSeconds { get; set; }

	[ProtoMember(4, IsRequired = false)]
	public int questLogPriority { get; set; }

	/// <summary>
	/// This id and the next two must each name a ProtoSetting, and each passes the same validator
	/// arguments.
	/// </summary>
	[ProtoIdReferenceValidator(typeof(ProtoSetting), false, null)]
	[ProtoMember(5, IsRequired = false)]
	public string questHistoryFilterSettingId { get; set; }

	[ProtoIdReferenceValidator(typeof(ProtoSetting), false, null)]
	[ProtoMember(6, IsRequired = false)]
	public string questTaskHistoryFilterSettingId { get; set; }

	[ProtoMember(7, IsRequired = false)]
	[ProtoIdReferenceValidator(typeof(ProtoSetting), false, null)]
	public string recentContentLevelRangeSettingId { get; set; }

	[ProtoMember(8, IsRequired = false)]
	public ProtoExpression requirementExpression { get; set; }

	[ProtoMember(9, IsRequired = false)]
	public ProtoExpression maxNumQuestsExpression { get; set; }

	[SkipSpreadsheetColumnMapping]
	[ProtoMember(10, IsRequired = false)]
	public string[] guaranteeAtLeastOneTaskFromTheseCategories { get; set; }

	/// <summary>
	/// Entries compare by taskId alone (see ProtoDynamicQuestTaskSource), so two sources with the
	/// same id but different weights count as equal in hashed collections.
	/// </summary>
	[ProtoMember(11, IsRequired = false)]
	public ProtoDynamicQuestTaskSource[] specificTaskSources { get; set; }

	[ProtoMember(13, IsRequired = false)]
	public string longestWinStreakFlagName { get; set; }

	[ProtoMember(14, IsRequired = false)]
	public string winStreakFlagName { get; set; }

	[ProtoMember(15, IsRequired = false)]
	public string loseStreakFlagName { get; set; }

	[ProtoMember(16, IsRequired = false)]
	public string dynamicTuningPrefix { get; set; }

	/// <summary>
	/// Both notification keys are checked against the App string table, unlike the Dialogs keys
	/// that quests use.
	/// </summary>
	[ProtoMember(17, IsRequired = false)]
	[StringReferenceValidator("App", 0, true)]
	public string notifLocKey { get; set; }

	[ProtoMember(18, IsRequired = false)]
	public ProtoExpression maxTimeSecondsExpression { get; set; }

	[ProtoMember(19, IsRequired = false)]
	public ProtoExpression targetNumSessionsExpression { get; set; }

	[ProtoMember(20, IsRequired = false)]
	public bool useAllTasks { get; set; }

	[ProtoMember(21, IsRequired = false)]
	public int defaultTaskWeight { get; set; }

	[ProtoMember(22, IsRequired = false)]
	[SkipSpreadsheetColumnMapping]
	public string[] excludeCategories { get; set; }

	[ProtoMember(23, IsRequired = false)]
	[StringReferenceValidator("App", 0, true)]
	public string almostDoneNotifLocKey { get; set; }

	[ProtoMember(24, IsRequired = false)]
	public int almostDoneNotifSeconds { get; set; }

	[ProtoMember(25, IsRequired = false)]
	public ProtoDQQuantityConfig dqTaskQuantityConfig { get; set; }
}
