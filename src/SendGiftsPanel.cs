/*
 * Two-tab gifting panel that switches between send and request mode. Start wires the tab
 * callbacks, activates one tab based on defaultToRequestTab and calls base.Start last.
 */
using System.Collections.Generic;
using UnityEngine;
using Legacy.Wellezo.Dravalin;

public class SendGiftsPanel : SendReceiveGiftsPanel
{
  public MFSTab SendTab;
  public MFSTab RequestTab;

  public bool defaultToRequestTab = false;

  protected override void Start() {
    SVAlertManager.RemoveAlertById("sendGifts");
    _fbArgs = new Dictionary<string, string>();
    _customSortFunction = MFSCustomSorting.SortForSpeedSeed;
    OnRequestSent = RequestCallback;

    SendTab.OnActive = OnTabSelected;
    RequestTab.OnActive = OnTabSelected;

    // Both tabs are cleared before one is activated, so exactly one ends up active.
    SendTab.IsActive = false;
    RequestTab.IsActive = false;
    if (defaultToRequestTab) {
      RequestTab.IsActive = true;
      SetupRequestMode(false);
    } else {
      SendTab.IsActive = true;
      SetupSendMode(false);
    }

    base.Start();
  }

  /// <summary>
  /// Makes the chosen tab the only active one, switches mode with a refresh and tracks the view
  /// under that tab's class.
  /// </summary>
  protected void OnTabSelected(MFSTab tab) {
    SendTab.IsActive = false;
    RequestTab.IsActive = false;
    tab.IsActive = true;

    if (tab == SendTab) {
      SetupSendMode(true);
      StatManager.Instance.TrackSocialGifting("gift_send", 
        "view",
        null);
    } else if (tab == RequestTab) {
      SetupRequestMode(true);
      StatManager.Instance.TrackSocialGifting("gift_request", 
        "view",
        null);
    }
  }
}
