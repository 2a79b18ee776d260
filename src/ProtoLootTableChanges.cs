/*
 * Holds a set of loot table drop lists (fixed, random and hero drops) plus a table name, and is
 * checked by ProtoLootTableValidator.
 */
using UnityEngine;
using ProtoBuf;

[ProtoDerivedFromData(0xEC, typeof(ProtoData))]
[ProtoContract]
[ProtoLootTableValidator]
public class ProtoLootTableChanges : ProtoData
{
	[ProtoMember(2, IsRequired=false)]
	public ProtoFixedLootInfo[] fixedDrops;
	[ProtoMember(3, IsRequired=false)]
	public ProtoRandomLootInfo[] randomDrops;
	[ProtoMember(4, IsRequired=false)]
	public ProtoHeroLootInfo[] heroDrops;
	[ProtoMember(5, IsRequired=false)]
	public string tableName;

	/// <summary>
	/// A new instance starts each drop list as an empty array, so code can loop over the lists
	/// without null checks. tableName still starts null.
	/// </summary>
	public ProtoLootTableChanges()
	{
		this.fixedDrops = new ProtoFixedLootInfo[0];
		this.randomDrops = new ProtoRandomLootInfo[0];
		this.heroDrops = new ProtoHeroLootInfo[0];
	}
}
