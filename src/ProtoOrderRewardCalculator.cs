/*
 * Contract for a reward calculator: type is always written, while xpRatioRange, the multipliers,
 * the chances and the loot table are optional and dropped from output at their defaults.
 */
using System;

[ProtoBuf.ProtoContract()]
public class ProtoOrderRewardCalculator
{
    [ProtoBuf.ProtoMember(1, IsRequired = true)]
    public RewardCalculatorType type { get; set; }

    [ProtoBuf.ProtoMember(11)]
    public Range<float> xpRatioRange { get; set; }

    [ProtoBuf.ProtoMember(12)]
    public float staticMultiplier { get; set; }

    [ProtoBuf.ProtoMember(13)]
    public float[] dynamicMultipliers { get; set; }

    [ProtoBuf.ProtoMember(14)]
    public int[] dynamicMultiplierWeights { get; set; }

    [ProtoBuf.ProtoMember(21)]
    public float specialChance { get; set; }

    [ProtoBuf.ProtoMember(31)]
    public string additionalLootTable { get; set; }

    [ProtoBuf.ProtoMember(32)]
    public float lootTableChance { get; set; }
}
