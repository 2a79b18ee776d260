/*
 * Configures a treasure hunt as a ProtoData record. It holds optional requirement, progress and
 * completion expressions, a list of search tools and a list of search animations. Each tool links
 * an item to a search time and a loot table. Each animation names a prefab, a parent, an attach
 * point and a priority.
 */
using UnityEngine;
using ProtoBuf;

[ProtoContract]
public class ProtoTreasureHuntTool
{
	[ProtoMember(1, IsRequired = false)]
	[ProtoIdReferenceValidator(typeof(ProtoInventoryItem), false)]
	public string tool;

	/// <summary>
	/// searchTime and lootTableId are required, so protobuf-net writes searchTime even when it is
	/// 0. searchTimeExpression is optional and sits alongside the fixed value.
	/// </summary>
	[ProtoMember(2, IsRequired = true)]
	public int searchTime { get; set; }

	[ProtoMember(3, IsRequired = true)]
	[ProtoIdReferenceValidator(typeof(ProtoLootTable), false)]
	public string lootTableId { get; set; }

	[ProtoMember(4, IsRequired = false)]
	public ProtoExpression searchTimeExpression  { get; set; }
}

[ProtoContract]
public class ProtoTreasureHuntAnim
{
	[ProtoMember(1, IsRequired=false)]
	public string id;

	/// <summary>
	/// prefabPath, parent, attachPoint and priority are required members. id and multiGroup may be
	/// omitted.
	/// </summary>
	[ProtoMember(2, IsRequired=true)]
	public string prefabPath { get; set; }

	[ProtoMember(3, IsRequired=true)]
	public string parent { get; set; }

	[ProtoMember(4, IsRequired=true)]
	public string attachPoint { get; set; }

	[ProtoMember(5, IsRequired=true)]
	public int priority { get; set; }

	[ProtoMember(6, IsRequired=false)]
	public string multiGroup { get; set; }
}

[ProtoContract]
[ProtoDerivedFromData(0xF5, typeof(ProtoData))]
public class ProtoTreasureHunt : ProtoData
{
	// Optional
	[ProtoMember(2, IsRequired = false)]
	public ProtoExpression requirements;
	
	// Optional
	[ProtoMember(3, IsRequired=false)]
	public int experimentVariant;
		
	// Optional
	[ProtoMember(4, IsRequired=false)]
	public ProtoExpression progressExpression { get; set; }
	
	// Optional
	[ProtoMember(5, IsRequired=false)]
	public ProtoExpression completeExpression { get; set; }
	
	[ProtoMember(6, IsRequired=false)]
	public ProtoTreasureHuntTool[] searchTools;

	[ProtoMember(7, IsRequired=false)]
	public ProtoTreasureHuntAnim[] searchAnims;

	/// <summary>
	/// A new instance starts both lists as empty arrays rather than null.
	/// </summary>
	public ProtoTreasureHunt ()
	{
		searchTools = new ProtoTreasureHuntTool[0];
		searchAnims = new ProtoTreasureHuntAnim[0];
	}
}
