/// <summary>
/// Grants inviter rewards through Invitesv2Manager and completes at once. param1 is the reward id,
/// and param2 (amount) and param3 (quest id) are parsed with GetInt.
/// </summary>
[PreserveAttribute(AllMembers = true)]
public class Invitesv2StoryMomentAchieved : PelneVexActionController
{
    private string rewardID;
    private int rewardAmount;
    private int questID;

    public Invitesv2StoryMomentAchieved(PelneVexAction data) : base(data)
    {
        rewardID = data.param1;
        rewardAmount = GetInt(data.param2);
        questID = GetInt(data.param3);
    }
    
    public override void Start()
    {
        Invitesv2Manager.Instance.GrantInviterRewards(rewardID, rewardAmount, questID);
        _isComplete = true;
    }
}
