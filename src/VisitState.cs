/*
 * Game state for visiting a neighbor. On entry it pauses cloud sync and blob saving through
 * handles kept until exit, refreshes the speed seed label every second, adds
 * GroundInteractionController and fills the HUD friend cell with the neighbor's details. SetupHud
 * runs on entry and again whenever VisitModeChanged reports true. On exit it hides those details,
 * disposes both handles, clears visit mode and removes the ground listener.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Legacy.Wellezo.Dravalin.ZLocalization;


public class VisitState : SVGameState
{
    public static VisitState Instance;
    /// <summary>
    /// Assigned in OnEnterState and cleared in OnExitState; SetAllianceBanner's callback uses it to
    /// tell whether the visit is still active.
    /// </summary>
    private IDisposable blobSavePauseHandle;
    private bool cleanUpSocialPicRef = false;
    /// <summary>
    /// Set only when the game manager has a cloud sync instance, so it can stay null for a whole
    /// visit.
    /// </summary>
    private IDisposable cloudSyncDisabler;

    public VisitState()
    {
    }

    void Awake()
    {
        Instance = this;
        NeighborBar.OnNeighborBarOpened += NeighborBar_OnNeighborBarOpened;
        NeighborBar.OnNeighborBarClosed += NeighborBar_OnNeighborBarClosed;
    }

    void OnDestroy()
    {
        Instance = null;
        // GroundInteractionController is removed here as well as in OnExitState, matching the
        // AddListener in OnEnterState.
        RemoveListener(GroundInteractionController.Instance);
        SVGameManager.VisitModeChanged -= OnVisitModeChanged;
        NeighborBar.OnNeighborBarOpened -= NeighborBar_OnNeighborBarOpened;
        NeighborBar.OnNeighborBarClosed -= NeighborBar_OnNeighborBarClosed;
    }

    public override void Setup()
    {
        AddListener(PickWindowManager.Instance);
        AddListener(EntityTouchController.Instance);
        AddListener(SVRtsCameraController.Instance);
    }

    void NeighborBar_OnNeighborBarOpened(NeighborBar bar)
    {
        AddListenerFirst(bar);
    }

    void NeighborBar_OnNeighborBarClosed(NeighborBar bar)
    {
        RemoveListener(bar);
    }

    public override void OnEnterState()
    {
        base.OnEnterState();

        var svm = SVGameManager.Instance;
        var cs = svm.CloudSyncInstance;
        if (cs != null)
        {
            //Halt cloud syncing while visiting
            cloudSyncDisabler = cs.AddDisabler();
        }

        //save data remains halted until visit mode has finished
        blobSavePauseHandle = SVGameManager.GetBlobSavePauseHandle();

        // The coroutine has no exit condition, so it runs until Unity stops this component's
        // coroutines.
        StartCoroutine(setSpeedSeed());

        AddListener(GroundInteractionController.Instance);
        SVGameManager.VisitModeChanged += OnVisitModeChanged;
        // Called directly because subscribing to the event does not deliver the current mode, so
        // the HUD is set up on entry.
        OnVisitModeChanged(true);
    }

    void OnVisitModeChanged(bool visitMode)
    {
        if(visitMode)
            SetupHud();
    }

    //Does the work of getting the HUD ready to display all of the info about the neighbor you are visiting
    public void SetupHud()
    {

        HUD hud = SVUIManager.Instance.CurrentHud.GetComponent<HUD>();
        if (hud != null)
        {
            // Shows the neighbor in the friend cell, and through SetLikeStates the like count and
            // whether the player has already liked them.
            hud.friendCell.Setup(NeighborVisitManager.NeighborFriend, FriendCell.State.EMPTY, 0, true);

            // Set the like stuff
            SetLikeStates(NeighborVisitManager.IsNeighborLikedByMe());
            NeighborVisitManager.Instance.ShowIntro(false);
        }
    }

    private void HideStuff()
    {
        HUD hud = SVUIManager.Instance.CurrentHud.GetComponent<HUD>();
        if(hud != null)
        {
            GameObject go = hud.friendCell.nameLabel != null ? hud.friendCell.nameLabel.gameObject : null;
            if(go != null)
                go.SetActive(false);

            go = hud.friendCell.LikesAmount.gameObject;
            if(go != null)
                go.SetActive(false);

            if(hud.friendCell.ProfilePicture != null)
            {
                hud.friendCell.ProfilePicture.CleanupLoadedPicture();
            }
        }
    }

    IEnumerator setSpeedSeed()
    {
        while(true)
        {
            yield return new WaitForSeconds(1);
            SetSpeedSeedCount();
        }
    }

    public static void SetLikeStates(bool liked)
    {
        HUD hud = SVUIManager.Instance.CurrentHud.GetComponent<HUD>();
        if(hud != null)
        {
            GameObject go = hud.friendCell.LikesAmount.gameObject;
            if(go != null)
            {
                UILabel label = go.GetComponent<UILabel>();
                if(label != null)
                {
                    go.SetActive(true);
                    // The label shows the neighbor's like count with a count-dependent word from
                    // visit_like_name. LikedState is shown when liked, and LikeButton when not.
                    label.text = ZLoc.T2("App", "visit_likes", new object[]{
                        "count", NeighborVisitManager.NeighborLikeCount,
                        "thing", ZLoc.TK("App", "visit_like_name", string.Empty, NeighborVisitManager.NeighborLikeCount) });

                    if(hud.friendCell.LikedState != null)
                        hud.friendCell.LikedState.SetActive(liked);
                    if(hud.friendCell.LikeButton != null)
                        hud.friendCell.LikeButton.gameObject.SetActive(!liked);
                }
            }

            if(hud.friendCell.levelLabel != null)
                hud.friendCell.levelLabel.text = WellezoConvert.ToStringInvariant(NeighborVisitManager.NeighborXP);
        }
    }

    public static void SetSpeedSeedCount()
    {
        HUD hud = SVUIManager.Instance.CurrentHud.GetComponent<HUD>();
        if(hud != null && hud.speedSeedVisit != null)
        {
            // With seeds left, the label reads count over maximum, such as 3/5. With none, it
            // shows the time until SpeedSeedTime, clamped at 0 so a past time shows zero instead
            // of a negative value.
            int maxSpeedSeeds = InventoryHelper.Currency.GetMaxValue("speedseedvisit");
            if(NeighborVisitManager.MySpeedSeed > 0)
            {
                hud.speedSeedVisit.text = WellezoConvert.ToStringInvariant(NeighborVisitManager.MySpeedSeed) + "/" + WellezoConvert.ToStringInvariant(maxSpeedSeeds);
            }
            else
            {
                int secondsLeft = NeighborVisitManager.SpeedSeedTime - (int)SVTime.CurrentUnix();
                secondsLeft = Mathf.Clamp(secondsLeft, 0, int.MaxValue);

                hud.speedSeedVisit.text = SVTime.SecondsAsFormattedString(secondsLeft, 2);
            }
        }
    }

    void SetAllianceBanner(string allianceId)
    {
        HUD hud = SVUIManager.Instance.CurrentHud.GetComponent<HUD>();
        if(hud == null)
            return;
        
        FriendCell c = hud.friendCell;
        if(c.allianceBanner == null)
            return;

        if(string.IsNullOrEmpty(allianceId))
        {
            c.allianceBanner.gameObject.SetActive(false);
        }
        else
        {
            // The banner shows the alliance's icon only if the lookup returns info while the visit
            // is still active; a null result hides it.
            AllianceInfo.GetInfoFromServerCached(allianceId, delegate(AllianceInfo info)
            {
                bool validInfo = (info != null);
                if(c == null || c.allianceBanner == null)
                    return;

                if(blobSavePauseHandle != null)
                {
                    if(validInfo)
                    {
                        c.allianceBanner.gameObject.SetActive(true);
                        c.allianceBanner.SetSprite(info.BannerIcon);
                    }
                    else
                    {
                        c.allianceBanner.gameObject.SetActive(false);
                    }
                }
            });
        }
    }

    public override void OnExitState()
    {
        // Unsubscribing first stops later visit mode changes from rebuilding the HUD details that
        // HideStuff is about to clear.
        SVGameManager.VisitModeChanged -= OnVisitModeChanged;
        HideStuff();
        // TextureRefCount is lowered only when the flag is set, and the flag is then cleared so
        // the count is not lowered twice.
        if (cleanUpSocialPicRef)
        {
            SVSocialPictureCache.Handle.TextureRefCount--;
        }
        cleanUpSocialPicRef = false;

        if(cloudSyncDisabler != null)
        {
            cloudSyncDisabler.Dispose();
            cloudSyncDisabler = null;
        }

        //unpause save data now
        if(blobSavePauseHandle != null)
        {
            blobSavePauseHandle.Dispose();
            blobSavePauseHandle = null;
        }
        SVGameManager.ChangeVisitMode(null);
        
        RemoveListener(GroundInteractionController.Instance);
        base.OnExitState();
    }
}
