/*
 * Reactivates the chest remembered by HideTreasureChest, falling back to a search for
 * TreasureChest, then clears the remembered reference. Without any chest it logs an error and
 * returns without completing.
 */
using UnityEngine;

[PreserveAttribute(AllMembers = true)]
public class ShowTreasureChest : PelneVexActionController
{
	public ShowTreasureChest(PelneVexAction data) : base(data) { }

	public override void Start() 
	{
		GameObject chest = HideTreasureChest.chest ?? GameActionUtils.FindObjectByName("TreasureChest");
		if(chest != null)
		{
			chest.SetActive(true);
			HideTreasureChest.chest = null;
		}
		else
		{
			GameProtoActions.LogError("ShowTreasureChest could not find target game object: TreasureChest");
			return;
		}

		_isComplete = true;
	}
}
