/*
 * Friend-picker dialog for gifts, requests and invites. Static helpers open the dialog and call
 * Setup with a loc key, request type, base filter and sort. They then attach an OnRequestSent
 * callback that turns the chosen friends into gifts, requests, invites or toasters. Start
 * activates the first filter tab, and each tab change ORs that tab's filter with the base filter
 * and refreshes. GetFriendsToShow builds the list from the combined filter, the search text and
 * request freshness, while ShowNativeMFS skips the dialog and sends a Facebook request.
 */
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// The main MFS dialog.
/// </summary>
public class MFSMainDialog : MFSDialog
{
    public SVToggleButtonIcon TitleIcons;

    /// <summary>
    /// Prefix for every loc key Setup builds; for example AllianceRequest gives
    /// MFS_AllianceRequest_Title and MFS_FB_AllianceRequest_Msg.
    /// </summary>
    private string _textLocKey = "DEFAULT";

    #region Helper Methods
    /// <summary>
    /// Setup this dialog based on the type of request.
    /// </summary>
    /// <param name="textLocKey">Text loc key.</param>
    /// <param name="reqType">Req type.</param> 
    /// <param name="fbArgs">Fb arguments.</param>
    /// <param name="fbFilter">Fb filter.</param>
    /// <param name="sortFunc">Sort func.</param>
    public void Setup(
        string textLocKey,
        SocialManager.RequestType reqType,
        Dictionary<string, string> fbArgs = null,
        FriendFilter fbFilter = FriendFilter.AllFriend,
        MFSCustomSorting.CustomSortDelegate sortFunc = null)
    {
        _textLocKey = textLocKey;
        _baseFriendFilter = fbFilter;
        _customSortFunction = sortFunc;
        _fbArgs = fbArgs;
        _requestType = reqType;
        // Icon index 2 is for alliance invites, 1 for install invites and 0 for speed seed send or
        // request; any other request type leaves the icon unchanged.
        if (_requestType == SocialManager.RequestType.AllianceInvite)
        {
            TitleIcons.SetActiveIconIndex(2);
        }
        else if (_requestType == SocialManager.RequestType.Invite)
        {
            TitleIcons.SetActiveIconIndex(1);
        }
        else if (_requestType == SocialManager.RequestType.SendSpeedSeed ||
            _requestType == SocialManager.RequestType.RequestSpeedSeed)
        {
            TitleIcons.SetActiveIconIndex(0);
        }

        // Four keys come from the loc key: MFS_FB_<key>_Title and _Msg for the Facebook request
        // text, and MFS_<key>_Title and _Desc for the visible labels.
        _fbTitle = Legacy.Wellezo.Dravalin.ZLocalization.ZLoc.T("Dialogs", "MFS_FB_" + _textLocKey + "_Title", null);
        _fbMsg = Legacy.Wellezo.Dravalin.ZLocalization.ZLoc.T("Dialogs", "MFS_FB_" + _textLocKey + "_Msg", null);

        Title.text = Legacy.Wellezo.Dravalin.ZLocalization.ZLoc.T("Dialogs", "MFS_" + _textLocKey + "_Title", null);
        Desc.text = Legacy.Wellezo.Dravalin.ZLocalization.ZLoc.T("Dialogs", "MFS_" + _textLocKey + "_Desc", null);

        // Each open is counted under the request type's enum name.
        StatManager.Instance.TrackCount(
            "game_actions",
            "mfs",
            reqType.ToString(),
            "open",
            1);
    }
    #endregion

    #region Friend Filter

    /// <summary>
    /// Flags combine with bitwise OR; AllFriend is 0, so it adds nothing, and a combined filter of
    /// 0 keeps the full social friend list.
    /// </summary>
    [Flags]
    public enum FriendFilter
    {
        AllFriend = 0x00,
        NonAppFriend = 0x01,
        Farm2Friend = 0x02,
        NonGuildFriend = 0x04
    }

