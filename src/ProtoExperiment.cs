using ProtoBuf;

//it is important that the IDs in the contract doesnt update too much. 
//if you add new members always make them optional and add them at the end.

//before changing anything read this article
//https://developers.google.com/protocol-buffers/docs/proto
//https://developers.google.com/protocol-buffers/docs/proto3


[ProtoContract]
public class ProtoExperiment : ProtoData
{
	//The default value for the experiment
	[ProtoMember(2, IsRequired = false)]
	public int defaultValue { get; set; }
	
	//Does the experiment try to fetch from server at launch?
	[ProtoMember(3, IsRequired = false)]
	public bool fetchFromServer { get; set; }
}
