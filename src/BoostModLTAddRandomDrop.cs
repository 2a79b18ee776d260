using System.Collections.Generic;
using ProtoBuf;

/// <summary>
/// Adds a chance drop of itemId to the loot table lootTableId; dropRateExpression names the
/// chance and firstTimeFlag the flag of a first-time drop.
/// </summary>
[ProtoContract, ProtoDerivedFromData(779, typeof(ProtoBoostModifier))]
public class BoostModLTAddRandomDrop : ProtoBoostModifier
{
	[ProtoMember(8, IsRequired = false)]	public string lootTableId;
	[ProtoMember(9, IsRequired = false)]	public string itemId;
	[ProtoMember(10, IsRequired = false)]	public string dropRateExpression;
	[ProtoMember(11, IsRequired = false)]	public string firstTimeFlag;

	public BoostModLTAddRandomDrop()
	{
		type = BoostModifierType.LootTable_AddRandomDrop;
	}

	/// <summary>
	/// Parameter: loot table id.
	/// </summary>
	public override bool DoesApply(object valueToBoost, params object[] parameters)
	{
		return BoostModMatch.Matches(lootTableId, parameters, 0);
	}

	public override void InitializeFromConfig(Dictionary<string, object> config)
	{
		base.InitializeFromConfig(config);
		lootTableId = config.GetOrDefault<string>("lootTableId", null);
		itemId = config.GetOrDefault<string>("itemId", null);
		dropRateExpression = config.GetOrDefault<string>("dropRateExpression", null);
		firstTimeFlag = config.GetOrDefault<string>("firstTimeFlag", null);
	}
}
