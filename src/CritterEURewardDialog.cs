/*
 * Hooks the sibling SVDialog's close callback so that closing sprays silver and gold habitat-feed
 * doobers to the HUD from two scene anchors; nothing is hooked if there is no SVDialog.
 */
using UnityEngine;

public class CritterEURewardDialog : MonoBehaviour
{
	public Transform silverFeedSource;
	public Transform goldFeedSource;
	
	private void Start()
	{
		SVDialog dialog = GetComponent<SVDialog>();

		if (dialog != null) 
		{
			dialog.CloseDelegate = OnClose;
		}
	}
	
	public void OnClose()
	{
		// Add doobers to fly from buildings to the HUD
		SVUIManager.Instance.SprayUIDoobersForResource("Critter_Habitat_Feed_Silver", 2, 1, silverFeedSource.position, 0, false, 0, default(Color), true, true);
		SVUIManager.Instance.SprayUIDoobersForResource("Critter_Habitat_Feed_Gold", 1, 1, goldFeedSource.position, 0, false, 0, default(Color), true, true);
	}
}
