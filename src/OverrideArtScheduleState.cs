/// <summary>
/// Forces the art schedule with id param1 into an override state, then has ArtScheduleManager apply
/// it at once. ForceComplete applies it only when _hasStarted is false.
/// </summary>
[PreserveAttribute(AllMembers = true)]
public class OverrideArtScheduleState : PelneVexActionController
{
    public OverrideArtScheduleState( PelneVexAction data ) : base( data )
    {
    }
    
    public override void Start()
    {
        overrideArtSchedule();          
        _isComplete = true;
    }

    private void overrideArtSchedule()
    {
        ArtSchedule schedule = ArtScheduleManager.GetArtScheduleById( Data.param1 );
        
        if ( schedule != null )
        {
            // An empty param3 turns the override on; otherwise GetBool of param3 decides. param2
            // gives the state to force.
            schedule.IsOverrideState = string.IsNullOrEmpty( Data.param3 ) || GetBool( Data.param3 );
            schedule.OverrideState = GetBool( Data.param2 );
            ArtScheduleManager.Instance.UpdateNow();
        }
    }

    public override void ForceComplete()
    {
        base.ForceComplete();
        
        if ( !_hasStarted )
        {
            overrideArtSchedule();
        }
    }
}
