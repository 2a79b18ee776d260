/*
 * Extends ProtoEventV2 as a weekly challenge event under derived tag 258, with challenge and
 * cooldown times, a points item, slots per tier, thresholds, reward tiers, an icon and tournament
 * configs.
 */
using ProtoBuf;

[ProtoDerivedFromData(258, typeof(ProtoEventV2))]
[ProtoContract]
public class ProtoWeeklyChallengeEventV2 : ProtoEventV2
{
	/// <summary>
	/// Unlike most reference validators here, this one passes true as its second argument.
	/// </summary>
	[ProtoMember(1002, IsRequired = false)]
	[ProtoIdReferenceValidator(typeof(ProtoInventoryItem), true, null)]
	public string eventPointsItemId;

	[ProtoMember(1003, IsRequired = false)]
	public int numSlotsPerTier;

	[ProtoMember(1004, IsRequired = false)]
	public ProtoWeeklyChallengeEventV2Threshold[] thresholds;

	[ProtoMember(1005, IsRequired = false)]
	public ProtoWeeklyChallengeRewardTier[] rewardTiers;

	[ProtoMember(1006, IsRequired = false)]
	public string challengeIcon;

	[ProtoMember(1007, IsRequired = false)]
	public ProtoWeeklyChallengeTournament[] tournamentConfigs;

	/// <summary>
	/// Both times are longs, named in seconds.
	/// </summary>
	[ProtoMember(1000, IsRequired = false)]
	public long challengeTimeSeconds { get; set; }

	[ProtoMember(1001, IsRequired = false)]
	public long coolDownTimeSeconds { get; set; }
}
