/*
 * Opens the seafarer dialog once the object named in param1 exists in the scene.
 */
using UnityEngine;

[PreserveAttribute(AllMembers = true)]
public class OpenSeafarerDialog : PelneVexActionController
{
    //param1: name of a GameObject that must exist in the scene
    public string gameObjectName;
    
    public OpenSeafarerDialog(PelneVexAction data) : base(data)
    {
        gameObjectName = data.param1;
    }
    
    public override void Start()
    {            
        GameObject gameObject =  GameActionUtils.FindObjectByName(gameObjectName); 
        
        if(gameObject == null)
        {
            GameProtoActions.LogError("can't find target"); 
            // Returning here leaves _isComplete unset, so the step stays unfinished. The found
            // object is not used beyond this check.
            return;
        }
        
        TapOpenSeafarer.PopSeafarerDialog();
        
        _isComplete = true;
    }
}
