[PreserveAttribute(AllMembers = true)]
public class UATrackFTUEComplete : PelneVexActionController
{
    private string _ftueStep;

    public UATrackFTUEComplete(PelneVexAction data) : base(data) 
    {
        _ftueStep = data.param1;
    }

    /// <summary>
    /// Start is called just after a Proto Action is instantiated.
    /// </summary>
    public override void Start()
    {
        // The param1 step name is stored but not passed along.
        UATrackerInitializer.OnFTUEComplete();
        _isComplete = true;
    }
}
