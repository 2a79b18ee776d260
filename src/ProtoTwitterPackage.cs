/*
 * Holds tweets with a requirements expression, a cogs string and an experiment variant number;
 * tweets start empty so missing data yields an empty array.
 */
using ProtoBuf;



[ProtoContract]
[ProtoDerivedFromData(235, typeof(ProtoData))]
public class ProtoTwitterPackage : ProtoData
{
	public ProtoTwitterPackage()
	{
	    this.tweets = new ProtoTwitterTweet[0];
	}

    [ProtoMember(2, IsRequired = false)]
    public ProtoTwitterTweet[] tweets;
    [ProtoMember(6, IsRequired = false)]
    public ProtoExpression requirements;
	[ProtoMember(7, IsRequired = false)]
	public string cogs;
	[ProtoMember(8, IsRequired = false)]
	public int experimentVariant;
}
