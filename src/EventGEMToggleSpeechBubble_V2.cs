/*
 * Toggles the speech bubble on the first open dialog that holds an EventV2_GEM_MainViewModel and
 * sets its Quest-localized text. It completes even when no such dialog exists.
 */
using Legacy.Wellezo.Dravalin.ZLocalization;
using System.Collections;
using System.Collections.Generic;

[PreserveAttribute(AllMembers = true)]
public class EventGEMToggleSpeechBubble_V2 : PelneVexActionController
{
	public bool turnOn;
	public string locKey;
	
	public EventGEMToggleSpeechBubble_V2(PelneVexAction data) : base(data)
	{
		turnOn = GetBool(data.param1);
		locKey = data.param2;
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
			
			// When the bubble is currently hidden, the text goes into the static
			// SpeechBubbleViewModel._bubbleTxt. When it is already shown, the text is set on the
			// child SpeechBubbleViewModel instance, if one is found.
			if (!viewModel.getSpeechBubbleActive)
			{
				viewModel.getSpeechBubbleActive = turnOn;
				SpeechBubbleViewModel._bubbleTxt = ZLoc.T("Quest", locKey);
			}
			else
			{
				viewModel.getSpeechBubbleActive = turnOn;
				SpeechBubbleViewModel speechBubbleViewModel = viewModel.GetComponentInChildren<SpeechBubbleViewModel>();
				
				if (speechBubbleViewModel != null)
				{
					speechBubbleViewModel.BubbleTxt = ZLoc.T("Quest", locKey);
				}
			}
			break;
		}
		_isComplete = true;
	}
}
