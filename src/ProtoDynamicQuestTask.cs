/*
 * Defines one task template that dynamic quests draw from, as a ProtoData subtype registered under
 * tag 257 and checked by its own validator. Its categories and the xor lists group tasks and set
 * them apart, the param fields and possibleParams choose what the task targets, and several
 * expressions give the amount, the time and the prices. The integer expressions are validated over
 * 0 to int.MaxValue and the float multipliers over 0 to float.MaxValue. amountCapExpression and
 * filterExpression have no range validator.
 */
using ProtoBuf;

[ProtoDynamicTaskValidator]
[ProtoDerivedFromData(257, typeof(ProtoData))]
[ProtoContract]
public class ProtoDynamicQuestTask : ProtoData
{
	/// <summary>
	/// Categories and the two xor lists are string arrays marked to skip spreadsheet column
	/// mapping.
	/// </summary>
	[SkipSpreadsheetColumnMapping]
	[ProtoMember(2, IsRequired = false)]
	public string[] categories { get; set; }

	[ProtoMember(3, IsRequired = false)]
	public QuestTaskType type { get; set; }

	[ProtoMember(4, IsRequired = false)]
	public string subType { get; set; }

	[IconReferenceValidator]
	[ProtoMember(5, IsRequired = false)]
	public string genericIcon { get; set; }

	[ProtoMember(6, IsRequired = false)]
	public ParamChoiceTarget paramChoiceTarget { get; set; }

	[ProtoMember(7, IsRequired = false)]
	public ParamChoiceType paramChoiceType { get; set; }

	[ProtoMember(8, IsRequired = false)]
	public string param { get; set; }

	[ProtoMember(9, IsRequired = false)]
	public string param2 { get; set; }

	[ProtoMember(10, IsRequired = false)]
	public ProtoDynamicQuestTaskParam[] possibleParams { get; set; }

	[StringReferenceValidator("Quest", 0, false)]
	[ProtoMember(11, IsRequired = false)]
	public string locKey { get; set; }

	[ProtoMember(12, IsRequired = false)]
	public ParamLocClass paramLocClass { get; set; }

	[ProtoMember(13, IsRequired = false)]
	public ParamLocClass param2LocClass { get; set; }

	/// <summary>
	/// The int range validators here all use the same arguments (0, int.MaxValue, 0), so a negative
	/// amount, price or time per unit fails validation.
	/// </summary>
	[ProtoMember(14, IsRequired = false)]
	[ExpressionIntRangeValidator(0, int.MaxValue, 0)]
	public ProtoExpression amountBaseExpression { get; set; }

	[ProtoMember(15, IsRequired = false)]
	[ExpressionIntRangeValidator(0, int.MaxValue, 0)]
	public ProtoExpression hardSkipPrice { get; set; }

	[ProtoMember(16, IsRequired = false)]
	[ExpressionIntRangeValidator(0, int.MaxValue, 0)]
	public ProtoExpression softSkipPrice { get; set; }

	/// <summary>
	/// The float multipliers are also bounded below by zero but have no upper limit short of
	/// float.MaxValue.
	/// </summary>
	[ExpressionFloatRangeValidator(0f, float.MaxValue, 0f)]
	[ProtoMember(17, IsRequired = false)]
	public ProtoExpression rewardValueMultiplier { get; set; }

	[ProtoMember(18, IsRequired = false)]
	[ExpressionIntRangeValidator(0, int.MaxValue, 0)]
	public ProtoExpression timePerUnitExpression { get; set; }

	[ProtoMember(19, IsRequired = false)]
	[ExpressionFloatRangeValidator(0f, float.MaxValue, 0f)]
	public ProtoExpression amountMultiplierExpression { get; set; }

	/// <summary>
	/// Unlike the amount expressions above, the cap has no range validator.
	/// </summary>
	[ProtoMember(20, IsRequired = false)]
	public ProtoExpression amountCapExpression { get; set; }

	[SkipSpreadsheetColumnMapping]
	[ProtoMember(21, IsRequired = false)]
	public string[] xorCategories { get; set; }

	[SkipSpreadsheetColumnMapping]
	[ProtoMember(22, IsRequired = false)]
	public string[] xorTaskIds { get; set; }

	[ProtoMember(23, IsRequired = false)]
	public ProtoExpression filterExpression { get; set; }
}
