/*
 * Serialized boost definition that links an inventory item to a boost template with parameter
 * values. It also carries group, duration, rarity, icon, effect type and extra activation costs,
 * and every member is marked required.
 */
using System.Collections.Generic;
using ProtoBuf;
[ProtoContract]
[ProtoDerivedFromData(275, typeof(ProtoData))]
public class ProtoBoostConfig : ProtoData
{
	public enum Group
	{
		/// <summary>
		/// Group values are pinned at 0 and 1; the other enums number from 0 in declaration order,
		/// so reordering them changes stored values.
		/// </summary>
		GENERAL = 0,
		SOCIAL_BOOST = 1
	}
	public enum Rarity
	{
		COMMON,
		UNCOMMON,
		RARE,
		ULTRA_RARE
	}

	public enum VFX_TYPE
	{
		NORMAL,
		TIMER
	}

	[ProtoMember(2, IsRequired = true)]
	[ProtoIdReferenceValidator(typeof(ProtoInventoryItem))]
	public string item;
	[ProtoMember(3, IsRequired = true)]
	public string target;
	[ProtoMember(4, IsRequired = true)]
	[ProtoIdReferenceValidator(typeof (ProtoBoostTemplate))]
	public string template;
	[ProtoMember(5, IsRequired = true)]
	public Dictionary<string, string> templateParams;
	[ProtoMember(6, IsRequired = true)]
	public ProtoBoostConfig.Group groupType;
	[ProtoMember(7, IsRequired = true)]
	public int duration;
	[ProtoMember(8, IsRequired = true)]
	public ProtoBoostConfig.Rarity rarity;
	[ProtoMember(9, IsRequired = true)]
	[IconReferenceValidator]
	public string icon;
	[ProtoMember(10, IsRequired = true)]
	public ProtoBoostConfig.VFX_TYPE vfxType;
	[ProtoMember(11, IsRequired = true)]
	[ProtoIdArrayReferenceValidator(typeof(ProtoInventoryItem))]
	public KeyValuePair<string, int>[] additionalActivationCosts;

}
