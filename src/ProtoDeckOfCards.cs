/*
 * Defines a deck-style loot table: ProtoDeckOfCards carries an icon, prefab, deck size, a
 * deterministic flag, a shuffle prune expression and ProtoRandomCard entries, each with an item
 * id, amount, chance, chance group and filter expression.
 */
using ProtoBuf;



[ProtoContract()]
public class ProtoRandomCard
{
    [ProtoMember(1, IsRequired = false)]
    public string item;

    [ProtoMember(2, IsRequired = false)]
    public float chance;

    [ProtoMember(3, IsRequired = false)]
    public int amount;

    [ProtoMember(4, IsRequired = false)]
    public ProtoExpression filterExpression;

    [ProtoMember(5, IsRequired = false)]
    public string chanceGroup;
}

[ProtoContract]
[ProtoDerivedFromData(230, typeof(ProtoData))]
public class ProtoDeckOfCards :  ProtoData, IProtoLootTable
{
    /// <summary>
    /// Starts with an empty card array so a deck with no cards in the data reads as empty, not
    /// null.
    /// </summary>
    public ProtoDeckOfCards()
    {
        this.cards = new ProtoRandomCard[0];
    }

    [ProtoMember(4, IsRequired = false)]
    [IconReferenceValidator()]
    public string icon { get; set; }

    [ProtoMember(5, IsRequired = false), ResourcePathValidator()]
    public string prefab { get; set; }

    [ProtoMember(2, IsRequired = false)]
    public ProtoRandomCard[] cards;

    [ProtoMember(3, IsRequired = false)]
    public int deckSize;

	[ProtoMember(6, IsRequired = false)]
	public bool isDeterministic { get; set; }
	
	[ProtoMember(7, IsRequired = false)]
	public ProtoExpression shufflePruneExpression { get; set; }
}
