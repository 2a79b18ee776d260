using System.Collections.Generic;

/// <summary>
/// One feed of a critter habitat: how long it takes, the weight and filter expressions of each
/// critter it can attract (keyed by critter id), and the critters and photo count its window
/// shows.
/// </summary>
[ProtoBuf.ProtoContract]
public class ProtoCritterHabitatFeed
{
	[ProtoBuf.ProtoMember(1, IsRequired = false)]
	public int waitTime;

	[ProtoBuf.ProtoMember(2, IsRequired = false)]
	public Dictionary<string, ProtoExpression> critterWeightExpressions;

	[ProtoBuf.ProtoMember(3, IsRequired = false)]
	public Dictionary<string, ProtoExpression> critterFilterExpressions;

	[ProtoBuf.ProtoMember(4, IsRequired = false)]
	public string[] uiCritters;

	[ProtoBuf.ProtoMember(5, IsRequired = false)]
	public int uiPhotos;
}
