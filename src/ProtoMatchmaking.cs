/*
 * Serialized matchmaking configuration kept as flat fields. It holds bucket strings and keys for
 * MAD, login and level buckets with their medians and weight fallbacks, incentive and co-op flags
 * and keys, experiment names, two long intervals, and member count limits. Only
 * keyPickIncentiveKey is optional; every other member is required.
 */
using ProtoBuf;

[ProtoContract]
[ProtoDerivedFromData(280, typeof(ProtoData))]
public class ProtoMatchmaking : ProtoData
{
	[ProtoMember(2, IsRequired = true)]
	public string incentivizedKeyGrantFlag;
	[ProtoMember(3, IsRequired = true)]
	public string coOpIncentiveReward;
	[ProtoMember(4, IsRequired = true)]
	public int coOpIncentiveAmount;
	[ProtoMember(5, IsRequired = true)]
	public string incentivizedkeyGrantIcon;
	[ProtoMember(6, IsRequired = true)]
	public string MADBuckets;
	[ProtoMember(7, IsRequired = true)]
	public string LoginsBuckets;
	[ProtoMember(8, IsRequired = true)]
	public string LevelBuckets;
	[ProtoMember(9, IsRequired = true)]
	public string masterOnOff;
	[ProtoMember(10, IsRequired = true)]
	public string madBucketKey;
	[ProtoMember(11, IsRequired = true)]
	public string loginBucketKey;
	[ProtoMember(12, IsRequired = true)]
	public string levelBucketKey;
	[ProtoMember(13, IsRequired = true)]
	public string timestampKey;
	[ProtoMember(14, IsRequired = true)]
	public string dataCollectionExperiment;
	[ProtoMember(15, IsRequired = true)]
	public string medianMadBucketKey;
	[ProtoMember(16, IsRequired = true)]
	public string medianLoginBucketKey;
	[ProtoMember(17, IsRequired = true)]
	public string medianLevelBucketKey;
	[ProtoMember(18, IsRequired = true)]
	public long alliancePlayerValuesUpdateFrequency;
	[ProtoMember(19, IsRequired = true)]
	public string coOpsFTUEID;
	[ProtoMember(20, IsRequired = true)]
	public string MADWeightFallback;
	[ProtoMember(21, IsRequired = true)]
	public string LoginsWeightFallback;
	[ProtoMember(22, IsRequired = true)]
	public string CurrentLevelWeightFallback;
	[ProtoMember(23, IsRequired = true)]
	public string coOpStateDuringRampFlag;
	[ProtoMember(24, IsRequired = true)]
	public long keyPickIncentiveCoolDown;
	/// <summary>
	/// This is the only optional member, so it can be absent after deserialization and left null.
	/// </summary>
	[ProtoMember(25, IsRequired = false)]
	public string keyPickIncentiveKey;
	[ProtoMember(26, IsRequired = true)]
	public string joinCoOpMOTDExperiment;
	
	/// <summary>
	/// Minimum and maximum member counts are separate required ints, and nothing in this type
	/// checks that the minimum does not exceed the maximum.
	/// </summary>
	[ProtoMember(27, IsRequired = true)]
	public int minimumNumberOfMembers;
	
	[ProtoMember(28, IsRequired = true)]
	public int maximumNumberOfMembers;
	
	[ProtoMember(29, IsRequired = true)]
	public string guildInviteStatus;
}
