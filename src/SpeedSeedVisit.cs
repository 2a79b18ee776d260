/*
 * Redraws a speed-seed bar every frame: it is hidden while SpeedSeedTime is 0, shows the seed
 * count against its maximum while seeds remain, and otherwise shows a countdown.
 */
using UnityEngine;

public class SpeedSeedVisit : MonoBehaviour
{
	public GameObject	TimerObject;
	public UILabel		TimerLabel;
	public GameObject	DetailsObject;
	public UILabel		DetailsLabel;
	
	public void SetupBar()
	{
		if (NeighborVisitManager.SpeedSeedTime == 0)
		{
			gameObject.SetActive(false);
			return;
		}
		
		int mySpeedSeed = NeighborVisitManager.MySpeedSeed;
		if (mySpeedSeed > 0)
		{
			TimerObject.SetActive(false);
			DetailsObject.SetActive(true);
			
			int maxSpeedSeed = InventoryHelper.Currency.GetMaxValue("speedseedvisit");
			DetailsLabel.text = mySpeedSeed.ToStringInvariant() + "/" + maxSpeedSeed.ToStringInvariant();
		}
		else
		{
			TimerObject.SetActive(true);
			DetailsObject.SetActive(false);
			
			// Seconds left until SpeedSeedTime; with SpeedSeedTime 90 seconds ahead of now, this
			// is 90.
			int	cummulativeSecond	= NeighborVisitManager.SpeedSeedTime - (int)SVTime.CurrentUnix();
			TimerLabel.text			= SVTime.SecondsAsFormattedString(cummulativeSecond, 2);
		}
	}

	void Update()
	{
		SetupBar();
	}
}
