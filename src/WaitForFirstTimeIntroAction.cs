/*
 * Waits until the SVBootstrapFirstTime player preference equals 1, checking on Start and on each
 * Update.
 */
using UnityEngine;

[PreserveAttribute(AllMembers = true)]
public class WaitForFirstTimeIntroAction : PelneVexActionController
{
	public WaitForFirstTimeIntroAction(PelneVexAction data) : base(data) { }

	public override void Start() 
	{
		Update();
	}

	public override void Update()
	{
        base.Update();

		_isComplete = PlayerPrefs.GetInt("SVBootstrapFirstTime") == 1;
	}
}
