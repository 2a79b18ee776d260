/*
 * Configures a forager the player can hire, as a ProtoData subtype under tag 255 with its own
 * validator. It names three settings that hold hire options, trial durations and the rehire
 * discount, and it sets the cooldown, the discount and the level lock numbers. It also lists
 * blacklisted parts and gives the text keys for each hire state, plus a range of loot options.
 */
using ProtoBuf;

[ProtoDerivedFromData(255, typeof(ProtoData))]
[ProtoContract]
[ProtoHirableForagerValidator]
public class ProtoHirableForager : ProtoData
{
	/// <summary>
	/// The three settings keys are required and must each name a ProtoSetting.
	/// </summary>
	[ProtoMember(2, IsRequired = true)]
	[ProtoIdReferenceValidator(typeof(ProtoSetting), false, null)]
	public string hireOptionsGameSettingsKey;

	[ProtoIdReferenceValidator(typeof(ProtoSetting), false, null)]
	[ProtoMember(3, IsRequired = true)]
	public string trialDurationsGameSettingsKey;

	[ProtoIdReferenceValidator(typeof(ProtoSetting), false, null)]
	[ProtoMember(4, IsRequired = true)]
	public string rehireDiscountGameSettingsKey;

	/// <summary>
	/// The non-negative check covers cooldownDuration, cooldown, rehireDiscountDuration and
	/// levelLock, but not lootPriceDiscountPct.
	/// </summary>
	[IntRangeValidator(0, int.MaxValue)]
	[ProtoMember(5, IsRequired = true)]
	public int cooldownDuration;

	/// <summary>
	/// This percentage is required, but no range validator is declared on it.
	/// </summary>
	[ProtoMember(6, IsRequired = true)]
	public int lootPriceDiscountPct;

	[ProtoMember(7, IsRequired = false)]
	[IntRangeValidator(0, int.MaxValue)]
	public int cooldown;

	[ProtoMember(8, IsRequired = false)]
	[IntRangeValidator(0, int.MaxValue)]
	public int rehireDiscountDuration;

	[ProtoMember(9, IsRequired = false)]
	[IntRangeValidator(0, int.MaxValue)]
	public int levelLock;

	/// <summary>
	/// Every entry must be a ProtoInventoryItem id.
	/// </summary>
	[ProtoMember(10, IsRequired = false)]
	[ProtoIdArrayReferenceValidator(typeof(ProtoInventoryItem), false, null)]
	public string[] blacklistedParts;

	[StringReferenceValidator("Dialogs", 0, true)]
	[ProtoMember(11, IsRequired = false)]
	public string levelLockedTitleKey;

	[StringReferenceValidator("Dialogs", 0, true)]
	[ProtoMember(12, IsRequired = false)]
	public string levelLockedDescriptionKey;

	/// <summary>
	/// Chooses which icon the locked panel shows while levelLock applies.
	/// </summary>
	[ProtoMember(13, IsRequired = false)]
	public GenericLockedPanel.IconType levelLockedIconType;

	[ProtoMember(14, IsRequired = false)]
	[StringReferenceValidator("Dialogs", 0, true)]
	public string hireNoneDescriptionKey;

	[StringReferenceValidator("Dialogs", 0, true)]
	[ProtoMember(15, IsRequired = false)]
	public string trialHireDescriptionKey;

	[ProtoMember(16, IsRequired = false)]
	[StringReferenceValidator("Dialogs", 0, true)]
	public string hireDescriptionKey;

	[ProtoMember(17, IsRequired = false)]
	[StringReferenceValidator("Dialogs", 0, true)]
	public string rehireDiscountDescriptionKey;

	[ProtoMember(18, IsRequired = false)]
	[StringReferenceValidator("Dialogs", 0, true)]
	public string searchDescriptionKey;

	[StringReferenceValidator("Dialogs", 0, true)]
	[ProtoMember(19, IsRequired = false)]
	public string searchCompleteDescriptionKey;

	[StringReferenceValidator("Dialogs", 0, true)]
	[ProtoMember(20, IsRequired = false)]
	public string cooldownDescriptionKey;

	/// <summary>
	/// This notification key is checked against the App string table, while the other keys use
	/// Dialogs.
	/// </summary>
	[StringReferenceValidator("App", 0, true)]
	[ProtoMember(21, IsRequired = false)]
	public string cooldownDoneLocalNotifKey;

	/// <summary>
	/// Each Range&lt;int&gt; gives bounds for a loot option.
	/// </summary>
	[ProtoMember(22, IsRequired = false)]
	public Range<int>[] lootOptions;
}
