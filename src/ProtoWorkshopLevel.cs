/*
 * Describes one workshop level: a limit, upgrade costs as item id and amount pairs, and float time
 * and ingredient discounts.
 */
using ProtoBuf;
using System.Collections.Generic;

[ProtoContract()]
[ProtoDerivedFromData(226, typeof(ProtoData))]
public class ProtoWorkshopLevel : ProtoData
{
	
	[ProtoMember(2, IsRequired = false)]
	public int limit { get; set; }	
			
	[ProtoMember(3, IsRequired = false)]
	[ProtoIdArrayReferenceValidator(typeof(ProtoInventoryItem))]
	public KeyValuePair<string, int>[] upgradeCosts { get; set; }	
	
	[ProtoMember(4, IsRequired = false)]
	public float timeDiscount { get; set; }	
	
	[ProtoMember(5, IsRequired = false)]
	public float ingredientDiscount { get; set; }	
}
