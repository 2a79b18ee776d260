using ProtoBuf;

//it is important that the IDs in the contract doesnt update too much. 
//if you add new members always make them optional and add them at the end.

//before changing anything read this article
//https://developers.google.com/protocol-buffers/docs/proto
//https://developers.google.com/protocol-buffers/docs/proto3


/// <summary>
/// Stores a piece of data in the database identified by an ID.
/// </summary>
[ProtoContract]
[ProtoInclude(105, typeof(ProtoSound))]
[ProtoInclude(127, typeof(ProtoInventoryBundle))]
[ProtoInclude(126, typeof(ProtoMapDebris))]
[ProtoInclude(125, typeof(ProtoAchievement))]
[ProtoInclude(120, typeof(ProtoUIManagerData))]
[ProtoInclude(132, typeof(ProtoExperiment))]
[ProtoInclude(130, typeof(ProtoArtSchedule))]
[ProtoInclude(128, typeof(ProtoEvent))]
[ProtoInclude(122, typeof(ProtoMapObstruction))]
[ProtoInclude(123, typeof(ProtoLanguage))]
[ProtoInclude(119, typeof(ProtoMapZone))]
[ProtoInclude(111, typeof(ProtoLevel))]
[ProtoInclude(113, typeof(ProtoSetting))]
[ProtoInclude(110, typeof(ProtoInventoryItem))]
[ProtoInclude(114, typeof(ProtoMarketingPopup))]
[ProtoInclude(115, typeof(ProtoQuest))]
public class ProtoData
{
    //--- Properties ---
    //Unique id that identifies the data element.
    public string id;
    //-----------------------------------------------------------------------
}