    /// <summary>
    /// Start activates index 0, so at least one tab must be assigned.
    /// </summary>
    public List<MFSFilterTab> FriendTabs = new List<MFSFilterTab>(0);
    private FriendFilter _baseFriendFilter;
    /// <summary>
    /// Filter of the selected tab, ORed with _baseFriendFilter each time the list is built.
    /// </summary>
    private FriendFilter _tabFriendFilter;
    #endregion

    #region MFSDialog Overrides

    protected override void Start()
    {
        // Every tab gets the selection handler and starts inactive; then the first tab is switched
        // on and its filter taken before the base Start runs.
        foreach (MFSFilterTab tab in FriendTabs)
        {
            tab.OnActive = OnTabSelected;
            tab.IsActive = false;
        }

        FriendTabs[0].IsActive = true;
        _tabFriendFilter = FriendTabs[0].Filter;

        base.Start();
    }

    private void OnTabSelected(MFSTab tab)
    {
        foreach (MFSFilterTab t in FriendTabs)
        {
            if (t != tab)
            {
                t.IsActive = false;
            }
        }

        // Deactivates every other tab, resets _firstFetch and rebuilds the list with the new tab's
        // filter; the as-cast needs the tab to be an MFSFilterTab, which holds for tabs wired in
        // Start.
        _firstFetch = true;
        _tabFriendFilter = (tab as MFSFilterTab).Filter;
        Refresh();
    }

    protected override List<Friend> GetFriendsToShow()
    {
        // Always show which friends plays game unless tab stated otherwise.
        _showFriendPlaysGame = true;

        // Example: a base of NonGuildFriend (0x04) and a tab of Farm2Friend (0x02) give 0x06, so
        // both the app narrowing and the guild removal apply.
        FriendFilter filter = _baseFriendFilter | _tabFriendFilter;
        List<Friend> list = new List<Friend>();
        List<Friend> listFriendToShow = SocialManager.Instance.SocialFriends.Values.ToList();

        // The filters apply in order: NonAppFriend swaps the source to invitable user friends,
        // Farm2Friend narrows the current source and hides the plays-game marker, and
        // NonGuildFriend then drops alliance members.
        if ((filter & FriendFilter.NonAppFriend) == FriendFilter.NonAppFriend)
        {
            listFriendToShow = SocialManager.Instance.InvitableUserFriends.Values.ToList();
        }

        if ((filter & FriendFilter.Farm2Friend) == FriendFilter.Farm2Friend)
        {
            listFriendToShow = WellezoApps.GetFriendsThatPlay(WellezoApps.AppCode.FarmVille_2, listFriendToShow);
            _showFriendPlaysGame = false;
        }

        if ((filter & FriendFilter.NonGuildFriend) == FriendFilter.NonGuildFriend)
        {
            List<Friend> listFriendInGuild = new List<Friend>();
            HashSet<string> setMemberUserId = new HashSet<string>();
            // Member ids go into a hash set so each friend is checked quickly; matches are
            // collected first and removed afterwards, because removing from a List while iterating
            // it throws.
            foreach (AllianceMemberInfo member in AllianceManager.CurrentAlliance.Members)
            {
                setMemberUserId.Add(member.Id);
            }

            foreach (Friend f in listFriendToShow)
            {
                if (setMemberUserId.Contains(f.PlayerID))
                {
                    listFriendInGuild.Add(f);
                }
            }

            foreach (Friend f in listFriendInGuild)
            {
                listFriendToShow.Remove(f);
            }
        }

        foreach (Friend friend in listFriendToShow)
        {
            // With no search text, friends whose request is still current are hidden. For invites
            // the check uses InviteCode, and friends without one stay listed; other types check
            // the ZID. With search text this check is skipped entirely.
            if (_searchString == string.Empty)
            {
                if (_requestType == SocialManager.RequestType.Invite)
                {
                    if (!string.IsNullOrEmpty(friend.InviteCode) &&
                        !SocialManager.Instance.IsFriendRequestOutdated(friend.InviteCode, _requestType))
                    {
                        continue;
                    }
                }
                else if (!SocialManager.Instance.IsFriendRequestOutdated(friend.ZID, _requestType))
                {
                    continue;
                }
            }

            // Drops the player's own entry by comparing PlayerID with the invariant string of the
            // current player id.
            if (friend.PlayerID == WellezoConvert.ToStringInvariant(SVGameManager.PlayerID))
            {
                continue;
            }

            // Search is a case-insensitive substring match, so ann matches Joanne.
            if (_searchString != string.Empty &&
                friend.Name.IndexOf(_searchString, StringComparison.OrdinalIgnoreCase) < 0)
            {
                continue;
            }

            // Only friends whose SnId equals the Facebook network id, as an invariant string,
            // reach the returned list.
            if (friend.SnId == WellezoConvert.ToStringInvariant((int)Legacy.Wellezo.Dravalin.ZDKSNID.Facebook))
            {
                list.Add(friend);
            }
        }

        return list;
    }

