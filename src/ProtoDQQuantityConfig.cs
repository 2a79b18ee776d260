/*
 * Holds the tuning values for dynamic quest task quantities, read through protobuf-net with every
 * member optional.
 */
using ProtoBuf;

[ProtoContract]
public class ProtoDQQuantityConfig
{
	[ProtoMember(1, IsRequired = false)]
	public ProtoExpression cropTaskCapExpression { get; set; }

	[ProtoMember(2, IsRequired = false)]
	public float baseRuinAddChance { get; set; }

	[ProtoMember(3, IsRequired = false)]
	public float lowRuinAddChance { get; set; }

	/// <summary>
	/// The low/high pairs of chance and seconds are plain floats, and no range check is declared on
	/// them.
	/// </summary>
	[ProtoMember(4, IsRequired = false)]
	public float highRuinAddChance { get; set; }

	[ProtoMember(5, IsRequired = false)]
	public float lowRuinAddSeconds { get; set; }

	[ProtoMember(6, IsRequired = false)]
	public float highRuinAddSeconds { get; set; }
}
