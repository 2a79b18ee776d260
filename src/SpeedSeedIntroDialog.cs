/*
 * Grants starting speed seeds once. When this dialog is destroyed while gifting is unlocked and
 * the first-time flag is still 0, it sprays the number of seeds set in the settings from
 * dooberSpawnPoint and sets the flag to 1, so later dialogs grant nothing.
 */
using UnityEngine;

public class SpeedSeedIntroDialog : MonoBehaviour {
	const string kFirstTimeSpeedSeed = "speedSeedFTUE";
	private static int NumStartingSpeedSeeds{
		get {
			return (int) PelneVexDatabase.GetSetting("GiftingInitialSpeedSeedGrant");
		}
	}
	
	public Vector3 dooberSpawnPoint;

	public static bool IsEligible(){
		return FacebookGiftingManager.IsUnlocked &&
			InventoryHelper.GetFlag(kFirstTimeSpeedSeed) == 0;
	}
	private void OnDestroy(){
		if (IsEligible()){
			SVUIManager.Instance.SprayDoobersForResource(
				"speedseed", 
				NumStartingSpeedSeeds, 
				1, 
				dooberSpawnPoint, 
				0f, 
				0, 
				false, 
				false, 
				null
			);
			InventoryHelper.SetFlag(kFirstTimeSpeedSeed, 1);
		}
	}
}