    #endregion

    #region Native MFS Helper

    /// <summary>
    /// Gets the message shown on the FB MFS -- only appends market URL for now.
    /// </summary>
    public static string GetFBRequestMessage()
    {
        // Reads the AndroidMarketURL runtime value; when it is missing or empty the message is
        // empty, otherwise it is the game title, a space, then the URL.
        string marketUrlString = null;

        string tokenMarketUrl = string.Empty;
        string fbRequest = string.Empty;

        tokenMarketUrl = "AndroidMarketURL";
        marketUrlString = SVZRuntime.GetOrDefault(tokenMarketUrl, string.Empty);

        if (string.IsNullOrEmpty(marketUrlString))
        {
            return string.Empty;
        }

        fbRequest = Legacy.Wellezo.Dravalin.WellezoConstants.gameTitle + " " + marketUrlString;

        return fbRequest;
    }

    /// <summary>
    /// Shows the native FB request dialog.
    /// </summary>
    public static void ShowNativeMFS(string source, string sourceArgName = "", string sourceArgValue = "", string textLocKey = "DEFAULT",
        Action<bool, List<Friend>> callback = null)
    {
        // Both lambdas capture the caller's arguments so the static handlers receive them when the
        // social layer answers.
        Action<List<string>> successCallback = (List<string> snuids) =>
        {
            StaticFBRequestSuccessCallback(snuids, source, sourceArgName, sourceArgValue, callback);
        };

        Action errorCallback = () =>
        {
            StaticFBRequestErrorCallback(callback);
        };

        // Uses the same MFS_FB_<key>_Title and _Msg keys that Setup builds for the in-game dialog.
        Legacy.Wellezo.Dravalin.WellezoMiSocial.SendRequestToFriendsWithSnuids(null, Legacy.Wellezo.Dravalin.ZDKSNID.Facebook,
            Legacy.Wellezo.Dravalin.ZLocalization.ZLoc.T("Dialogs", "MFS_FB_" + textLocKey + "_Title", null),
            Legacy.Wellezo.Dravalin.ZLocalization.ZLoc.T("Dialogs", "MFS_FB_" + textLocKey + "_Msg", null), null, successCallback, errorCallback);

    }

    private static void StaticFBRequestSuccessCallback(List<string> snuids, string source, string sourceArgName, string sourceArgValue,
        Action<bool, List<Friend>> customCallback = null)
    {
        SocialManager smInstance = SocialManager.Instance;
        if (smInstance == null)
        {
            return;
        }

        // A missing social manager or a null id list returns before customCallback is invoked.
        if (snuids == null)
        {
            return;
        }

        List<Friend> friendsToSendTo = new List<Friend>(0);
        // Each returned Facebook id is looked up among known friends; ids with no match are
        // neither tracked nor passed on, so the result can be shorter than snuids.
        foreach (string snuid in snuids)
        {
            Friend friend = smInstance.GetFriendBySnIdAndUserId(WellezoConvert.ToStringInvariant((int)Legacy.Wellezo.Dravalin.ZDKSNID.Facebook), snuid);
            if (friend != null)
            {
                TrackRequestSent(friend.ZID, source, sourceArgName, sourceArgValue);
                friendsToSendTo.Add(friend);
            }
        }

        if (customCallback != null)
        {
            customCallback(true, friendsToSendTo);
        }
    }

