/*
 * Receive panel that always uses "speedseed" as the gift item, ignoring both the binding and the
 * override, and logs only the social gifting view stat when it opens.
 */
using Wellezo.Core.Util;

public class SunshineSocialReceiveGiftsPanel : SocialReceiveGiftsPanel
{	
	protected override void StatOpen()
	{
		int cnt = SVAlertManager.NumAlertsForCategory("sendGifts");
		StatManager.Instance.TrackSocialGifting("gift_accept", "view", cnt.ToStringInvariant());
	}
	
	protected override void OnBind()
	{
		_socialGiftId = "speedseed";		
	}
}
