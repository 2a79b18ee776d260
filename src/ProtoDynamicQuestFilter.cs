/*
 * Filters quests by a fiction filter type, with parameter strings and integer frequencies held in
 * two separate arrays.
 */
using ProtoBuf;

[ProtoContract]
public class ProtoDynamicQuestFilter
{
	[ProtoMember(1, IsRequired = false)]
	public QuestFictionFilterType filterType { get; set; }

	[ProtoMember(2, IsRequired = false)]
	public string[] filterParams { get; set; }

	[ProtoMember(3, IsRequired = false)]
	public int[] paramFrequencies { get; set; }
}
