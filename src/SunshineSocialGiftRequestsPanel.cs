/*
 * Replaces the base opening stat with one view count logged under "social_center", carrying the
 * number of pending "sendGifts" alerts.
 */
using Wellezo.Core.Util;

public class SunshineSocialGiftRequestsPanel : SocialGiftRequestsPanel
{	
	protected override void StatOpen()
	{
		int cnt = SVAlertManager.NumAlertsForCategory("sendGifts");
		StatManager.Instance.TrackCount("hud_clicks", "social_center", "gifting", "gift_requests", "view", cnt.ToStringInvariant(), 1);
	}
}
