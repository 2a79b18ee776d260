/// <summary>
/// Opens a custom message-of-the-day dialog for the ProtoMotd whose id is param1 in
/// PelneVexDatabase. If no such entry exists, the step completes without opening anything.
/// </summary>
[PreserveAttribute(AllMembers = true)]
public class OpenMOTDAction : PelneVexActionController
{
    //param1: protoId for the Motd

    public string protoId;
    
    public OpenMOTDAction(PelneVexAction data) : base(data)
    {
       protoId = data.param1;
    }
    
    public override void Start()
    {                
        ProtoMotd motd = PelneVexDatabase.GetDataByTypeAndId<ProtoMotd>(protoId);
        
        if (motd != null)
        {
            MotdMainDialog.OpenCustomMotd(motd);
        }
                
        _isComplete = true;
    }
}
