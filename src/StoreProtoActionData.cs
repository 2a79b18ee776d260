/// <summary>
/// Copies this step's own action data into FTUEManager.CachedProtoActionData. ForceComplete stores
/// it too when _hasStarted is false.
/// </summary>
[PreserveAttribute(AllMembers = true)]
public class StoreProtoActionData : PelneVexActionController
{
    public StoreProtoActionData(PelneVexAction data) : base( data )
    {
    }
    
    public override void Start()
    {
        FTUEManager.CachedProtoActionData = Data;
        _isComplete = true;
    }
    
    public override void ForceComplete()
    {
        base.ForceComplete();
        
        if ( !_hasStarted )
        {
            FTUEManager.CachedProtoActionData = Data;
        }
    }
}
