/*
 * Deactivates the TreasureChest object and keeps it in the static chest field so that
 * ShowTreasureChest can reactivate it. If the object is missing, it logs an error and Start
 * returns without completing.
 */
using UnityEngine;

[PreserveAttribute(AllMembers = true)]
public class HideTreasureChest : PelneVexActionController
{
	public static GameObject chest;

	public HideTreasureChest(PelneVexAction data) : base(data) { }

	public override void Start() 
	{
		GameObject go = GameActionUtils.FindObjectByName("TreasureChest");
		if (go != null)
		{
			HideTreasureChest.chest = go;
			go.SetActive(false);
		}
		else
		{
			GameProtoActions.LogError("HideTreasureChest could not find target game object: TreasureChest");
			return;
		}

		_isComplete = true;
	}
}
