/*
 * Shows a live countdown to nextSendTime and closes on any click.
 */
using UnityEngine;

public class BackFortyCooldownDialog : MonoBehaviour
{
	public long nextSendTime;

	public UILabel timerLabel;

	private void Update()
	{
		// Recomputed each frame from the current Unix time; past nextSendTime the count is
		// negative.
		int seconds = (int)(nextSendTime - SVTime.CurrentUnix());
		timerLabel.text = SVTime.SecondsAsFormattedString(seconds, 2, "dhms%");
	}

	private void OnClick()
	{
		SVUIManager.Instance.CloseDialog(base.gameObject, false);
	}
}
