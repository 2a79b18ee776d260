/// <summary>
/// Asks Invitesv2Manager to open its reward dialog and completes at once, without waiting for the
/// dialog.
/// </summary>
[PreserveAttribute(AllMembers = true)]
public class Invitesv2GrandOpeningComplete : PelneVexActionController
{
    public Invitesv2GrandOpeningComplete(PelneVexAction data) : base(data)
    {
    }
    
    public override void Start()
    {
        Invitesv2Manager.Instance.OpenRewardDialog();
        _isComplete = true;
    }
}