    private static void StaticFBRequestErrorCallback(Action<bool, List<Friend>> customCallback = null)
    {
        // Failure reports false with a null friend list.
        if (customCallback != null)
        {
            customCallback(false, null);
        }
    }

    #endregion

    #region SPA Menu Helper

    /// <summary>
    /// Shows Speed Seed Gift Sent MFS.
    /// </summary>
    public static void ShowSpeedSeedGiftMFS(Action<bool, List<string>> callback = null)
    {
        // On failure the caller gets false and null. On success each friend's UserId is recorded
        // as a sent gift and then handed to the caller. A missing gifting manager or null list
        // ends without notifying the caller.
        Action<bool, List<Friend>> respCallback = (bool success, List<Friend> friends) =>
        {
            if (!success)
            {
                if (callback != null)
                {
                    callback(false, null);
                }
                return;
            }

            FacebookGiftingManager giftingMgr = FacebookGiftingManager.Instance;
            if (giftingMgr == null || friends == null)
            {
                return;
            }

            List<string> friendUIDs = new List<string>(0);
            foreach (Friend f in friends)
            {
                friendUIDs.Add(f.UserId);
            }
            giftingMgr.OnSentGifts(friendUIDs, false);
            if (callback != null)
            {
                callback(true, friendUIDs);
            }
        };

        // The args mark this as a gift from mobile; the dialog uses the SpeedSeedSend keys, the
        // full friend list and speed-seed sorting, with the callback attached after opening.
        Dictionary<string, string> fbArgs = new Dictionary<string, string>();
        fbArgs.Add("type", "gift");
        fbArgs.Add("source", "mobile");

        MFSMainDialog mfsDialog =
            SVUIManager.Instance.OpenCustomDialog<MFSMainDialog>();
        mfsDialog.Setup("SpeedSeedSend", SocialManager.RequestType.SendSpeedSeed,
            fbArgs, FriendFilter.AllFriend, MFSCustomSorting.SortForSpeedSeed);

        mfsDialog.SetupTracking("gifting", "gift_sent", "speedseed");
        mfsDialog.OnRequestSent = respCallback;
    }

    /// <summary>
    /// Shows Speed Seed Gift Request MFS.
    /// </summary>
    public static void ShowSpeedSeedRequestMFS(Action<bool, List<string>> callback = null)
    {
        // Same flow as the gift picker, but successful ids go to OnSentRequests and the args say
        // gift_request.
        Action<bool, List<Friend>> respCallback = (bool success, List<Friend> friends) =>
        {
            if (!success)
            {
                if (callback != null)
                {
                    callback(false, null);
                }
                return;
            }

            FacebookGiftingManager giftingMgr = FacebookGiftingManager.Instance;
            if (giftingMgr == null || friends == null)
            {
                return;
            }

            List<string> friendUIDs = new List<string>(0);
            foreach (Friend f in friends)
            {
                friendUIDs.Add(f.UserId);
            }
            giftingMgr.OnSentRequests(friendUIDs);
            if (callback != null)
            {
                callback(true, friendUIDs);
            }
        };

        Dictionary<string, string> fbArgs = new Dictionary<string, string>();
        fbArgs.Add("type", "gift_request");
        fbArgs.Add("source", "mobile");

        MFSMainDialog mfsDialog =
            SVUIManager.Instance.OpenCustomDialog<MFSMainDialog>();
        mfsDialog.Setup("SpeedSeedRequest", SocialManager.RequestType.RequestSpeedSeed,
            fbArgs, FriendFilter.AllFriend, MFSCustomSorting.SortForSpeedSeed);

        mfsDialog.SetupTracking("gifting", "gift_request", "speedseed");
        mfsDialog.OnRequestSent = respCallback;
    }
    #endregion

