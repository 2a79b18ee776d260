/*
 * Describes one storage level: its level number, totalItems count, storage type and upgrade costs
 * as item id and amount pairs.
 */
using ProtoBuf;
using System.Collections.Generic;

[ProtoContract()]
[ProtoDerivedFromData(211, typeof(ProtoData))]
public class ProtoStorageLevel : ProtoData
{
	
	/// <summary>
	/// IsRequired = true makes protobuf-net write these values even when they are zero.
	/// </summary>
	[ProtoMember(2, IsRequired = true)]
	public int level { get; set; }	
	
	[ProtoMember(3, IsRequired = true)]
	public int totalItems { get; set; }	
			
	[ProtoMember(4, IsRequired = false)]
	[ProtoIdArrayReferenceValidator(typeof(ProtoInventoryItem))]
	public KeyValuePair<string, int>[] upgradeCosts { get; set; }	
	
	[ProtoMember(5, IsRequired = true)]
	public FarmStorageType type { get; set; }	
}
