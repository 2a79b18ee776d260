/*
 * Tracks views, closes and purchase clicks of the treasure-hunting help dialog, dispersing the HUD
 * on start and restoring it on close.
 */
using UnityEngine;

[RequireComponent(typeof(SVDialog))]
public class TreasureHuntingHelp : MonoBehaviour
{
	private void Start()
	{
		StatManager.Instance.TrackCount("hud_clicks", "motd", "Help-TreasureHunting", "view", null, null, 1);
		StatManager.Instance.TrackCount("game_actions", "treasure_hunting", "help_dialog", null, null, null, 1);
		HUDTween.RaiseTween(HUDTweenType.disperse, null, 0.5f);
	}

	private void OnDialogClosing()
	{
		StatManager.Instance.TrackCount("hud_clicks", "motd", "Help-TreasureHunting", "close", null, null, 1);
		HUDTween.RaiseReset(HUDTweenType.disperse, null, 0.5f);
	}

	public void OnPurchaseClick()
	{
		// Only records the click; nothing is bought here.
		StatManager.Instance.TrackCount("hud_clicks", "motd", "Help-TreasureHunting", "click", null, null, 1);
	}
}
