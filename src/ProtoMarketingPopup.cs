using ProtoBuf;

/// <summary>
/// Field numbers 4 to 6 are not used in this contract and should stay unused.
/// </summary>
[ProtoContract]
public class ProtoMarketingPopup : ProtoData
{
	//Requirements to trigger the popup
  	[ProtoMember(2, IsRequired = false)]
	public ProtoExpression requirements;

	//Will try to trigger the event as soon as possible
  	[ProtoMember(3, IsRequired = false)]
	public bool retry;

	//The popup action
	[ProtoMember(7, IsRequired = false)]
	public ProtoExpression action;
}
