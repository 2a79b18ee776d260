/// <summary>
/// Opens the quest wheel dialog while RewardWheelManager.FEATURE_ON is set and completes at once in
/// every case.
/// </summary>
public class OpenW2eQuestGameDialog : PelneVexActionController
{
    public OpenW2eQuestGameDialog(PelneVexAction data) : base(data) {}
    
    public override void Start()
    {
        if(RewardWheelManager.FEATURE_ON)
        {
            RewardWheelManager.Instance.OpenQuestWheelDialog();
        }
        _isComplete = true;
    }
}
