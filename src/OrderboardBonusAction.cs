/// <summary>
/// Completes as soon as it starts. The constructor stores param1 as bonusId and param2, parsed with
/// GetInt, as progress.
/// </summary>
[PreserveAttribute(AllMembers = true)]
public class OrderboardBonusAction : PelneVexActionController
{
    public string bonusId;
    public int progress;
    
    public OrderboardBonusAction(PelneVexAction data) : base(data)
    {
        bonusId = data.param1;
        progress = GetInt(data.param2);
    }
    
    public override void Start()
    {
        _isComplete = true;
    }
}
