using ProtoBuf;

//it is important that the IDs in the contract doesnt update too much. 
//if you add new members always make them optional and add them at the end.

//before changing anything read this article
//https://developers.google.com/protocol-buffers/docs/proto
//https://developers.google.com/protocol-buffers/docs/proto3


[ProtoContract]
public class ProtoMapDebris : ProtoData
{
	//x coordinates of non-obstruction debris
	[ProtoMember(2,  IsRequired = true)]
    public int[] xcoords { get; set; }
	
	//ending y coordinates of non-obstruction debris
	[ProtoMember(3,  IsRequired = true)]
	public int[] ycoords { get; set; }

}
