using UnityEngine;
using Legacy.Wellezo.Dravalin.ZLocalization;

// Should only be one SVButtonAction allowed due it changing the active button
// On the parent dialog GameObject where parent=gameObject
// Any additional SVButtonActions seems to get pasted (last wins)
[RequireComponent(typeof(UIButton))]
public class WatchToEarnButton : SVButtonAction
{
  public UILabel ButtonText;
  public SVDialog parentDialog;

  private string _zoneId;

  public string watchToEarnType = "quest"; // game_board

  void Awake()
  {
    // The zone is fixed in Awake, so watchToEarnType must be set before then, by the prefab or
    // inspector.
    _zoneId = GetZoneId();

    if (AdsPlatformManager.Instance.IsFeatureEnabled(_zoneId))
    {
      bool canShow = AdsPlatformManager.Instance.CanShowVideoAd(_zoneId, AdsPlatformManager.CURRENT_PLATFORM);

      UIButton uiButton = this.gameObject.GetComponent<UIButton>();
      if (uiButton != null)
      {
        uiButton.isEnabled = canShow;
      }

      // When no ad can play the button is hidden, so the disabled label text below is never
      // chosen.
      if (!canShow)
      {
        this.gameObject.SetActive(false);
      }
      else if (ButtonText != null)
      {
        string locKey = (canShow ? "WatchToEarn_Button" : "WatchToEarn_Button_Disabled");
        ButtonText.text = ZLoc.T("Dialogs", locKey);
      }
    }
    else
    {
      this.gameObject.SetActive(false);
    }
  }

  public void SetButtonEnabled(bool enabled)
  {
    UIButton uiButton = this.gameObject.GetComponent<UIButton>();
    if (uiButton != null)
    {
      uiButton.isEnabled = enabled;
    }
  }

  protected override void PerformAction()
  {
    // The parent dialog is closed before the ad is requested.
    base.PerformAction();

    if (parentDialog != null)
    {
      SVUIManager.Instance.CloseDialog(parentDialog.gameObject, false);
    }

    // The FB ad interstitial will handle redeeming of the "quest" type vs adding a watch to earn dialog here.
    AdsPlatformManager.Instance.ShowVideoAd(watchToEarnType, true, AdsPlatformManager.CURRENT_PLATFORM);
  }

  /// <summary>
  /// Any type other than "game_board" maps to the quest slot.
  /// </summary>
  private string GetZoneId()
  {
    if (watchToEarnType == "game_board")
    {
      return AdsPlatformManager.GAMEBOARD_SLOT_ID;
    }

    return AdsPlatformManager.QUEST_SLOT_ID;
  }
}
