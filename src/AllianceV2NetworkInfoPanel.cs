/*
 * Switches the panel between a spinner and a localized status message, so exactly one of the two
 * is visible.
 */
using UnityEngine;
using Wellezo.Core.Util;

public class AllianceV2NetworkInfoPanel : AllianceV2BasePanel
{
	public const string lsNetworkFailure = "AllianceManager_NetworkInfo_Failure";

	public GameObject Spinner;

	public SVLocLabel InfoLabel;

	public void SwitchToWaiting()
	{
		Spinner.SetActive(value: true);
		InfoLabel.gameObject.SetActive(value: false);
	}

	public void SwitchToMessage(string locKey)
	{
		Spinner.SetActive(value: false);
		InfoLabel.gameObject.SetActive(value: true);
		InfoLabel.LocKey = locKey;
		InfoLabel.Localize();
	}
}
