/*
 * Turns the HUD off through GameProtoActions.ToggleHUD and completes in the same call.
 */
using UnityEngine;

[PreserveAttribute(AllMembers = true)]
public class HideHUD : PelneVexActionController
{
	public string hud;

	public HideHUD(PelneVexAction data) : base(data)
	{
		hud = data.param1;
	}

	public override void Start()
	{
        GameProtoActions.ToggleHUD(false);
		_isComplete = true;
	}
}
