using ProtoBuf;

/// <summary>
/// The older leaderboard setup: when it runs, the server key of its board, how a player's tier is
/// chosen, and the rewards of each tier.
/// </summary>
[ProtoContract]
public class ProtoLeaderboardLegacy
{
	[ProtoMember(1, IsRequired = false)]
	public ProtoExpression startTime;

	[ProtoMember(2, IsRequired = false)]
	public ProtoExpression endTime;

	[ProtoMember(3, IsRequired = false)]
	public string leaderboardServerKey;

	[ProtoMember(4, IsRequired = false)]
	public ProtoExpression tierSelector;

	[ProtoMember(5, IsRequired = false)]
	public string leaderboardOverrideZruntime;

	[ProtoMember(6, IsRequired = false)]
	public ProtoLeaderboardRewardTier[] rewardTiers;

	[ProtoMember(7, IsRequired = false)]
	public string inventoryPointKey;
}