    #region Guild MFS Helper

    /// <summary>
    /// Shows Alliance Invite MFS.
    /// </summary>
    public static void ShowAllianceInviteMFS()
    {
        // Failure ends silently. On success a 2-second toaster reports the invite count, or that
        // none were sent, and then each chosen friend is sent an invite to the current alliance.
        Action<bool, List<Friend>> allianceInviteCallback = (bool success, List<Friend> listFriends) =>
        {
            if (!success)
            {
                return;
            }

            // Report back that # invites were sent
            if (listFriends != null && listFriends.Count > 0)
            {
                ToasterHelper.ShowInfoToaster(
                                Legacy.Wellezo.Dravalin.ZLocalization.ZLoc.T2("Dialogs", "ToasterInviteSent", "count", listFriends.Count), 2.0f);
            }
            else
            {
                ToasterHelper.ShowInfoToaster(
                                Legacy.Wellezo.Dravalin.ZLocalization.ZLoc.T2("Dialogs", "ToasterInviteNoneSent"), 2.0f);
            }

            AllianceInfo alliance = AllianceManager.CurrentAlliance;
            if (alliance != null)
            {
                foreach (Friend friend in listFriends)
                {
                    AllianceInviteManager.SendInvite(friend, new AllianceInviteManager.Invite(alliance), (string result) =>
                    {
                    });
                }
            }
        };

        MFSMainDialog mfsDialog =
            SVUIManager.Instance.OpenCustomDialog<MFSMainDialog>();
        // A base filter of NonGuildFriend hides current alliance members on every tab, since tab
        // filters are only ORed on top.
        mfsDialog.Setup("AllianceRequest", SocialManager.RequestType.AllianceInvite,
            null, FriendFilter.NonGuildFriend, MFSCustomSorting.SortForAllianceInvite);

        mfsDialog.SetupTracking("invite", "hud_invite", string.Empty);
        mfsDialog.OnRequestSent = allianceInviteCallback;
    }
    #endregion

    #region Invite MFS Helper

    /// <summary>
    /// Shows Install Invite MFS.
    /// </summary>
    public static void ShowInstallInviteMFS(string source, string argName, string argValue,
                            string locKey, SocialManager.RequestType reqType = SocialManager.RequestType.Invite)
    {
        // Raises FriendInvite and shows the count toaster whenever at least one friend came back,
        // whatever the success flag says; otherwise it shows the none-sent toaster.
        Action<bool, List<Friend>> fbCallback = (bool success, List<Friend> friends) =>
        {
            if (friends != null && friends.Count > 0)
            {
                SocialManager.RaiseSocialManagerEvent("FriendInvite");
                ToasterHelper.ShowInfoToaster(
                                Legacy.Wellezo.Dravalin.ZLocalization.ZLoc.T2("Dialogs", "ToasterInviteSent", "count", friends.Count), 2.0f);
            }
            else
            {
                ToasterHelper.ShowInfoToaster(
                                Legacy.Wellezo.Dravalin.ZLocalization.ZLoc.T2("Dialogs", "ToasterInviteNoneSent"), 2.0f);
            }
        };

        MFSMainDialog mfsDialog =
            SVUIManager.Instance.OpenCustomDialog<MFSMainDialog>();
        // A base filter of NonAppFriend makes the list start from the invitable user friends, and
        // no tab filter can widen it back.
        mfsDialog.Setup(locKey, reqType,
            null, FriendFilter.NonAppFriend, MFSCustomSorting.SortForInstallInvite);
        mfsDialog.SetupTracking(source, argName, argValue);
        mfsDialog.OnRequestSent = fbCallback;
    }
    #endregion
}
