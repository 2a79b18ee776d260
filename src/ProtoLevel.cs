using ProtoBuf;

//it is important that the IDs in the contract doesnt update too much. 
//if you add new members always make them optional and add them at the end.

//before changing anything read this article
//https://developers.google.com/protocol-buffers/docs/proto
//https://developers.google.com/protocol-buffers/docs/proto3


[ProtoContract]
public class ProtoLevel : ProtoData
{
	//This device's current local level
	[ProtoMember(2, IsRequired = false)]
	public int level { get; set; }

    //cache the xp requirement
    [ProtoMember(3, IsRequired = false)]
    public int xpRequirement { get; set; }
	
	//This devices's current local register of desired time till next level
	[ProtoMember(4, IsRequired = false)]
	public int desiredMins { get; set; }
	
    //(will only take effect when Mastery program v2 is released)
    //Server defined conversion of crowns to coins
    [ProtoMember(5, IsRequired = false)]
	public float coinsPerCrown { get; set; }

    /// <summary>
    /// Number 6 is skipped in this contract. Reusing it for a new member could misread data that
    /// was written with it.
    /// </summary>
    [ProtoMember(7, IsRequired = false)]
    public int crateSize { get; set; }

    /// <summary>
    /// An integer multiplier, so fractional factors cannot be expressed here.
    /// </summary>
    [ProtoMember(8, IsRequired = false)]
    public int boostCoinPriceMultiplier { get; set; }
}
