/*
 * Describes one quest that a dynamic quest series can offer, serialized by protobuf-net with every
 * member optional. It refers to other data by id: the giver is checked against the hero ids, the
 * reward against loot table ids, and the reward text against the Dialogs string table. Four filter
 * objects sit beside a filter expression and the mustMatchAll flag, and the dialog and animation
 * names drive what the giver shows.
 */
using ProtoBuf;

[ProtoContract]
public class ProtoDynamicQuest
{
	[ProtoMember(1, IsRequired = false)]
	public string questId { get; set; }

	[ProtoMember(2, IsRequired = false)]
	[ProtoIdReferenceValidator(typeof(ProtoHero), false, null)]
	public string giverName { get; set; }

	[ProtoMember(3, IsRequired = false)]
	public ProtoExpression filterExpression { get; set; }

	/// <summary>
	/// The validator's false argument is passed the same way on the giver reference, so both id
	/// references share one setting.
	/// </summary>
	[ProtoIdReferenceValidator(typeof(ProtoLootTable), false, null)]
	[ProtoMember(4, IsRequired = false)]
	public string rewardLootTableId { get; set; }

	[ProtoMember(5, IsRequired = false)]
	public bool mustMatchAll { get; set; }

	/// <summary>
	/// This filter and the three below are nested objects, so they are marked to skip spreadsheet
	/// column mapping and are set some other way.
	/// </summary>
	[SkipSpreadsheetColumnMapping]
	[ProtoMember(6, IsRequired = false)]
	public ProtoDynamicQuestFilter typeFilter { get; set; }

	[ProtoMember(7, IsRequired = false)]
	[SkipSpreadsheetColumnMapping]
	public ProtoDynamicQuestFilter paramFilter { get; set; }

	[ProtoMember(8, IsRequired = false)]
	[SkipSpreadsheetColumnMapping]
	public ProtoDynamicQuestFilter categoryFilter { get; set; }

	[ProtoMember(9, IsRequired = false)]
	[SkipSpreadsheetColumnMapping]
	public ProtoDynamicQuestFilter idFilter { get; set; }

	[ProtoMember(10, IsRequired = false)]
	public string rewardIconOverride { get; set; }

	/// <summary>
	/// Of the quest's strings, only this one is checked against a string table; the two dialog keys
	/// below carry no reference validator.
	/// </summary>
	[StringReferenceValidator("Dialogs", 0, true)]
	[ProtoMember(11, IsRequired = false)]
	public string rewardTextOverride { get; set; }

	[ProtoMember(12, IsRequired = false)]
	public string progressDialog { get; set; }

	[ProtoMember(13, IsRequired = false)]
	public string completeDialog { get; set; }

	[ProtoMember(14, IsRequired = false)]
	public string giverProgressAnimation { get; set; }

	[ProtoMember(15, IsRequired = false)]
	public string giverCompletionAnimation { get; set; }

	[ProtoMember(16, IsRequired = false)]
	public bool rewardIsLootTable { get; set; }
}
