/*
 * Declares the field-backed ruin, a market item whose tags 2 to 58 match the ruin cases in
 * ReadProtoRuin, plus a defaults member under 209. PelneVexField attributes attach a label, an
 * editor UI type and help text to each editable member, and some also carry a trailing true flag.
 * The defaults member, numHeroSlots, ruinType, masteryLevels and altVisualExpression have no such
 * attribute and carry only their tag.
 */
using System;
using ProtoBuf;

/// <summary>
/// Ruin definition. The PelneVexField attributes carry the labels and help text used when editing.
/// </summary>
[PelneVexClass("ProtoRuin", PelneVexFileType.ProtoType)]
[ProtoContract]
public class ProtoRuin : ProtoMarketItem
{
	/// <summary>
	/// RuinState is marked Obsolete, so any use of it raises an obsolete-member warning at build
	/// time; its values 0 to 2 remain defined.
	/// </summary>
	[Obsolete]
	public enum RuinState
	{
		Builderless = 0,
		Construction = 1,
		Loot = 2
	}

	/// <summary>
	/// ReadRuinType fills this enum from tag 51. Construction is 0, so a ruin read without tag 51
	/// is left as Construction on a new object.
	/// </summary>
	public enum RuinType
	{
		Construction = 0,
		BuilderlessUpgrade = 1,
		Triggered = 2
	}

	[ProtoMember(209)]
	public ProtoRuinProtoBase defaults;

	/// <summary>
	/// The editor label here is lootTable, which differs from the member name lootTableId.
	/// </summary>
	[ProtoMember(2)]
	[PelneVexField("lootTable", PelneVexUIType.SVLootTable, "The table that will be used to roll the hero's loot at the conclusion of the Ruin.")]
	public string lootTableId;

	[PelneVexField("prefab", PelneVexUIType.SVPrefabName, "The prefab that will be added to the gameboard when this Ruin (with this Proto) is active.", true)]
	[ProtoMember(3)]
	public string prefab;

	[ProtoMember(4)]
	[PelneVexField("icon", PelneVexUIType.SVTextureName, "The resource name of the UI texture to be used as this Ruin's icon.")]
	public string icon;

	[ProtoMember(5)]
	[PelneVexField("entryCostItem1", PelneVexUIType.SVRootTableItemId, "The first type of entry cost, if any, that the player must pay to start this Ruin, with this Proto.")]
	public string entryCostItem1;

	[ProtoMember(6)]
	[PelneVexField("entryCostAmount1", PelneVexUIType.SVInt, "The first entry amount that the player must pay to enter this Ruin.")]
	public int entryCostAmount1;

	[ProtoMember(7)]
	[PelneVexField("entryCostItem2", PelneVexUIType.SVRootTableItemId, "The second type of entry cost, if any, that the player must pay to start this Ruin, with this Proto.")]
	public string entryCostItem2;

	[PelneVexField("entryCostAmount2", PelneVexUIType.SVInt, "The second entry amount that the player must pay to enter this Ruin.")]
	[ProtoMember(8)]
	public int entryCostAmount2;

	[ProtoMember(9)]
	[PelneVexField("entryCostItem3", PelneVexUIType.SVRootTableItemId, "The third type of entry cost, if any, that the player must pay to start this Ruin, with this Proto.")]
	public string entryCostItem3;

	[PelneVexField("entryCostAmount3", PelneVexUIType.SVInt, "The third entry amount that the player must pay to enter this Ruin.")]
	[ProtoMember(10)]
	public int entryCostAmount3;

	/// <summary>
	/// The editor label carries the unit as timeRequired (sec), and the value is held as whole
	/// seconds in an int.
	/// </summary>
	[ProtoMember(11)]
	[PelneVexField("timeRequired (sec)", PelneVexUIType.SVInt, "How long it should take to complete the ruin if the player should wait, in sec.")]
	public int timeRequiredForCompletionSeconds;

	[PelneVexField("fastFinishCost", PelneVexUIType.SVInt, "The cost require to finish this ruin instantly.")]
	[ProtoMember(12)]
	public int fastFinishCost;

	/// <summary>
	/// numHeroSlots starts at 1, so a ruin without tag 13 keeps one slot. Unlike its neighbours, it
	/// has no editor attribute.
	/// </summary>
	[ProtoMember(13)]
	public int numHeroSlots = 1;

	[PelneVexField("panTarget", PelneVexUIType.SVPrefabFromInspector, "The name of the hollow gameobject prefab that the camera should use as its \"Pan\"(default value is the ruin's name).")]
	[ProtoMember(14)]
	public string panTarget;

	[ProtoMember(30)]
	[PelneVexField("constructionTimeSeconds", PelneVexUIType.SVInt, "The time before the Ruin in question must be Looted.")]
	public int constructionTimeSeconds;

	[ProtoMember(31)]
	[PelneVexField("constructionAccelerationCashCost", PelneVexUIType.SVInt, "The Cash (not Coins) cost to accelerate construction by 24 hours.")]
	public int constructionAccelerationCashCost;

	[ProtoMember(34)]
	[PelneVexField("constructionLoot", PelneVexUIType.SVLootTable, "The loot to be awarded to the player after the construction of the ruin.")]
	public string constructionLoot;

	/// <summary>
	/// ruinType uses the RuinType enum declared above.
	/// </summary>
	[ProtoMember(51)]
	public RuinType ruinType;

	/// <summary>
	/// The array of nested mastery-level messages is filled from repeated tag 52 entries, and each
	/// run replaces the whole array.
	/// </summary>
	[ProtoMember(52)]
	public ProtoMasteryLevel[] masteryLevels;

	[PelneVexField("visual", PelneVexUIType.SVPrefabName, "The resource path to the 'primary' visual prefab -- this gets shown in the Market, and is used as the \"default\" when spawning the ruin essentially.", true)]
	[ProtoMember(54)]
	public string visual;

	[ProtoMember(55)]
	[PelneVexField("visualUI", PelneVexUIType.SVPrefabName, "The resource path to the 'primary' visual prefab for the ruin when its used in the UI - this gets shown in the UI, and its filled in by hook at runtime.", true)]
	public string visualUI;

	[PelneVexField("altVisual", PelneVexUIType.SVPrefabName, "The resource path to the 'alt-visual' prefab -- this is an optionally gameplay-controllable alt visual.  An example is the alt visual for hiring a Mercenary.", true)]
	[ProtoMember(56)]
	public string altVisual;

	[ProtoMember(57)]
	[PelneVexField("altVisualUI", PelneVexUIType.SVPrefabName, "The resource path to the 'alt-visual' for the UI prefab -- this is an optionally gameplay controllable alt visual.  An example is the alt visual for hiring a Mercenary.", true)]
	public string altVisualUI;

	/// <summary>
	/// A nested expression message, read as its own sub-item.
	/// </summary>
	[ProtoMember(58)]
	public ProtoExpression altVisualExpression;
}
