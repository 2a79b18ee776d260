/*
 * Shows a scrolling list of friends. A spinner runs until friend data is available, then the grid
 * is filled with up to two invite cells for friends who are not app users, followed by app-user
 * friends sorted by name, for at most 25 cells in all. Start subscribes to friend data updates and
 * builds the list right away if friends are already loaded. Each later update rebuilds the list,
 * and an error closes the dialog with an error message. An invite click from any cell opens the
 * invite flow and closes the dialog.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Legacy.Wellezo.Dravalin.ZLocalization;

public class FriendsDialog : SVDialog
{
    public UIScrollView draggablePanel;
    public UIDragScrollView dragPanelContents;
    public UIGrid itemGrid;
    public GameObject scrollHitZone;
    public Transform spinner;
    public GameObject CellPrefab;
    public UIButton InviteButton;
    
    /// <summary>
    /// When true, OnDestroy leaves the HUD in its dispersed state instead of resetting it.
    /// </summary>
    bool _closedViaInvite = false;
    
    private const int kNumberOfNonPlayerFriendsShownOnTop = 2;
    /// <summary>
    /// Caps each of the two gathered lists and also the total number of cells.
    /// </summary>
    private const int kMaxFriendsToDisplay = 25;
    private List<FriendCell> _friendCells;
    
    void Start()
    {
        // The invite button stays disabled until SetupFriends has run.
        InviteButton.isEnabled = false;
        HUDTween.RaiseTween(HUDTweenType.disperse, null);
        
        if(spinner != null)
        {
            spinner.GetComponent<FadeGroup>().Alpha = 1;
        }
        
        TormeVexNotifications.FriendsDataUpdated += this.OnFriendsDataUpdated;
        
        // If friends are already loaded, the list is built now. Otherwise the dialog waits for the
        // update event.
        if (SocialManager.Instance.SocialFriends.Count > 0)
        {
            this.SetupFriends();
        }
    }
    
    void Update()
    {
        if (spinner != null)
        {
            Vector3 euler = spinner.localEulerAngles;
            // Rotates at -240 degrees per second (360 / 1.5), which is one full turn every 1.5
            // seconds.
            euler.z -= Time.deltaTime * 360f / 1.5f;
            spinner.localEulerAngles = euler;
        }
    }
    
    protected override void OnDestroy()
    {
        if (!_closedViaInvite)
        {
            HUDTween.RaiseReset(HUDTweenType.disperse, null);
        }
        //  Clean up our event handlers for friends data updates
        TormeVexNotifications.FriendsDataUpdated -= this.OnFriendsDataUpdated;
        
        base.OnDestroy();
    }
    
    /// <summary>
    /// On error the dialog closes and shows a generic error dialog, and no rebuild is attempted.
    /// </summary>
    private void OnFriendsDataUpdated(bool error)
    {
        if (error)
        {
            SVUIManager.Instance.CloseDialog(this.gameObject, false);
            SVGenericDialog.Open(ZLoc.T("Dialogs", "Error"), ZLoc.T("App", "fb_friends_query_error"), ZLoc.T("Dialogs", "OK"), null, null);
            return;
        }
        
        this.SetupFriends();
    }
    
    private void SetupFriends()
    {
        SocialManager manager = SocialManager.Instance;

        this.InviteButton.isEnabled = true;
        if (spinner != null)
        {
            spinner.GetComponent<FadeGroup>().Alpha = 0;
        }
        
        List<Friend> appUserFriends = new List<Friend>(0);
        List<Friend> nonAppUserFriends = new List<Friend>(0);
       
        foreach (Friend friend in manager.AppUserFriends.Values)
        {
            // Skips names that are null, empty or only whitespace. That filter also guarantees
            // non-null names for the sort below.
            if (friend.Name == null || friend.Name.Trim() == string.Empty)
                continue;
            
            appUserFriends.Add(friend);
            
            if (appUserFriends.Count >= kMaxFriendsToDisplay)
            {
                break;
            }
        }
        
        foreach (Friend friend in manager.NonAppUserFriends.Values)
        {
            if (friend.Name == null || friend.Name.Trim() == string.Empty)
                continue;
            // Excludes friends who have a level or are flagged as app users, and friends whose
            // previous invite request is not yet outdated.
            if (friend.Level > 0 || friend.isAppUser)
                continue;

            if (!manager.IsFriendRequestOutdated(friend.ZID, SocialManager.RequestType.Invite))
                continue;
            
            nonAppUserFriends.Add(friend);
            
            if (nonAppUserFriends.Count >= kMaxFriendsToDisplay)
                break;
        }
        
        //Sort friend list
        appUserFriends.Sort(delegate(Friend x, Friend y) { return x.Name.CompareTo(y.Name); });
        // The app-user list is sorted alphabetically, while the invite candidates are shuffled, so
        // the two invite slots can show different friends on each build.
        FacebookGiftingManager.Shuffle(nonAppUserFriends);

        // Each child is detached before it is destroyed so that childCount drops immediately.
        // Unity destroys objects at the end of the frame, so without the detach this loop would
        // never end.
        while(itemGrid.transform.childCount > 0)
        {
            Transform child = itemGrid.transform.GetChild(0);
            child.parent = null;
            NGUITools.Destroy(child.gameObject);
        }
        
        _friendCells = new List<FriendCell>(0);

        int idx = 0;
        
        // Example: with 5 invite candidates and 30 app users, 2 invite cells are added first, then
        // 23 app users until the index reaches 25.
        for(int ii = 0; ii < nonAppUserFriends.Count; ++ii)
        {
            Friend friend = nonAppUserFriends[ii];
            AddFriendCell(idx, friend, FriendCell.State.INVITE);
            idx++;
            
            if (idx >= kNumberOfNonPlayerFriendsShownOnTop)
                break;
        }
        
        foreach (Friend friend in appUserFriends)
        {
            AddFriendCell(idx, friend, FriendCell.State.EMPTY);
            idx++;
            
            if (idx >= kMaxFriendsToDisplay)
                break;
        }
        
        this.itemGrid.Reposition();
        this.draggablePanel.ResetPosition();
        
        // Disabling the component stops Update, which stops the spinner rotating once the list is
        // built.
        this.enabled = false;
    }
    
    protected void AddFriendCell(int idx, Friend friend, FriendCell.State state)
    {
        GameObject friendCellObject = itemGrid.gameObject.AddChild(CellPrefab.gameObject);
        FriendCell friendCell = friendCellObject.GetComponent<FriendCell>();
        
        friendCell.SetupForwardEvents(scrollHitZone);
        UIButtonMessage button1ButtonMessage = friendCell.InviteButton.gameObject.AddComponent<UIButtonMessage>();
        button1ButtonMessage.target = gameObject;
        // Each cell's invite button sends OnInviteClick to this dialog.
        button1ButtonMessage.functionName = "OnInviteClick";

        friendCell.Setup(friend, state, 0);
        // Names are the zero-padded index, so index 7 becomes "0007" and the names sort in
        // insertion order.
        friendCell.name = string.Format("{0:0000}", idx);

        _friendCells.Add(friendCell);
    }
    
    /// <summary>
    /// The clicked cell is ignored, and the general invite flow opens instead.
    /// </summary>
    void OnInviteClick(GameObject target)
    {
        MFSMainDialog.ShowInstallInviteMFS("invite", "neighbor_bar", string.Empty, "Invite", SocialManager.RequestType.Invite);
        SVUIManager.Instance.CloseDialog(gameObject, false);
    }
}
