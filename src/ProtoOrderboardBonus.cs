/*
 * Configures a bonus with an XP total, fill count, buy-through cost, level and rewards with
 * chances, plus untagged runtime fields for progress, fills and time until expiry.
 */
using System;
using System.Collections.Generic;
using ProtoBuf;



[ProtoContract()]
public class ProtoOrderboardBonusReward
{
    private KeyValuePair<string, int> _bonusReward = default(KeyValuePair<string, int>);

    /// <summary>
    /// Builds the pair from rewardId and rewardAmount on first read and caches it, so later changes
    /// to those fields are not seen; if rewardId is null and rewardAmount is 0 the pair equals the
    /// default and is rebuilt on each read.
    /// </summary>
    private KeyValuePair<string, int> BonusReward
    {
        get
        {
            if (_bonusReward.Equals(default(KeyValuePair<string, int>)))
            {
                _bonusReward = new KeyValuePair<string, int>(rewardId, rewardAmount);
            }

            return _bonusReward;
        }
    }

    [ProtoMember(1, IsRequired = false)]
    public string rewardId;
    [ProtoMember(2, IsRequired = false)]
    public int rewardAmount;
    [ProtoMember(3, IsRequired = false)]
    public float chance;
}
[ProtoContract]
[ProtoDerivedFromData(232, typeof(ProtoData))]
public class ProtoOrderboardBonus : ProtoData
{
    [ProtoMember(2, IsRequired = false)]
    public int totalXP;
    [ProtoMember(3, IsRequired = false)]
    public int numberofFills;
    [ProtoMember(4, IsRequired = false)]
    public int buythroughCost;
    [ProtoMember(5, IsRequired = false)]
    public ProtoOrderboardBonusReward[] rewards;
    [ProtoMember(6, IsRequired = false)]
    public int level;

    public int runtimeProgress;
    public int runtimeNumberOfFills;
    public float runtimeTimeUntilExpiry;
}
