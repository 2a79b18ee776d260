/*
 * Accumulates frame time in Update and completes once it strictly exceeds the param1 duration.
 * Example: 2 seconds at 0.5-second frames needs five frames.
 */
using UnityEngine;

[PreserveAttribute(AllMembers = true)]
public class WaitForSecondsAction : PelneVexActionController
{
	public float duration;
	private float elapsed = 0f;
	
	public WaitForSecondsAction(PelneVexAction data) : base(data) 
	{
		duration = GetFloat(data.param1);
	}

	public override void Update() 
	{
		elapsed += Time.deltaTime;
		if(elapsed > duration)
		{
			_isComplete = true;
		}
	}
}
