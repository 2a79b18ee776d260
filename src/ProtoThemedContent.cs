using System.Collections.Generic;
using UnityEngine;
using ProtoBuf;

/// <summary>
/// Event definition merged into the database by id; the derived tag 272 must stay unique among
/// ProtoData subtypes or stored files stop deserializing.
/// </summary>
[ProtoContract]
[ProtoDerivedFromData(272, typeof(ProtoData))]
public class ProtoThemedContent : ProtoData {
	/// <summary>
	/// LocKey of the Name
	/// </summary>
	[ProtoMember(2, IsRequired = true)]
	public string nameLocKey { get; set; }

	/// <summary>
	/// Start and end expressions are optional, so a missing one must be handled by whoever
	/// evaluates the window.
	/// </summary>
	[ProtoMember(3, IsRequired = false)]
	public ProtoExpression startTimeExpression;

	[ProtoMember(4, IsRequired = false)]
	public ProtoExpression endTimeExpression;
	/// <summary>
	/// SpriteName of the event for when our generic art does not cut it.
	/// </summary>
	[ProtoMember(5, IsRequired = false)]
	public string iconName;

	/// <summary>
	/// The Title shown at the end of the event to sell the story
	/// </summary>
	[ProtoMember(6, IsRequired = false)]
	public string eventOverLocKey;

	/// <summary>
	/// The quest Id of the last FTUE quest of the event.
	/// </summary>
	[ProtoMember(7, IsRequired = false)]
	public string finalFTUEQuestId;

	/// <summary>
	/// The expression (if any) that should make any event specific art appear.
	/// </summary>
	[ProtoMember(8, IsRequired = false)]
	public ProtoExpression artOnOffExpression;

	/// <summary>
	/// Kill switch for quest tracking
	/// </summary>
	[ProtoMember(9, IsRequired = false)]
	public ProtoExpression questOnOffExpression;
	
	/// <summary>
	/// ItemID of the SGReward earned from this event - can be used in social interactions - UI Display requirment
	/// </summary>
	[ProtoMember(10, IsRequired = false)]
	public string socialGiftItemId;

	/// <summary>
	/// Phases keep their serialized list order; each pairs a quest with an optional icon.
	/// </summary>
	[ProtoMember(11, IsRequired = false)]
	public List<ProtoThemedContentPhase> phases;
	
	/// <summary>
	/// The list of positive loot tables
	/// </summary>
	[ProtoMember(12, IsRequired = false)]
	public List<ProtoThemedContentSocialGiftLoots> socialGiftLoots;
	
	/// <summary>
	/// Stored items listed here are the ones meant to sort to the top.
	/// </summary>
	[ProtoMember(13, IsRequired = false)]
	public string[] topSortedStoredItems;
}

/// <summary>
/// Field numbers 1 and 2 are the wire format; renumbering breaks existing files.
/// </summary>
[ProtoContract]
public class ProtoThemedContentPhase
{
	[ProtoMember (1, IsRequired = false)]
	public string questId;
    [ProtoMember (2, IsRequired = false)]
    public string iconName;
}

[ProtoContract]
public class ProtoThemedContentSocialGiftLoots {
	[ProtoMember (1, IsRequired = false)]
	public string lootTableId {get; set;}
	
	/// <summary>
	/// Count of social gifts required before this loot table applies.
	/// </summary>
	[ProtoMember (2, IsRequired = false)]
	public int socialGiftsNeeded {get; set;}
}
