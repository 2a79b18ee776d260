/*
 * Shows a reward amount as a plus sign followed by the number formatted for the locale.
 */
using UnityEngine;
using Legacy.Wellezo.Dravalin.ZLocalization;

public class FriendsRewardCell : MonoBehaviour {
	public UILabel AmountLabel;
	
	public void Setup(int amount) 
	{
		if (this.AmountLabel != null)
		{
			this.AmountLabel.text = "+" + LocaleFormatter.formatNumber(amount, "number", false);
		}
	}
}
