/*
 * A field-backed stack-size table. Tag 220 is a defaults member of the same type, tags 2 to 10
 * hold the sizes and increments, and max starts at -1 when tag 10 is absent.
 */
using ProtoBuf;

[ProtoContract]
public class ProtoMerchantStackSizeCalculationTable
{
	[ProtoMember(220)]
	public ProtoMerchantStackSizeCalculationTable defaults;

	[ProtoMember(2)]
	public int difficulty;

	[ProtoMember(3)]
	public int startMinSize;

	[ProtoMember(4)]
	public int levelToMaxInc;

	[ProtoMember(5)]
	public int levelToMinInc;

	[ProtoMember(6)]
	public float minSizeInc;

	[ProtoMember(7)]
	public int startMaxSize;

	[ProtoMember(8)]
	public float maxSizeInc;

	[ProtoMember(9)]
	public string merchantType;

	[ProtoMember(10)]
	public int max = -1;
}
