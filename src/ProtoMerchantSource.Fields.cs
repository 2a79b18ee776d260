/*
 * A field-backed merchant source whose tags 1 to 11 match ReadProtoMerchantSource. Its
 * initializers set chance to 100, maxSlots to 1, pikeSpecialChance to 1000 and pointMultiplier to
 * -1, and these values stay when a stream omits those tags.
 */
using ProtoBuf;

[ProtoContract]
public class ProtoMerchantSource
{
	[ProtoMember(1)]
	public string merchantId;

	[ProtoMember(2)]
	public string itemId;

	[ProtoMember(3)]
	public int chance = 100;

	[ProtoMember(4)]
	public int maxSlots = 1;

	[ProtoMember(5)]
	public int pikeSpecialChance = 1000;

	[ProtoMember(6)]
	public int points;

	[ProtoMember(7)]
	public int minPoints;

	[ProtoMember(8)]
	public int pointMultiplier = -1;

	[ProtoMember(9)]
	public int maxPoints;

	[ProtoMember(10)]
	public bool isJackpot;

	[ProtoMember(11)]
	public ProtoExpression customRequirement;
}
