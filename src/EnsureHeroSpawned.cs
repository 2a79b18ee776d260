using UnityEngine;
using System;

/// <summary>
/// Hero visuals are lazily spawned. And they're despawned as the player moves around. In
/// cases where a flow wants to move a hero, we need to ensure that the visual exists.
/// </summary>
[PreserveAttribute(AllMembers = true)]
public class EnsureHeroSpawned : PelneVexActionController
{
    //Write param1 as GameObject name (Must be the same one used by the following PathHeroViaWaypoints Action)
    // param2 is the character we want to visual of, param3 is the orientation along the Y axis.
    public string gameObjectName;
    public string characterName;
    public int y;
    
    public EnsureHeroSpawned(PelneVexAction data) : base(data)
    {
        gameObjectName = data.param1;
        characterName = data.param2;
        y = GetInt(data.param3);
    }
    
    public override void Start()
    {
        // Completion depends only on finding the anchor object; a hero that cannot be produced
        // still returns true.
        if(SpawnHero() == true)
            _isComplete = true;
    }

    private bool SpawnHero()
    {
        GameObject anchor =  GameActionUtils.FindObjectByName(gameObjectName); 
        
        if(anchor == null)
        {
            GameProtoActions.LogError("can't find target"); 
            return false;
        }
        
        // When a hero object is returned it is moved to the anchor, turned to y degrees about the
        // vertical axis and set to idle; it is assumed to carry an AnimationPlayer.
        GameObject HeroObject = IntroduceFarmHand.GetCharacterObjectForFTUE(characterName);

        if(HeroObject != null)
        {
            HeroObject.transform.position = anchor.transform.position;
            HeroObject.transform.rotation = Quaternion.Euler(0, y, 0);
            AnimationPlayer animComponent = HeroObject.GetComponent<AnimationPlayer>();
            animComponent.CrossFade( "idle_01" );
                            
        }
        
        return true;                
    }

    public override void ForceComplete()
    {
        base.ForceComplete();
        
        // Places the hero only when Start never ran, so a skipped step still leaves the visual
        // where later pathing expects it.
        if(!_hasStarted)
        {
            SpawnHero();
        }

        
    }
}
