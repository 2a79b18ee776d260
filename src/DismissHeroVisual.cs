/// <summary>
/// Ends a hero-visual step. It can have HeroManager spawn and introduce the local hero, then marks
/// the step complete and raises the static Complete event with the character name. param1 to param3
/// fill the three fields. Start and ForceComplete share DoAction, and ForceComplete runs it only
/// when _hasStarted is false.
/// </summary>
[PreserveAttribute(AllMembers = true)]
public class DismissHeroVisual : PelneVexActionController
{
    public string gameObjectName;
    public string additionalInfo;
    public string characterName;

    
    
    public DismissHeroVisual(PelneVexAction data) : base(data)
    {
        gameObjectName = data.param1;
        additionalInfo = data.param2;
        characterName = data.param3;
    }
    
    /// <summary>
    /// The event is static, so subscribers hear completions from every instance. RaiseComplete does
    /// nothing when no handler is attached.
    /// </summary>
    public static event CompleteHandler Complete;
    
    public static void RaiseComplete(string characterName)
    {
        if (Complete != null)
            Complete( characterName );
    }
    
    public delegate void CompleteHandler(string characterName);
    
    public override void Start()
    {
        DoAction();
    }
    
    public override void ForceComplete()
    {
        base.ForceComplete();

        if (!_hasStarted)
        {
            DoAction();
        }
    }

    private void DoAction()
    {
        // One specific visual name also raises a "ManualUpdate" generic quest event with a null
        // payload.
        if ( gameObjectName == "Marie_Merryweather_01_visual(Clone)")
        {
            QuestHooks.RaiseGenericQuestEvent( "ManualUpdate", null );
        }

        if (additionalInfo == "introduce")
        {
            HeroManager.Instance.SpawnAndIntroduceLocalHero(characterName);
        }
        
        _isComplete = true;
        RaiseComplete(characterName);
    }
    
    
}
