/*
 * Drives the 3x request tab by sending Facebook requests to invitable friends. GetFriendsToSend
 * filters the invitable list, and SetupRequestMode sets the description and creates _fbArgs, so it
 * has to run before sending. SendSocialRequestType records recipients in _pendingFbInvites by user
 * id. The success callback then matches the returned ids against that map before tracking and
 * reporting them.
 */
using System.Collections.Generic;
using Legacy.Wellezo.Dravalin;
using Legacy.Wellezo.Dravalin.ZLocalization;
using UnityEngine;

public class SGiftsPanel3XFBInvitesController : GiftsPanel3XController 
{
  protected Dictionary<string, string> _fbArgs;
  private Dictionary<string, Friend> _pendingFbInvites;
  private SendSocialGiftsPanel3X _panel;

  public SGiftsPanel3XFBInvitesController(SendSocialGiftsPanel3X panel)
  {
    _panel = panel;
  }

  public void Init()
  {
    
  }

  public List<Friend> GetFriendsToSend()
  {
    List<Friend> friends = new List<Friend>();
    foreach (KeyValuePair<string, Friend> keyValuePair in SocialManager.Instance.InvitableUserFriends)
    {
      Friend friend = keyValuePair.Value;
      // Keeps only Facebook friends, comparing SnId with the network id as an invariant string,
      // and only those with a user id.
      if (friend.SnId == WellezoConvert.ToStringInvariant((int)ZDKSNID.Facebook) && !string.IsNullOrEmpty(friend.UserId))
        friends.Add(friend);
    }

    return friends;
  }

  public void SetupRequestMode()
  {
    _panel.Desc.text = ZLoc.T("Dialogs", "FriendsGifting_Get3x");
    _fbArgs = new Dictionary<string, string>();
    _fbArgs["type"] = "gift_request";
    _fbArgs["source"] = "mobile";
  }

  public bool SendSocialRequestType(string socialGiftId, List<Friend> friends, string title, string msg)
  {
    bool result = false;
    List<string> recipientSnuids = new List<string>(0);
    // Each send replaces the pending map, so only the latest batch is matched by the callbacks.
    _pendingFbInvites = new Dictionary<string, Friend>();
    foreach (Friend friend in friends)
    {
      recipientSnuids.Add(friend.UserId);
      _pendingFbInvites[friend.UserId] = friend;
    }

    // Nothing is sent and false is returned when there are no recipients or the gift id is empty.
    if (recipientSnuids.Count > 0 && !string.IsNullOrEmpty(socialGiftId))
    {
      result = true;
      WellezoMiSocial.SendRequestToFriendsWithSnuids(recipientSnuids, ZDKSNID.Facebook, title, msg, _fbArgs, new System.Action<List<string>>(FBRequestSuccessCallback), new System.Action(FBRequestErrorCallback));
    }

    return result;
  }

  protected void FBRequestSuccessCallback(List<string> snuids)
  {
    if (this == null || _pendingFbInvites == null)
      return;

    List<Friend> friendList = new List<Friend>(0);
    foreach (string snuid in snuids)
    {
      Friend friend;
      // Only ids from the pending batch are counted; the sent request is tracked only when the id
      // parses as a long.
      if (_pendingFbInvites.TryGetValue(snuid, out friend))
      {
        string id = snuid;
        long result;
        if (long.TryParse(id, out result))
        {
          _panel.TrackRequestSent(id);
        }
        SocialManager.Instance.SetFriendRequestTime(id, SocialManager.RequestType.RequestSpeedSeed);
        friendList.Add(friend);
      }
    }

    // Cleared so a repeated callback adds nothing; OnRequestSent still runs, with an empty list in
    // that case.
    _pendingFbInvites.Clear();
    if (friendList.Count > 0)
    {
      _panel.Refresh();
    }

    if (_panel.OnRequestSent != null)
      _panel.OnRequestSent(true, friendList);
  }

  protected void FBRequestErrorCallback()
  {
    if (_panel.OnRequestSent == null)
      return;
    _panel.OnRequestSent(false, null);
  }
}
