/*
 * Hides the speech bubble on the first open dialog whose children include an
 * EventV2_GEM_MainViewModel, leaving later dialogs untouched. It completes even when no dialog
 * matched.
 */
using System.Collections;
using System.Collections.Generic;

[PreserveAttribute(AllMembers = true)]
public class HideSpeechBubbleAction_V2 : PelneVexActionController
{
	public HideSpeechBubbleAction_V2(PelneVexAction data) : base(data) 
	{
	}
	
	public override void Start()
	{
		IEnumerable< SVDialog > dialogs = SVUIManager.Instance.GetOpenDialogs();
		foreach(SVDialog dialog in dialogs)
		{
			EventV2_GEM_MainViewModel viewModel = dialog.GetComponentInChildren<EventV2_GEM_MainViewModel>();
			
			if(viewModel == null)
			{
				continue;
			}
			
			viewModel.getSpeechBubbleActive = false;
			break;
		}
		_isComplete = true;
	}
}
