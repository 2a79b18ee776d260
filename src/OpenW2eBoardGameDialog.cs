/// <summary>
/// Opens the board-game wheel dialog only while RewardWheelManager.FEATURE_ON is set. The step
/// completes at once either way.
/// </summary>
public class OpenW2eBoardGameDialog : PelneVexActionController
{
    public OpenW2eBoardGameDialog(PelneVexAction data) : base(data) {}
    
    public override void Start()
    {
        if(RewardWheelManager.FEATURE_ON)
        {
            RewardWheelManager.Instance.OpenGameBoardWheelDialog();
        }
        _isComplete = true;
    }
}
