/*
 * Shows a localized reward tooltip at tooltipLocation only while the panel is held down, and
 * destroys any open tooltip on each press or release.
 */
using Legacy.Wellezo.Dravalin.ZLocalization;
using UnityEngine;

public class RewardPanelPopup : MonoBehaviour
{
	public SVTooltip tooltipPrefab;

	public Transform tooltipLocation;

	private SVTooltip _currentTooltip;

	private void OnPress(bool isDown)
	{
		if (_currentTooltip != null)
		{
			_currentTooltip.Destroy();
		}
		if (isDown)
		{
			_currentTooltip = SVTooltip.AddTooltip(tooltipLocation.gameObject, tooltipPrefab.gameObject, ZLoc.T2("Dialogs", "QuestDialog_Reward_Tooltip"));
		}
	}
}
