/*
 * Names a task by id with a weight. The class is also its own equality comparer, and that comparer
 * looks at taskId only, so weight plays no part in equality or hashing.
 */
using System.Collections.Generic;
using ProtoBuf;

[ProtoContract]
public class ProtoDynamicQuestTaskSource : IEqualityComparer<ProtoDynamicQuestTaskSource>
{
	[ProtoMember(1, IsRequired = false)]
	public string taskId { get; set; }

	[ProtoMember(2, IsRequired = false)]
	public int weight { get; set; }

	public bool Equals(ProtoDynamicQuestTaskSource x, ProtoDynamicQuestTaskSource y)
	{
		return x.taskId == y.taskId;
	}

	public int GetHashCode(ProtoDynamicQuestTaskSource source)
	{
		// A source whose taskId is null has no hash code here, because the call is made on a null
		// reference.
		return source.taskId.GetHashCode();
	}
}
