/*
 * Starts a hero walking along a waypoint path. param1 names the scene object carrying
 * WaypointPathController, and param2 names the character whose visual should move. If the path
 * object or the hero visual is missing, an error is logged and the step returns unfinished. A
 * missing controller still completes the step.
 */
using UnityEngine;

[PreserveAttribute(AllMembers = true)]
public class PathHeroViaWaypoints : PelneVexActionController
{
    //Write param1 as GameObject name with WaypointPathController.cs component on it
    //param2 the character we want to path
    public string gameObjectName;
    public string characterName;
    
    
    public PathHeroViaWaypoints(PelneVexAction data) : base(data)
    {
        gameObjectName = data.param1;
        characterName = data.param2;
    }

    
    public override void Start()
    {            
        GameObject gameObject =  GameActionUtils.FindObjectByName(gameObjectName); 
        
        if(gameObject == null)
        {
            GameProtoActions.LogError("can't find target"); 
            return;
        }
        
        // For example, character "Hero" is looked up as "Hero_visual(Clone)", so the visual must
        // already exist in the scene.
        GameObject HeroObject = GameActionUtils.FindObjectByName(characterName + "_visual(Clone)");
        if(HeroObject == null)
        {
            GameProtoActions.LogError("can't find hero visual"); 
            return;
        }          
        
        WaypointPathController pathController = gameObject.GetComponent<WaypointPathController>();
        
        if(pathController != null)
        {
            pathController.StartObjectPathing(HeroObject);
        }        
                
        _isComplete = true;
    }
}
