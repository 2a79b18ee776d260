/*
 * Puts localized text into the speech bubble of the first open dialog that has a
 * DialogSpeechBubble. param1 is the key and param2 the package.
 */
using System.Collections.Generic;

[PreserveAttribute(AllMembers = true)]
public class ShowDialogSpeechBubbleAction : PelneVexActionController
{
    public string locKey;
    public string locPackage;
    
    public ShowDialogSpeechBubbleAction(PelneVexAction data) : base(data)
    {
        locKey = data.param1;
        locPackage = data.param2;
    }
    
    public override void Start()
    {
        IEnumerable<SVDialog> openDialogs = SVUIManager.Instance.GetOpenDialogs(); 
        
        foreach(SVDialog openDialog in openDialogs)
        {          
            DialogSpeechBubble dialogSpeechBubble = openDialog.GetComponent<DialogSpeechBubble>();
            
            if(dialogSpeechBubble != null)
            {
                // Only that first dialog is updated. If no open dialog has a bubble, the step
                // completes with no change.
                dialogSpeechBubble.SetSpeechBubbleText( locKey, locPackage );
                break;
            }
        }
        
        _isComplete = true;
    }
}
