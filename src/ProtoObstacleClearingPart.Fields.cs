/*
 * A field-backed clearing part: a cost item and amount, weighted loot-table pairs under tag 3, and
 * two reward-display strings.
 */
using System.Collections.Generic;
using ProtoBuf;

[ProtoContract]
public class ProtoObstacleClearingPart
{
	[ProtoMember(1)]
	public string costItem;

	[ProtoMember(2)]
	public int costAmount;

	[ProtoMember(3)]
	public KeyValuePair<string, int>[] multiRollLoottables;

	[ProtoMember(4)]
	public string showRewardInUiItem;

	[ProtoMember(5)]
	public string showRewardTooltipPrefix;
}
