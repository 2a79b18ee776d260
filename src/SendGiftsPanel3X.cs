/*
 * Three-tab gifting panel with send, 1x request and 3x request tabs that always opens on the 3x
 * tab. On its first showing it plays the attached animation and stores a flag so the animation is
 * not replayed. Each tab sets its friend filter, sort function and stat class before switching
 * mode.
 */
using System.Collections.Generic;
using UnityEngine;
using Legacy.Wellezo.Dravalin;
using Legacy.Wellezo.Dravalin.ZLocalization;

public class SendGiftsPanel3X : SendReceiveGiftsPanel
{
  public MFSTab SendTab;
  public MFSTab RequestTab1X;
  public MFSTab RequestTab3X;
  public GameObject badge3X;

  private const string hasBeenSeenKey = "SendGiftsPanel3XHasBeenSeen";

  public static bool hasBeenSeen
  {
    get
    {
      // The flag is stored as an int; any nonzero value counts as seen.
      return InventoryHelper.GetFlag(hasBeenSeenKey) == 0 ? false : true;
    }
    private set
    {
      InventoryHelper.SetFlag(hasBeenSeenKey, value ? 1 : 0);
    }
  }

  public static bool experimentIsActive
  {
    get
    {
      // True only for experiment variants 2 or 3.
      return EosManager.Instance.GetExperimentVariantAsInt("tt_invites_onoff") == 2 ||
          EosManager.Instance.GetExperimentVariantAsInt("tt_invites_onoff") == 3;
    }
  }

  protected override void Start() {
    SVAlertManager.RemoveAlertById("sendGifts");
    SendTab.OnActive = OnTabSelected;
    RequestTab1X.OnActive = OnTabSelected;
    RequestTab3X.OnActive = OnTabSelected;
    _fbArgs = new Dictionary<string, string>();
    _customSortFunction = MFSCustomSorting.SortFriendsOnLiklihoodToInstall;
    OnRequestSent = RequestCallback;

    // The first tab is set up without a refresh.
    OnTabSelected(RequestTab3X, false);

    if (hasBeenSeen == false) {
      var animator = GetComponent<Animation>();
      if (animator != null) {
        animator.Play();
      }
      hasBeenSeen = true;
    }

    base.Start();
  }

  protected void OnTabSelected(MFSTab tab) {
    OnTabSelected(tab, true);
  }

  /// <summary>
  /// The 3x badge is shown only while the 3x tab is active. The send tab leaves _statClass as it
  /// was, so its view is tracked under the previous class.
  /// </summary>
  protected void OnTabSelected(MFSTab tab, bool refresh) {
      SendTab.IsActive = false;
      RequestTab1X.IsActive = false;
      RequestTab3X.IsActive = false;
    tab.IsActive = true;
    badge3X.SetActive(false);

    if (tab == SendTab) {
      friendType = MFSDialog.FriendType.All;
      _customSortFunction = MFSCustomSorting.SortForSpeedSeed;
      SetupSendMode(refresh);
    } else if (tab == RequestTab1X) {
      friendType = MFSDialog.FriendType.All;
      _customSortFunction = MFSCustomSorting.SortForSpeedSeed;
      SetupRequestMode(refresh);
      _statClass = "gift_request_1x";
    } else if (tab == RequestTab3X) {
      friendType = MFSDialog.FriendType.NonAppUser;
      _customSortFunction = MFSCustomSorting.SortFriendsOnLiklihoodToInstall;
      badge3X.SetActive(true);
      SetupRequestMode(refresh);
      Desc.text = ZLoc.T("Dialogs", "FriendsGifting_Get3x");
      _statClass = "gift_request_3x";
      SetupTracking("gifting", "gift_request", "3x_sunshine");
    }

    StatManager.Instance.TrackSocialGifting(_statClass,
        "view", null);
  }
}
