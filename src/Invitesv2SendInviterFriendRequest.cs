/// <summary>
/// Has Invitesv2Manager send the inviter a friend request and completes at once, without waiting
/// for a response.
/// </summary>
public class Invitesv2SendInviterFriendRequest : PelneVexActionController
{
    public Invitesv2SendInviterFriendRequest(PelneVexAction data) : base(data)
    {
    }
    
    public override void Start()
    {
        Invitesv2Manager.Instance.SendInviterFriendRequest();
        _isComplete = true;
    }
}
