/*
 * Defines a timed event board event as a ProtoData subtype registered under tag 252 and checked by
 * its own validator. It holds the event's id, type and start and stop timestamps as required
 * members, plus milestone thresholds with their loot tables, icons and reward ids. It also holds
 * description and bonus text keys, requirement expressions and references to a boost and a quest.
 */
using ProtoBuf;

[ProtoContract]
[ProtoDerivedFromData(252, typeof(ProtoData))]
[ProtoEventBoardEventValidator]
public class ProtoEventBoardEvent : ProtoData
{
	[ProtoMember(2, IsRequired = true)]
	public int eventID;

	[ProtoMember(3, IsRequired = true)]
	public EventBoardType type;

	/// <summary>
	/// Start and stop are expressions rather than fixed numbers, and both are required when
	/// reading.
	/// </summary>
	[ProtoMember(4, IsRequired = true)]
	public ProtoExpression startTimestamp;

	[ProtoMember(5, IsRequired = true)]
	public ProtoExpression stopTimestamp;

	/// <summary>
	/// The milestone values and the milestone string arrays are separate fields, and nothing in
	/// this class ties their lengths together.
	/// </summary>
	[ProtoMember(8, IsRequired = false)]
	public int[] milestones;

	[ProtoMember(9, IsRequired = false)]
	[ProtoIdArrayReferenceValidator(typeof(ProtoLootTable), false, null)]
	public string[] milestoneLootTables;

	[IconArrayReferenceValidator]
	[ProtoMember(10, IsRequired = false)]
	public string[] milestoneIncompleteIcons;

	[ProtoMember(11, IsRequired = false)]
	public string[] milestoneIncompleteRewardId;

	[ProtoMember(12, IsRequired = false)]
	[StringReferenceValidator("Dialogs", 0, true)]
	public string descriptionTitleKey;

	[StringReferenceValidator("Dialogs", 0, true)]
	[ProtoMember(13, IsRequired = false)]
	public string descriptionKey;

	[ProtoMember(14, IsRequired = false)]
	[IconReferenceValidator]
	public string icon;

	[ProtoMember(15, IsRequired = false)]
	[IconReferenceValidator]
	public string bonusIcon;

	[ProtoMember(16, IsRequired = false)]
	[StringReferenceValidator("Dialogs", 0, true)]
	public string bonusQuantityKey;

	[StringReferenceValidator("Dialogs", 0, true)]
	[ProtoMember(17, IsRequired = false)]
	public string bonusDescriptionKey;

	[ProtoMember(18, IsRequired = false)]
	public ProtoExpression activeRequirementsExpression;

	/// <summary>
	/// This is a second requirement expression, set apart from the active one.
	/// </summary>
	[ProtoMember(19, IsRequired = false)]
	public ProtoExpression wouldBeActiveRequirementsExpression;

	/// <summary>
	/// Tags 6 and 7 are declared last but are still read by their numbers, not by where they sit in
	/// the class.
	/// </summary>
	[ProtoMember(6, IsRequired = false)]
	[ProtoIdReferenceValidator(typeof(ProtoBoost), false, null)]
	public string sessionBoostId { get; set; }

	[ProtoMember(7, IsRequired = false)]
	[ProtoIdReferenceValidator(typeof(ProtoQuest), false, null)]
	public string questId { get; set; }
}
