/*
 * Drives a 3x tab that asks lapsed friends for gifts. It sends bulk requests by player id, tagged
 * with REACTS_3X_TAG, then push-notifies the friends the panel will no longer send to. Init
 * relabels the tab, and GetFriendsToSend asks the panel for lapsed friends.
 */
using System.Collections.Generic;
using Legacy.Wellezo.Dravalin;
using Legacy.Wellezo.Dravalin.ZLocalization;

public class SGiftsPanel3XReactsController : GiftsPanel3XController
{
  public const string REACTS_3X_TAG = "3xReacts";

  private SendSocialGiftsPanel3X _panel;
  
  public SGiftsPanel3XReactsController(SendSocialGiftsPanel3X panel)
  {
    _panel = panel;
  }

  public void Init()
  {
    SVLocLabel tabLabel = _panel.RequestTab3X.GetComponentInChildren<SVLocLabel>();
    tabLabel.LocKey = "FriendsGifting_tabRemind";
    tabLabel.Localize();
  }

  public void SetupRequestMode()
  {
    _panel.Desc.text = ZLoc.T("Dialogs", "FriendsGifting_Ask3x");
  }

  public List<Friend> GetFriendsToSend()
  {
    return _panel.GetFriendsToShowByLapsed(true);
  }

  public bool SendSocialRequestType(string socialGiftId, List<Friend> friends, string title, string msg)
  {
    bool result = false;
    List<string> friendPids = new List<string>(0);
    foreach (Friend friend in friends)
    {
      friendPids.Add(friend.PlayerID);
    }
    // Nothing is sent and false is returned when the list is empty or the gift id is empty.
    if (friendPids.Count > 0 && !string.IsNullOrEmpty(socialGiftId))
    {
      result = true;
      List<string> onloadRequestEmid = new List<string>();
      onloadRequestEmid.Add(REACTS_3X_TAG);
      SocialGiftManager.Instance.BulkSendSocialEntitiesToFriends(friendPids, socialGiftId, 3, SocialGiftManager.RequestType.RequestGift, _panel.ParentDestination,
        onloadRequestEmid,
        (int numSucceeded) =>
        {
          SVDebugLog.SplunkLogDynamicSampled(string.Format("SocialGiftManager sent {0} of {1} successfully", numSucceeded, friendPids.Count), "SocialMFSSend", string.Format("{0}: {1}", _panel.ParentDestination, socialGiftId), SVDebugLog.SplunkSampleId.SocialGifting_Logs);
          // Walking backwards keeps RemoveAt from skipping entries. Friends CanSendToPID still
          // accepts are dropped, so only the others get a notification. This edits the caller's
          // list.
          for (int i = friends.Count - 1; i >= 0; i--)
          {
            if (_panel.CanSendToPID(friends[i].PlayerID))
            {
              friends.RemoveAt(i);
            }
          }
          // Falls back to a localized generic name when no farm name is available.
          var farmName = (SocialManager.Instance != null && SocialManager.Instance.FarmName != null ? SocialManager.Instance.FarmName : ZLoc.T("App", "YourFriend"));
          foreach (Friend friend in friends) {
              if (friend == null) {
                continue;
              }
              PushNotificationManager.Instance.PushNotification(friend.SNZID, PushNotificationCategory.REMIND_R3X_SUNSHINE, friend.LanguageLocale,
                  "App", "lapsed_3x_sunshine_notif", new Dictionary<string, object>{ { "friendName", farmName } });
          }
          // Reports success if at least one send succeeded, passing the filtered list.
          _panel.OnRequestSent(numSucceeded > 0, friends);
          _panel.UpdateBusy();
        }
      );
      // Called right after starting the send and again in the callback, so the panel's busy state
      // is refreshed at both points.
      _panel.UpdateBusy();
    }
    return result;
  }
}
