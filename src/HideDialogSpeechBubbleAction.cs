/*
 * Hides the speech bubble on the first open dialog that has a DialogSpeechBubble component. The
 * step completes whether or not such a dialog was found.
 */
using System.Collections.Generic;

[PreserveAttribute(AllMembers = true)]
public class HideDialogSpeechBubbleAction : PelneVexActionController
{
    public HideDialogSpeechBubbleAction(PelneVexAction data) : base(data)
    {
    }
    
    public override void Start()
    {
        IEnumerable<SVDialog> openDialogs = SVUIManager.Instance.GetOpenDialogs(); 
        
        foreach(SVDialog openDialog in openDialogs)
        {          
            DialogSpeechBubble dialogSpeechBubble = openDialog.GetComponent<DialogSpeechBubble>();
            
            if(dialogSpeechBubble != null)
            {
                dialogSpeechBubble.HideSpeechBubble();
                // Later dialogs that also have bubbles keep them.
                break;
            }
        }
        
        _isComplete = true;
    }
}
