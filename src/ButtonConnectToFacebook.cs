using UnityEngine;

/// <summary>
/// Connects the player's Facebook account (when online), tracking the tap under the stats
/// kingdom of the panel it sits in.
/// </summary>
public class ButtonConnectToFacebook : SVButtonAction
{
	public SVDialog parentDialog;

	public System.Action<bool> callback;

	/// <summary>
	/// The stats kingdom the tap is counted under.
	/// </summary>
	public string StatsKingdom;

	protected override void PerformAction()
	{
		base.PerformAction();

		if (!string.IsNullOrEmpty(StatsKingdom) && StatManager.Instance != null)
		{
			StatManager.Instance.TrackCount("social", StatsKingdom, "facebook_connect", "click", 1);
		}

		SocialManager sm = SocialManager.Instance;
		if (!NetStatus.IsOnline())
		{
			ToasterHelper.ShowMDSToaster(5f);
		}
		else if (sm != null)
		{
			sm.Connect(Legacy.Wellezo.Dravalin.ZDKSNID.Facebook, callback);
		}
	}
}
