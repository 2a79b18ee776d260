/*
 * Builds the speed seed gifting tab's content. If the player has reached
 * FacebookGiftingManager.LevelGate and either Facebook is authenticated or the graph service is
 * available, the tab is unlocked and spawns the unlocked prefab, using the 3x variant while that
 * experiment is active. Otherwise it spawns the locked prefab, activates it and sets it up.
 */
using UnityEngine;
using Wellezo.Core.Util;

public class SpeedSeedGiftingPanelTab : GiftingPanelTab
{
	public GameObject TargetUnlockedPrefab3x;
	
	//Setup
	protected override void SpawnContent()
	{
		SVLevelManager lvl = SVLevelManager.Instance;
		
		if (lvl != null &&
		    lvl.Level >= FacebookGiftingManager.LevelGate &&
		    (SocialManager.IsFacebookAuthenticated || GraphManager.CheckGraphServiceAvailable())) 
		{
			isLocked = false;
			if(SendGiftsPanel3X.experimentIsActive)
			{
				target = NGUITools.AddChild(targetPrefabParent, TargetUnlockedPrefab3x);
			} 
			else 
			{
				target = NGUITools.AddChild(targetPrefabParent, TargetUnlockedPrefab);	
			}
		}
		else
		{
			target = NGUITools.AddChild(targetPrefabParent, TargetLockedPrefab);
			target.SetActive(true);
			target.GetComponent<GiftingPanelLocked>().Setup();
		}
	}
}
