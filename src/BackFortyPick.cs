/*
 * Shows and hides one clickable pick above this object to lead the player to the back forty
 * feature. Manager and tap events drive ShowPick. A coroutine started in Start checks every three
 * seconds and shows the first-time intro icon until the manager reports the intro as seen.
 * ShowPick owns the single pick: it spawns and wires the pick on the first show, only swaps its
 * icon after that, and unwires and removes it on a hide or on destroy.
 */
using UnityEngine;
using System.Collections; 
using Legacy.Wellezo.Dravalin.ZLocalization;

public class BackFortyPick : MonoBehaviour 
{
    /// <summary>
    /// Null whenever no pick is on screen; ShowPick uses this to choose between spawning a new pick
    /// and reusing the current one.
    /// </summary>
    private SVGuitarPick _pick = null;
    public string icon;
    public string firstTimeIntroIcon;

    void Start()
    {
        BackFortyManager.OnBackFortyPackagesWaitingChanged += OnBackFortyPackagesWaitingChanged;
        BackFortyManager.OnSentPackages += OnSentPackages;
        TapOpenBackForty.TapOpenBackFortyTap += OnTapBackForty;

        StartCoroutine(CheckFirstTimeIntro());
    }

    void OnDestroy()
    {
        BackFortyManager.OnBackFortyPackagesWaitingChanged -= OnBackFortyPackagesWaitingChanged;
        BackFortyManager.OnSentPackages -= OnSentPackages;
        TapOpenBackForty.TapOpenBackFortyTap -= OnTapBackForty;

        //Remove the pick when we are no longer using this instance
        ShowPick(false, null);
    }

    private IEnumerator CheckFirstTimeIntro()
    {
        while (true)
        {
            if (BackFortyManager.Instance.HasSeenFirstTimeIntro())
            {
                break;
            }

            if (BackFortyManager.Instance.IsEligibleForFirstTimeIntro())
            {
                ShowPick(true, firstTimeIntroIcon);
            }

            yield return new WaitForSeconds(3f);
        }
    }

    private void OnSentPackages()
    {
        ShowPick(true, icon);
    }

    private void OnBackFortyPackagesWaitingChanged()
    {
        if (BackFortyManager.Instance.HasBackFortyPackagesWaiting())
        {
            ShowPick(true, icon);
            // Waiting packages also mark the intro as seen, which ends the intro polling loop at
            // its next check.
            BackFortyManager.Instance.SetHasSeenFirstTimeIntro();
        }
        else 
        {
            ShowPick(false, null);
        }
    }

    private void OnPickClicked()
    {
        // Without connectivity a toaster shows for five seconds and the dialog stays closed.
        if (!SocialManager.FastConnectivityCheck())
        {
            ToasterHelper.ShowMDSToaster(5f, null);
            return;
        }

        OnTapBackForty();
        BackFortyManager.Instance.ShowDialog();
    }

    private void OnTapBackForty(TapOpenBackForty backForty = null)
    {
        // Hides the pick only while the player is still eligible for the intro, so a tap dismisses
        // the intro icon but leaves a packages icon in place.
        if (BackFortyManager.Instance.IsEligibleForFirstTimeIntro())
        {
            ShowPick(false, null);
        }
    }

    private void ShowPick(bool show, string iconName)
    {
        // While the trading FTUE is active, every show request becomes a hide.
        show = show && !SeafarerManager.IsTradingFTUEActive();

        if (show)
        {
            if (_pick == null)
            {
                SVGuitarPickManager pickManager = SVGuitarPickManager.Instance;
                _pick = pickManager.SpawnPick(gameObject.transform, 0f, iconName);

                _pick.ClickHandler += OnPickClicked;
            }

            _pick.SetItemIcon(iconName);
            _pick.ReadyIconName = iconName;
        }
        else if (_pick != null)
        {
            _pick.ClickHandler -= OnPickClicked;
            _pick.Remove();
            _pick = null;
        }
    }
}
