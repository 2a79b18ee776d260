/*
 * Configures a prize box as a ProtoData record. It holds dialog and box prefab names, a group id,
 * loot or deck ids with an int amount array, display settings such as the icon and 3D visual, and
 * flags for blob saving, immediate dialogs and item consumption.
 */
using UnityEngine;
using ProtoBuf;

[ProtoContract]
[ProtoDerivedFromData(0xF8, typeof(ProtoData))]
[ProtoPrizeBoxValidator]
public class ProtoPrizeBox : ProtoData
{
	public ProtoPrizeBox()
	{
	}

	[ProtoMember(2, IsRequired = false)]
	public string prizeBoxDialogPrefab;

	[ProtoMember(3, IsRequired = false)]
	public string[] lootOrDeckIds;

	[ProtoMember(4, IsRequired = false)]
	public string prizeBoxPrefab;

	[ProtoMember(5, IsRequired=false)]
	public string groupId;

	[ProtoMember(6, IsRequired=false)]
	public int[] lootOrDeckAmounts;

	[ProtoMember(7, IsRequired=false)]
	public string statKingdom;

	[ProtoMember(8, IsRequired = false)]
	public bool ignoreBlobSave;

	[ProtoMember(9, IsRequired = false)]
	public bool showDialogImmediately;

	[ProtoMember(10, IsRequired = false)]
	[IconReferenceValidator]
	public string icon;

	/// <summary>
	/// visual3D and consumeItem are auto-properties, which protobuf-net serializes by their tags
	/// just like the fields above.
	/// </summary>
	[ProtoMember(11, IsRequired = false)]
	public string visual3D { get; set; }

	[ProtoMember(12, IsRequired = false)]
	public bool consumeItem { get; set; }
}
