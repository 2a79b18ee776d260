/*
 * Completes while an active object named param1 exists, rechecking with GameObject.Find on Start
 * and on every Update.
 */
using UnityEngine;

[PreserveAttribute(AllMembers = true)]
public class WaitForObjectSpawn : PelneVexActionController
{
	public string objectName;

	public WaitForObjectSpawn(PelneVexAction data) : base(data)
	{
		objectName = data.param1;
	}

	public override void Start()
	{
		Update();
	}

	public override void Update()
	{
		base.Update();

		_isComplete = GameObject.Find(objectName) != null;
	}
}
