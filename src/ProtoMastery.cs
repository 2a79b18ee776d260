/*
 * Models a mastery track: ProtoMastery names an item, a difficulty, a group, a filter and a
 * prefab, and holds tiers; each ProtoMasteryTier holds tasks, loot table ids, a boost type and a
 * reward icon. Tiers and tasks also carry untagged fields that live only in memory.
 */
using ProtoBuf;

[ProtoContract()]
public class ProtoMasteryTier
{
	/// <summary>
	/// boostId, complete and num have no ProtoMember tag, so they are neither written nor read and
	/// start at their defaults after every load.
	/// </summary>
	public string boostId;
	public bool complete;
    public int num;

    public ProtoMasteryTier()
    {
        this.tasks = new ProtoMasteryTask[0];
    }

    [ProtoMember(1, IsRequired = false)]
    public BoostModifierType boostType;

    [ProtoMember(2, IsRequired = false)]
    public string lootTableId;

    [ProtoMember(3, IsRequired = false)]
    public ProtoMasteryTask[] tasks;

    [ProtoMember(4, IsRequired = false)]
    public string rewardIcon;

    [ProtoMember(5, IsRequired = false)]
    public string lootTableId2;
}

[ProtoContract()]
public class ProtoMasteryTask
{
	/// <summary>
	/// Like the tier's untagged fields, boostId and progress are not serialized.
	/// </summary>
	public string boostId;
	public int progress;

    [ProtoMember(1, IsRequired = false)]
    public string itemId;

    [ProtoMember(2, IsRequired = false)]
    public int amount;

    [ProtoMember(3, IsRequired = false)]
    public string lootTableId;

    [ProtoMember(4, IsRequired = false)]
    public float dropRate;

    [ProtoMember(5, IsRequired = false)]
    public string drainItemId;

    [ProtoMember(6, IsRequired = false)]
    public string lootTableId2;
}

[ProtoContract()]
[ProtoDerivedFromData(234, typeof(ProtoData))]
public class ProtoMastery : ProtoData
{
	/// <summary>
	/// Starts with no tiers so missing data yields an empty array.
	/// </summary>
	public ProtoMastery()
	{
		this.tiers = new ProtoMasteryTier[0];
	}

	[ProtoMember(2, IsRequired = false)]
	public string itemId;

	[ProtoMember(3, IsRequired = false)]
	public int difficulty;

	[ProtoMember(4, IsRequired = false)]
	public ProtoMasteryTier[] tiers;

	[ProtoMember(5, IsRequired = false)]
    [ResourcePathValidator()]
	public string prefab;

	[ProtoMember(6, IsRequired = false)]
	public string groupName { get; set; }

	[ProtoMember(7, IsRequired = false)]
	public ProtoExpression filterExpression { get; set; }

    [ProtoMember(8, IsRequired = false)]
    public string newspaperIconPrefab { get; set; }
}
