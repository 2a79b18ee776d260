/*
 * Describes a workshop as a market item that implements the same prefab, multi-stage building and
 * open/closed interfaces as ProtoBuilding, plus item, spawner and gameboard ones. It repeats
 * ProtoBuilding's prefab, open and construction fields, adds a name, icon, spawn name, starting
 * level, info dialog and free slot count, and groups gameboard unlock, visibility and destroy
 * settings.
 */
using ProtoBuf;
using System.Collections.Generic;

[ProtoContract()]
[ProtoDerivedFromData(210, typeof(ProtoMarketItem))]
[ProtoWorkshopValidator]
public class ProtoWorkshop : ProtoMarketItem, IProtoItem, IProtoPrefab, IProtoMultiStageBuilding, IProtoSpawner, IProtoOpenClosed, IProtoGameboardBuilding
{
	
	[PrefabMVBinderValidator()]
	[PrefabMeshValidator(new string[] { "FV2_Buildings", "FV2_Buildings2", "FV2_Buildings3" }, 250)]
	[ProtoMember(17, IsRequired = false)]
	[ResourcePathValidator(DataValidatorProblemSeverity.Error)]
	public string prefab { get; set; }	
			
	[ProtoMember(18, IsRequired = false)]
	public string name { get; set; }	
	
	[ProtoMember(19, IsRequired = false)]
	[IconReferenceValidator()]
	public string icon { get; set; }	
			
	[ProtoMember(31, IsRequired = false)]
	public string spawnName { get; set; }	
	
	[ProtoMember(41, IsRequired = false)]
	public ProtoExpression openExpression { get; set; }
	
	[ProtoMember(46, IsRequired = false)]
	public int startingLevel { get; set; }	
	
	[ProtoMember(47, IsRequired = false)]
	public string infoDialog { get; set; }	
	
	[ProtoMember(48, IsRequired = false)]
	public int freeSlots { get; set; }	
	
	/// <summary>
	/// Construction fields use tags 21, 22 and 30 here against 3, 4 and 6 in ProtoBuilding, so the
	/// two layouts differ on the wire.
	/// </summary>
	[ProtoMember(21, IsRequired = false)]
	public int constructionTimeSeconds { get; set; }	
	
	[ProtoMember(22, IsRequired = false)]
	public int constructionAccelerationCashCost { get; set; }	
			
	[ProtoMember(30, IsRequired = false)]
	[ProtoIdReferenceValidator(typeof(ProtoLootTable))]
	public string constructionLoot { get; set; }	
	
	[ProtoMember(51, IsRequired = false)]
	public ProtoExpression gameboardUnlockExpression { get; set; }
	
	[ProtoMember(52, IsRequired = false)]
	public ProtoExpression gameboardVisibleExpression { get; set; }
	
	[ProtoMember(53, IsRequired = false)]
	public ProtoExpression gameboardDestroyExpression { get; set; }
	
	/// <summary>
	/// Costs are item id and amount pairs, the same shape as the upgradeCosts arrays in the level
	/// records.
	/// </summary>
	[ProtoMember(54, IsRequired = false)]
	public KeyValuePair<string, int>[] gameboardUnlockCosts { get; set; }
	
	[ProtoMember(55, IsRequired = false)]
	public string gameboardUnlockHeroId { get; set; }
	
	[ProtoMember(56, IsRequired = false)]
	public bool isGameboardBuilding { get; set; }
}
