/*
 * Closes every open dialog through the UI manager and completes at once; a forced completion also
 * closes all dialogs after the base handling.
 */
using UnityEngine;

[PreserveAttribute(AllMembers = true)]
public class CloseAllDialogsAction : PelneVexActionController
{
	public CloseAllDialogsAction(PelneVexAction data) : base(data)
	{
	}

	public override void Start()
	{
		SVUIManager.Instance.CloseAllDialogs();
		_isComplete = true;
	}

	public override void ForceComplete()
	{
		base.ForceComplete();
		SVUIManager.Instance.CloseAllDialogs();
	}
}
