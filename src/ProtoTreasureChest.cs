/*
 * Pairs a treasure chest's prefab path with a loot table id, as one serialized ProtoData record.
 */
using ProtoBuf;

[ProtoContract()]
[ProtoDerivedFromData(219, typeof(ProtoData))]
public class ProtoTreasureChest : ProtoData, IProtoPrefab
{		
	
	[ProtoMember(2, IsRequired = false)]
	[ResourcePathValidator(DataValidatorProblemSeverity.Error)]
	public string prefab { get; set; }	
			
	[ProtoMember(3, IsRequired = false)]
	public string lootTableId { get; set; }	
}
