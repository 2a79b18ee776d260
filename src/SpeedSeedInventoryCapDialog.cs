/*
 * On Start, fills the label with the player's speed seed count, clamped so it shows at most the
 * cap, next to the cap itself. The OK handler closes this dialog and also closes the community
 * dialog when one exists.
 */
using UnityEngine;
using Legacy.Wellezo.Dravalin.ZLocalization;

public class SpeedSeedInventoryCapDialog : MonoBehaviour
{
	public UILabel CountLabel;
	void Start()
	{
		if (CountLabel != null)
		{
			SVInventory inv = SVPlayer.Instance.GetInventory("currency");
			string current = LocaleFormatter.formatNumber(Mathf.Clamp(inv.GetCount("speedseed"), inv.GetCount("speedseed"), inv.GetMaxValue("speedseed")), "number");
			CountLabel.text = Legacy.Wellezo.Dravalin.ZLocalization.ZLoc.T2("Dialogs", "SpeedSeedInventoryMax_count", "current", current, "max", inv.GetMaxValue("speedseed"));
		}
	}
	void OnOkClicked(GameObject target)
	{
		SVUIManager.Instance.CloseDialog(gameObject, false);
		if (CommunityDialog.Instance != null && CommunityDialog.Instance.gameObject != null)
		{
			SVUIManager.Instance.CloseDialog(CommunityDialog.Instance.gameObject, false);
		}
	}
}
