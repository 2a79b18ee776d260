/*
 * Completes once DialogManager reports no queued dialogs, checking on Start and on every Update. A
 * forced completion closes all open dialogs when the action had started.
 */
using Wellezo.Core.Platform;
using UnityEngine;

//Waits until no dialogs are queued any more.
[PreserveAttribute(AllMembers = true)]
public class WaitForAllDialogsClosedAction : PelneVexActionController
{
	public WaitForAllDialogsClosedAction(PelneVexAction data) : base(data) { }

	public override void Start() 
	{
		Update();
	}
	
	public override void Update()
	{
        base.Update();

		_isComplete = !DialogManager.Instance.AnyQueuedDialogs();
	}

	public override void ForceComplete()
	{
		base.ForceComplete();

		if(HasStarted)
		{
			SVUIManager.Instance.CloseAllDialogs();
		}
	}
}
