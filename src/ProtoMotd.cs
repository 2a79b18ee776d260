using ProtoBuf;

/// <summary>
/// A "message of the day" card: who may see it (experiment variants, level, custom
/// requirements), how often (cooldown, autopop limits), and what it shows (prefab, card type, the
/// market item or data entries it offers). Subtype 216 of ProtoData.
/// </summary>
[ProtoContract]
[ProtoDerivedFromData(216, typeof(ProtoData))]
public class ProtoMotd : ProtoData
{
	[ProtoMember(2, IsRequired = false)]
	public string experimentName { get; set; }

	[ProtoMember(3, IsRequired = false)]
	public int[] variants { get; set; }

	[ProtoMember(4, IsRequired = false)]
	public int levelRequirement { get; set; }

	[ProtoMember(5, IsRequired = false)]
	public ProtoExpression customRequirements { get; set; }

	[ProtoMember(6, IsRequired = false)]
	[ResourcePathValidator]
	public string prefab { get; set; }

	[ProtoMember(7, IsRequired = false)]
	public int cooldownSeconds { get; set; }

	[ProtoMember(8, IsRequired = false)]
	public int limitedTimeSeconds { get; set; }

	[ProtoMember(10, IsRequired = false)]
	public MotdCardType cardType { get; set; }

	[ProtoMember(13, IsRequired = false)]
	public string marketItemId { get; set; }

	/// <summary>
	/// One id or several, comma-separated; see getCardDataProtoIds.
	/// </summary>
	[ProtoMember(14, IsRequired = false)]
	public string cardDataProtoId { get; set; }

	[ProtoMember(15, IsRequired = false)]
	public string heroName { get; set; }

	[ProtoMember(16, IsRequired = false)]
	public string heroAnimation { get; set; }

	[ProtoMember(17, IsRequired = false)]
	public int autopopMaxViews { get; set; }

	[ProtoMember(18, IsRequired = false)]
	public int autopopCooldownSeconds { get; set; }

	[ProtoMember(19, IsRequired = false)]
	public bool ignoreGlobalCooldown { get; set; }

	[ProtoMember(20, IsRequired = false)]
	public string genericMotdDataProtoId { get; set; }

	[ProtoMember(21, IsRequired = false)]
	public ProtoExpression limitedTimeSecondsExpression { get; set; }

	[ProtoMember(22, IsRequired = false)]
	public ProtoExpression autopopRequirements { get; set; }

	/// <summary>
	/// Runtime only: when (in MotdManager.Now's seconds) the card may show again.
	/// </summary>
	public long runtimeCooldownExpiration { get; set; }

	/// <summary>
	/// Runtime only: how often the card has popped up by itself.
	/// </summary>
	public int runtimeAutopopViewedCount { get; set; }

	/// <summary>
	/// Runtime only: why the last check refused the card.
	/// </summary>
	public string diagnosticMessage { get; set; }

	/// <summary>
	/// The ids in cardDataProtoId, split on commas; empty when there is none.
	/// </summary>
	public string[] getCardDataProtoIds()
	{
		if (string.IsNullOrEmpty(cardDataProtoId))
		{
			return new string[0];
		}
		string[] ids = cardDataProtoId.Split(',');
		for (int i = 0; i < ids.Length; i++)
		{
			ids[i] = ids[i].Trim();
		}
		return ids;
	}
}
