/*
 * Defines two nested leaderboard contracts: a stage that names a leaderboard id, and a reward tier
 * that links a tier id to a loot table, an icon and a rank percentile.
 */
using UnityEngine;
using ProtoBuf;

[ProtoContract]
public class ProtoLeaderboardStage
{
	[ProtoMember(2, IsRequired=false)]
	public string leaderboardId;
}

[ProtoContract]
public class ProtoLeaderboardRewardTier
{
	[ProtoMember(2, IsRequired=false)]
	public string tierId;
	[ProtoMember(3, IsRequired=false)]
	public string lootTableId;
	[ProtoMember(4, IsRequired=false)]
	public string iconName;
	/// <summary>
	/// rankPercentile is a float with no range validator in this class.
	/// </summary>
	[ProtoMember(5, IsRequired=false)]
	public float rankPercentile;
}
