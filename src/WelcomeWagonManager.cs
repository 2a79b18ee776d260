/*
 * Runs a welcome-gift exchange between Facebook-connected friends who play the game. When friends
 * data refreshes and the player counts as newly connected, it sends each app-user friend a
 * "welcomeme" append-blob message carrying the player's own ID. A friend's incoming message
 * arrives through OnFriendAppendBlobUpdated and queues that friend to be welcomed.
 * CanShowDialogNow and FriendsToWelcome feed the dialog, and SendTo gifts the chosen friends,
 * moving them from the queue to the welcomed list on success. The three ID lists and the
 * first-connect timestamp persist through the user blob callbacks, and changes to the queue, the
 * welcomed list and the timestamp request a save.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using UnityEngine;

using Wellezo.Core.Util;
using Legacy.Wellezo.Dravalin.ZMiniJSON;
using Legacy.Wellezo.Dravalin.ZLocalization;


public class WelcomeWagonManager : MonoBehaviour, IUserBlobCallbacks2
{
    /// <summary>
    /// Key under which the player's own ID is sent in a friend's append blob; on the receiving side
    /// the whole incoming data string is treated as the sender's player ID.
    /// </summary>
    public const string WELCOME_ME_APPEND_BLOB_KEY = "welcomeme";
    public const float TOASTER_DURATION_SECONDS = 5.0f;
    protected const string PLAYER_IS_NEW_SINCE_FB_CONNECT_SETTING_KEY = "WelcomeWagonPlayerNewSinceFBConnect";
    protected const string GIVE_GIFT_COUNT_SETTING_KEY = "WelcomeWagonGiveGiftCount";
    protected const string FEATURE_EXPERIMENT_NAME = "tt_welcome_wagon";
    protected const string FIRST_FB_CONNECT_TIMESTAMP_KEY = "firstfbconnecttimestamp";
    protected const string FRIENDS_TO_WELCOME_KEY = "friendstowelcome";
    protected const string FRIENDS_TO_WELCOME_ME_KEY = "friendstowelcomeme";
    protected const string FRIENDS_WELCOMED_KEY = "friendswelcomed";
    protected const string GIFT_SET_TOASTER_LOC_KEY = "WelcomeWagonGift_GiftSent_Toaster";
    /// <summary>
    /// Set by the first instance to reach Start; later instances leave it unchanged.
    /// </summary>
    public static WelcomeWagonManager Instance = null;
    /// <summary>
    /// Player IDs of friends who asked to be welcomed and have not been gifted yet; an ID leaves
    /// this list only when a SendTo gift call reports success.
    /// </summary>
    protected List<string> _friendIDsToWelcome = null;
    /// <summary>
    /// Player IDs this player has already sent a 'welcomeme' message to, so later friends updates
    /// skip them; filled only by the send-success callback.
    /// </summary>
    protected List<string> _friendIDsToWelcomeMe = null;
    /// <summary>
    /// Player IDs already gifted; AddFriendToWelcome refuses these, so repeated requests from the
    /// same friend are ignored.
    /// </summary>
    protected List<string> _friendIDsWelcomed = null;
    protected long _installTimestamp = -1;
    /// <summary>
    /// -1 means "not set yet"; CanReceiveWelcomeGift stamps it with the current Unix time the first
    /// time the player passes the earlier checks.
    /// </summary>
    protected long _firstFBConnectTimestamp = -1;

    private static MobileStorageOpErrorHandler genericMobileStorageOpError;

    public static void Log(string message)
    {
    }

    #region Unity Methods
    void Start()
    {
        Log(@"WelcomeWagonManager started. Player ID " + WellezoConvert.ToStringInvariant(SVGameManager.PlayerID));
        if (Instance == null) Instance = this;

        _friendIDsToWelcome = new List<string>(0);
        _friendIDsToWelcomeMe = new List<string>(0);
        _friendIDsWelcomed = new List<string>(0);

        // Each friends-data refresh triggers the welcome-me broadcast attempt; the handler is
        // removed again in OnDestroy.
        TormeVexNotifications.FriendsDataUpdated += OnFriendsUpdated;

    }

    private void OnDestroy()
    {
        TormeVexNotifications.FriendsDataUpdated -= OnFriendsUpdated;
    }

    public void Awake()
    {
        // Registering here lets the user blob system call GetBlobDataToSave and
        // RestoreFromBlobData on this component.
        SVGameManager.Instance.RegisterComponentForUserBlob(this, null);
    }
    #endregion

    #region PROPERTIES
    public bool IsFeatureEnabled()
    {
        // Any nonzero experiment variant turns the feature on; variant 0 turns it off.
        return (EosManager.Instance.GetExperimentVariantAsInt(FEATURE_EXPERIMENT_NAME) != 0);
    }
    #endregion

    #region Checks
    /// <summary>
    /// Checks run in order and stop at the first failure, returning false with a diagnostic
    /// message; "success" is returned only when all pass.
    /// </summary>
    public bool CanShowDialogNow(out string message)
    {
        if (!IsFeatureEnabled())
        {
            message = "Feature Not Enabled (experiment="+FEATURE_EXPERIMENT_NAME+" != 0)";
            return false;
        }
        if (!SocialManager.IsFacebookAuthenticated)
        {
            message = "!SocialManager.IsFacebookAuthenticated";
            return false;
        }
        if (SocialManager.Instance.AppUserFriends.Count <= 0)
        {
            message ="SocialManager.Instance.AppUserFriends.Count="+ SocialManager.Instance.AppUserFriends.Count+"<=0";
            return false;
        }
        // FriendsToWelcome counts only queued IDs that are still present in AppUserFriends, so
        // stale queued IDs do not make the dialog showable.
        if (FriendsToWelcome.Count <= 0)
        {
            message = "_friendIDsToWelcome.Count="+ FriendsToWelcome.Count +"<=0";
            return false;
        }

        // Requires at least one app friend above level 0; this scans all app friends, not just the
        // queued ones.
        bool foundViableFriend = false;
        foreach (var friend in SocialManager.Instance.AppUserFriends.Values)
        {
            if (friend.Level <= 0)
            {
                continue;
            }
            foundViableFriend = true;
            break;
        }
        if (!foundViableFriend)
        {
            message = "All friends were level 0 (did not have viable friends) to send gift to";
            return false;
        }
        message = "success";
        return true;
    }

    /// <summary>
    /// Ignored entirely while the feature is off, so requests arriving then are not queued.
    /// </summary>
    public void OnFriendAppendBlobUpdated(string data)
    {

        Log(@"OnFriendAppendBlobUpdated [" + data+"]");

        if (!IsFeatureEnabled())
        {
            Log("  Aborting: Welcome Wagon not enabled");
            return;
        }

        string friendID = data;
        AddFriendToWelcome(friendID);

    }

    public void AddFriendToWelcome(string friendID)
    {
        // A friend is queued only once and never after being welcomed; a friend not found by
        // GetFriendByPID, or at level 0 or below, is dropped without being logged.
        if (!_friendIDsToWelcome.Contains(friendID) && !_friendIDsWelcomed.Contains(friendID))
        {
            if (SocialManager.Instance.GetFriendByPID(friendID) != null && SocialManager.Instance.GetFriendByPID(friendID).Level > 0)
            {
                Log(@"  Added friend: " + friendID);
                _friendIDsToWelcome.Add(friendID);
                SVGameManager.RequestSaveUserBlob();
            }
        }
        else
        {
            Log(@"  Friend already in list: " + friendID);
        }
    }


    public bool CanReceiveWelcomeGift()
    {

        Log(@"  CanReceiveWelcomeGift?");


        if (!IsFeatureEnabled())
        {
            Log("    Aborting: Welcome Wagon not enabled");
            return false;
        }

        if (!SocialManager.IsFacebookAuthenticated)
        {
            Log("    Aborting: Not FB Connected");
            return false;
        }

        if (SocialManager.Instance.AppUserFriends.Count < 1)
        {
            Log("    Aborting No friends");
            return false;
        }

        // Set the first connect time, so we can see when the player is eligible to receive. 
        if (_firstFBConnectTimestamp == -1)
        {
            _firstFBConnectTimestamp = SVTime.CurrentUnix();
            SVGameManager.RequestSaveUserBlob();

            Log("    Set FB first connect timestamp");
        }

        // The player counts as new while fewer seconds than the setting have passed. Example:
        // threshold 86400, first connect 3600 s ago gives 3600 < 86400, eligible; once 86400 s
        // have passed this returns false.
        long connectedSeconds = SVTime.CurrentUnix() - _firstFBConnectTimestamp;
        int welcomeThresholdSec = (int)PelneVexDatabase.GetSetting(PLAYER_IS_NEW_SINCE_FB_CONNECT_SETTING_KEY);
        bool receiveThresholdMet = connectedSeconds < welcomeThresholdSec;

        if (!receiveThresholdMet)
        {
            Log("    Aborting: Player isn't new (" + connectedSeconds+"s > "+ welcomeThresholdSec+"s )");
            return false;
        }

        Log("    CAN RECEIVE!");

        return true;

    }

    public void OnFriendsUpdated(bool error)
    {
        Log(@"OnFriendsUpdated: error? "+ error);

        // The error flag is only logged; the broadcast proceeds on eligibility alone.
        if (!CanReceiveWelcomeGift())
        {
            Log(@"  Player not eligible to receive Welcome Gifts");
            return;
        }

        SocialManager soc = SocialManager.Instance;
        Dictionary<string, Friend> friends = soc.AppUserFriends;

        foreach (string id in friends.Keys)
        {
            Log("  Check send to "+ id +" ("+friends[id].Name+")");
            Friend friend = friends[id];
            Dictionary<string, string> blob = new Dictionary<string, string>();

            // Friends already messaged are skipped, so each friend is asked once as long as a send
            // succeeded.
            if (_friendIDsToWelcomeMe.Contains(friend.PlayerID))
            {
                Log("    Already sent");
                continue;
            }

            if (friend.isAppUser)
            {
                Log(@"  OnFriendsUpdated sending 'welcomeme' to " + id);
                blob.Add(WELCOME_ME_APPEND_BLOB_KEY, WellezoConvert.ToStringInvariant(SVGameManager.PlayerID));

                string friendIdtoSendTo = friend.PlayerID;

                // Records every ID the send reports as delivered; this list is not save-requested
                // here, so it is persisted with the next blob save.
                MobileStorageOpSuccessHandler sendSuccess = (sentToFriendIDs, blobData) =>
                {
                    Log("    SendMessage Success, " + Json.Serialize(blobData));
                    foreach(string sentTo in sentToFriendIDs)
                    {
                        _friendIDsToWelcomeMe.Add(sentTo);
                    }
                };

                // Failures are only logged; the friend stays unrecorded, so the next friends
                // update retries the send.
                MobileStorageOpErrorHandler sendError = (statusCode, statusDetail) =>
                {
                    Log("    SendMessage failed with code: " + statusCode + ", detail" + statusDetail);
                };

                FriendAppendBlobManager.Instance.SendMessage(friendIdtoSendTo, blob, sendSuccess, sendError);

            }

        }

    }
    #endregion
    
    #region USER INTERFACE
    /// <summary>
    /// Gifts to send
    /// </summary>
    public int GiftSendCount
    {
        get
        {
            int value;
            // A missing or unparseable setting falls back to 1.
            if (!int.TryParse(
                (string)PelneVexDatabase.GetSetting(GIVE_GIFT_COUNT_SETTING_KEY), 
                out value))
            {
                value = 1; // Send 1 for legacy
            }
            return value;
        }
    }

    /// <summary>
    /// Friends to welcome
    /// </summary>
    public List<Friend> FriendsToWelcome
    {
        get
        {
            // Built fresh on each read, in queue order; queued IDs missing from AppUserFriends are
            // skipped but stay in the queue.
            List<Friend> result = new List<Friend>(0);

            SocialManager soc = SocialManager.Instance;
            Dictionary<string, Friend> friends = soc.AppUserFriends;

            if (_friendIDsToWelcome != null)
            {
                foreach (string playerId in _friendIDsToWelcome)
                {

                    Log("  Adding friend to welcome " + playerId + " of " + friends.Count);

                    if (friends.ContainsKey(playerId))
                    {
                        Friend f = friends[playerId];
                        result.Add(f);

                        Log("    Added " + f.Name);
                    }
                }
            }

            return result;
        }
    }

    /// <summary>
    /// Gifts go out by Facebook user ID while bookkeeping uses player IDs; with no recipients
    /// nothing is sent and the lists are unchanged.
    /// </summary>
    public void SendTo(List<Friend> recipients)
    {
        Log(@"SendToAll!");

        List<string> UserIds = new List<string>(0);
        List<string> playerIds = new List<string>();

        // The tracked value is the size of the whole queue, not the number of recipients.
        StatManager.Instance.TrackCount("hud_clicks", "motd", "MOTD_WelcomeWagon", "send", WellezoConvert.ToStringInvariant(_friendIDsToWelcome.Count));

        foreach (Friend f in recipients)
        {
            Log("  SendTo:Send Welcome gift to playerId=" + f.PlayerID);

            UserIds.Add(f.UserId);
            playerIds.Add(f.PlayerID);
        }

        if (UserIds.Count > 0)
        {
            FacebookGiftingManager f = FacebookGiftingManager.Instance;


            f.SendWelcomeGifts(
                UserIds,
                (bool success, List<string> fbids) =>
                {
                    Log("  SendTo:SendGifts success:" + success + Json.Serialize(fbids));
                    // On success every recipient is marked welcomed and removed from the queue,
                    // whatever IDs the callback lists; on failure nothing changes and nothing is
                    // saved.
                    if (success)
                    {
                        
                        _friendIDsWelcomed.AddRange(playerIds);
                        
                        // Remove from 'send to' list
                        foreach (string playerId in playerIds)
                        {
                            
                            _friendIDsToWelcome.Remove(playerId);

                        }
                    
                        SVGameManager.RequestSaveUserBlob();

                        ToasterHelper.ShowInfoToaster(ZLoc.T2("Dialogs", GIFT_SET_TOASTER_LOC_KEY), TOASTER_DURATION_SECONDS);
                    }
                },
                GiftSendCount);
        }
    }
    #endregion

    #region USER BLOB STUFFS

    public BlobSaveDictionary GetBlobDataToSave()
    {
        BlobSaveDictionary result = new BlobSaveDictionary();

        // The timestamp is always written, including -1; each list is written only when non-null.
        result.Add(FIRST_FB_CONNECT_TIMESTAMP_KEY, _firstFBConnectTimestamp);

        if (_friendIDsToWelcome != null)
        {
            result.Add(FRIENDS_TO_WELCOME_KEY, new BlobSaveList(_friendIDsToWelcome.GetEnumerator(), true));

        }
        if (_friendIDsToWelcomeMe != null)
        {
            result.Add(FRIENDS_TO_WELCOME_ME_KEY, new BlobSaveList(_friendIDsToWelcomeMe.GetEnumerator(), true));

        }
        if (_friendIDsWelcomed != null)
        {
            result.Add(FRIENDS_WELCOMED_KEY, new BlobSaveList(_friendIDsWelcomed.GetEnumerator(), true));

        }

        return result;
    }

    public void RestoreFromBlobData(Dictionary<string, object> membersAndValues)
    {
        // A missing timestamp keeps the current value; missing lists become empty so later
        // Contains and Add calls never hit null.
        _firstFBConnectTimestamp = membersAndValues.GetOrDefault(FIRST_FB_CONNECT_TIMESTAMP_KEY, _firstFBConnectTimestamp);

        _friendIDsToWelcome = membersAndValues.GetList<string>(FRIENDS_TO_WELCOME_KEY) ?? new List<string>(0);
        _friendIDsToWelcomeMe = membersAndValues.GetList<string>(FRIENDS_TO_WELCOME_ME_KEY) ?? new List<string>(0);
        _friendIDsWelcomed = membersAndValues.GetList<string>(FRIENDS_WELCOMED_KEY) ?? new List<string>(0);
    }
    #endregion

}
