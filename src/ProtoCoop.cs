/*
 * Describes a coop event as a ProtoEventV2 subtype. It adds a list of challenges and themes, a
 * mega reward condition and loot table, an event point item, and extra dialog prefab names. It
 * overrides three of the base dialog properties. Challenges and themes are nested contracts
 * serialized inside the event.
 */
using UnityEngine;
using ProtoBuf;

[ProtoDerivedFromData(0xEE, typeof(ProtoEventV2))]
[ProtoContract]
public class ProtoCoopEventV2 : ProtoEventV2, IProtoCoopChallengeGroup
{
	/// <summary>
	/// The event members are auto-properties, which protobuf-net serializes by their ProtoMember
	/// tags just as it does fields.
	/// </summary>
	[ProtoMember(1000, IsRequired=false)]
	public ProtoCoopChallenge[] challenges { get; set; }
	[ProtoMember(1001, IsRequired=false)]
	public ProtoCoopChallengeTheme[] themes { get; set; } 
	[ProtoMember(1002, IsRequired=false)]
	public ProtoExpression megaRewardWinCondition { get; set; }
	[ProtoMember(1003, IsRequired=false)]
	public string megaRewardLootTableId { get; set; }
	[ProtoMember(1004, IsRequired=false)]
	[ProtoIdReferenceValidator(typeof(ProtoInventoryItem), true)]
	public string eventPointItemId { get; set;}
	[ProtoMember(1005, IsRequired=false)]
	public string currentChallengeZRuntime { get; set; }

	/// <summary>
	/// These overrides reuse the base tags 100 to 102, so they fill the same wire fields as in
	/// ProtoEventV2. The validator attributes on the base declarations are not repeated here.
	/// </summary>
	[ProtoMember(100, IsRequired=false)]
	public override string GemDialog { get; set; }

	[ProtoMember(101, IsRequired=false)]
	public override string RewardDialog { get; set; }

	[ProtoMember(102, IsRequired=false)]
	public override string CleanupDialog { get; set; }

	/// <summary>
	/// Dialogs added by this event type use tags from 1100 up.
	/// </summary>
	[ProtoMember(1100, IsRequired=false)]
	public string ChallengeRewardDialog { get; set; }

	[ProtoMember(1101, IsRequired=false)]
	public string ChallengeLostDialog { get; set; }

	// Boost prefabs
	[ProtoMember(1102, IsRequired=false)]
	public string BoostDialog { get; set; }

	// Prize Box prefabs
	[ProtoMember(1103, IsRequired=false)]
	public string PrizeBoxDialog { get; set; }
}

[ProtoContract]
public class ProtoCoopChallenge
{
	/// <summary>
	/// duration, startTime and jackpotMultiplier are held as ProtoExpression values rather than
	/// literal numbers. baseGoal, maxContribution and maxNumOfOrders read as 0 when omitted.
	/// </summary>
	[ProtoMember(2, IsRequired=false)]
	public string challengeId;
	[ProtoMember(3, IsRequired=false)]
	public ProtoExpression duration;
	[ProtoMember(4, IsRequired=false)]
	public string rewardsLootTableId;
 	[ProtoMember(5, IsRequired=false)]
	public int baseGoal;
	[ProtoMember(6, IsRequired=false)]
	public int maxContribution;
	[ProtoMember(7, IsRequired=false)]
	public int maxNumOfOrders;
	[ProtoMember(8, IsRequired=false)]
	public ProtoExpression startTime;
	[ProtoMember(9, IsRequired=false)]
	public string guildCurrencyName;
	[ProtoMember(10, IsRequired=false)]
	public ProtoExpression jackpotMultiplier;
}

/// <summary>
/// A theme is three plain strings, none of them validated here.
/// </summary>
[ProtoContract]
public class ProtoCoopChallengeTheme
{
	[ProtoMember(2, IsRequired=false)]
	public string themeId;
	[ProtoMember(3, IsRequired=false)]
	public string merchantName;
	[ProtoMember(4, IsRequired=false)]
	public string themeIcon;
}
