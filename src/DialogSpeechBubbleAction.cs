/*
 * Shows or hides a speech bubble on the open dialog that carries the component named in param1. It
 * sends a Quest-localized text, or a hide message when the key is empty, and completes once such a
 * dialog is found.
 */
using UnityEngine;
using Legacy.Wellezo.Dravalin.ZLocalization;
using System.Collections.Generic;

[PreserveAttribute(AllMembers = true)]
public class DialogSpeechBubbleAction : PelneVexActionController
{
	public string dialogName;
	public string locKey;
	
	public DialogSpeechBubbleAction(PelneVexAction data) : base(data)
	{
		dialogName = data.param1;
		locKey = data.param2;
		Update();
	}

	public override void Update()
	{
		IEnumerable<SVDialog> dialogs = SVUIManager.Instance.GetOpenDialogs();
		foreach(SVDialog dialog in dialogs)
		{
			Component c = dialog.GetComponent(dialogName);
			if(c != null)
			{
				if (locKey != string.Empty)
				{
					c.SendMessage("ShowSpeechBubble", ZLoc.T("Quest", locKey));
				}
				else
				{
					c.SendMessage("HideSpeechBubble");
				}
				_isComplete = true;
			}
		}
	}
}
