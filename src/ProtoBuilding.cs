/*
 * Holds the serialized settings for a building: its prefab path, levelUnlock, an open expression,
 * construction time, the cash cost to speed up construction, and a constructionLoot loot table id.
 */
using ProtoBuf;

[ProtoContract()]
[ProtoDerivedFromData(218, typeof(ProtoData))]
public class ProtoBuilding : ProtoData, IProtoPrefab, IProtoMultiStageBuilding, IProtoOpenClosed
{
	
	[PrefabMeshValidator(new string[] { "FV2_Buildings", "FV2_Buildings2", "FV2_Buildings3" }, 180)]
	[ProtoMember(2, IsRequired = false)]
	[ResourcePathValidator(DataValidatorProblemSeverity.Error)]
	public string prefab { get; set; }	
	
	/// <summary>
	/// Tags run out of declaration order; protobuf-net matches fields by tag, not position, so
	/// renumbering one breaks data already serialized.
	/// </summary>
	[ProtoMember(8, IsRequired = false)]
	public int levelUnlock { get; set; }	
	
	[ProtoMember(9, IsRequired = false)]
	public ProtoExpression openExpression { get; set; }	
	
	[ProtoMember(3, IsRequired = false)]
	public int constructionTimeSeconds { get; set; }	
	
	[ProtoMember(4, IsRequired = false)]
	public int constructionAccelerationCashCost { get; set; }	
			
	[ProtoMember(6, IsRequired = false)]
	[ProtoIdReferenceValidator(typeof(ProtoLootTable))]
	public string constructionLoot { get; set; }	
}
