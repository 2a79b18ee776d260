/*
 * Does nothing without a treasure hunting mode instance. Otherwise it records a HUD click and goes
 * to the treasure hunt if unlocked, or else shows an early-access card.
 */
using UnityEngine;

public class ButtonOpenLighthouse : SVButtonAction
{
	protected override void PerformAction()
	{
		if(TreasureHuntingMode.Instance == null)
				{
						return;
				}

        StatManager.Instance.TrackCount("lighthouse_HUD", "", "", "click", "", 1);

        if (TreasureHuntingManager.isUnlocked())
        {
            TreasureHuntingManager.GoThere();
        }
        else
        {
            MotdMainDialog.OpenCustomMotd(MotdCardType.GenericIntro, false, false, false, null, "MOTD_LighthouseEarlyAccess");
        }
	}
}
