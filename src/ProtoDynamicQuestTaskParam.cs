/*
 * Gives one candidate parameter for a task, with expressions for filtering and weighting it.
 */
using ProtoBuf;

[ProtoContract]
public class ProtoDynamicQuestTaskParam
{
	[ProtoMember(1, IsRequired = false)]
	public string param { get; set; }

	[ProtoMember(2, IsRequired = false)]
	public ProtoExpression filterExpression { get; set; }

	[ProtoMember(3, IsRequired = false)]
	public ProtoExpression weightExpression { get; set; }
}
