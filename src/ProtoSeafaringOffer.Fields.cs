/*
 * A field-backed seafaring offer. Tag 213 is a defaults member, and tags 2 to 5 hold the
 * visibility expression, the flags and the price.
 */
using ProtoBuf;

[ProtoContract]
public class ProtoSeafaringOffer
{
	[ProtoMember(213)]
	public ProtoSeafaringOffer defaults;

	[ProtoMember(2)]
	public ProtoExpression visibleExpression;

	[ProtoMember(3)]
	public bool rentable;

	[ProtoMember(4)]
	public bool forSale;

	[ProtoMember(5)]
	public int unlockPrice;
}
