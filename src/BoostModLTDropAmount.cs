/*
 * Adds a fixed amount to a loot-table drop count when the caller's table and item ids match the
 * ids read from config. ApplyModifier leaves the match to DoesApply, which expects the table id
 * and then the item id as strings.
 */
using ProtoBuf;
using System.Collections.Generic;

[ProtoContract, ProtoDerivedFromData(783, typeof(ProtoBoostModifier))]
public class BoostModLTDropAmount : ProtoBoostModifier
{
	[ProtoMember(8, IsRequired = false)]	public string tableId;
	[ProtoMember(9, IsRequired = false)]	public string itemId;

	public BoostModLTDropAmount()
	{
		type = BoostModifierType.LootTable_DropAmount;
	}

	public override bool DoesApply(object valueToBoost, params object[] parameters)
	{
		// Parameter: LootTable ID, itemID
		if (parameters.Length < 2 || !(parameters[0] is string) || !(parameters[1] is string)) {
			return false;
		}
		
		string sTableId = parameters[0] as string;
		string sItemId = parameters[1] as string;
		
		// Check LootTable
		if (sTableId == tableId || (sTableId == "ALL" && sItemId == this.itemId)) {
			return true;
		}

		return false;
	}
	
	public override int ApplyModifier(int valueToBoost, params object[] parameters)
	{
		if (this.DoesApply(valueToBoost, parameters)) {
			return valueToBoost + amount;
		}
		return valueToBoost;
	}
	
	public override void InitializeFromConfig(Dictionary<string, object> config)
	{
		base.InitializeFromConfig(config);
		
		tableId = config.GetOrDefault<string>("tableId", null);
		itemId = config.GetOrDefault<string>("itemId", null);
	}
}
