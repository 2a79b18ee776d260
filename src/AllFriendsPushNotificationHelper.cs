/*
 * Sends a localized push notification to each friend of the app user or to each member of the
 * current alliance, with an anonymous sender name filled into the replacements. The public entry
 * points build a PendingPushNotifData and drop the request if one with the same event id is
 * already waiting. When the friend list or session isn't ready, or the alliance isn't initialized,
 * the data is queued and a handler is attached to the matching event. That handler detaches
 * itself, sends everything queued, then replaces the queue with an empty list.
 */
using UnityEngine;
using System.Collections.Generic;

public class AllFriendsPushNotificationHelper
{
    /// <summary>
    /// A false return skips that one friend; SendPushNotifToFriend calls it once per recipient
    /// before sending.
    /// </summary>
    public delegate bool CustomFilterFunction(Friend friend);

    /// <summary>
    /// Requests waiting for friend data; OnFriendsDataUpdated empties it once friends are ready.
    /// </summary>
    private List<PendingPushNotifData> _pendingFriendsPushNotifs;

    private List<PendingPushNotifData> _pendingCoopPushNotifs;

    public AllFriendsPushNotificationHelper()
    {
        _pendingFriendsPushNotifs = new List<PendingPushNotifData>();
        _pendingCoopPushNotifs = new List<PendingPushNotifData>();
    }

    public List<PendingPushNotifData> PendingFriendsPushNotifs
    {
        get { return _pendingFriendsPushNotifs; }
    }

    public List<PendingPushNotifData> PendingCoopPushNotifs
    {
        get { return _pendingCoopPushNotifs; }
    }

    /// <summary>
    /// Returns at once when a request with the same eventId is queued, even if its keys differ:
    /// with event 7 queued, a second call for event 7 does nothing.
    /// </summary>
    public void SendPushNotifToAllFriends(int eventId, string trackingKey, string localizationKey)
    {
        if (IsPushNotifPending(eventId, _pendingFriendsPushNotifs))
        {
            return;
        }

        PendingPushNotifData pushNotifData = new PendingPushNotifData();
        pushNotifData.eventId = eventId;
        pushNotifData.trackingKey = trackingKey;
        pushNotifData.localizationKey = localizationKey;

        SendPushNotifToAllFriends(pushNotifData);
    }

    public void SendPushNotifToAllFriends(int eventId, string trackingKey, string localizationKey, Dictionary<string, object> replacements)
    {
        if (IsPushNotifPending(eventId, _pendingFriendsPushNotifs))
        {
            return;
        }

        PendingPushNotifData pushNotifData = new PendingPushNotifData();
        pushNotifData.eventId = eventId;
        pushNotifData.trackingKey = trackingKey;
        pushNotifData.localizationKey = localizationKey;
        pushNotifData.replacements = replacements;

        SendPushNotifToAllFriends(pushNotifData);
    }

    public void SendPushNotifToAllFriends(int eventId, string trackingKey, string localizationKey, CustomFilterFunction filterFunction, Dictionary<string, object> replacements = null)
    {
        if (IsPushNotifPending(eventId, _pendingFriendsPushNotifs))
        {
            return;
        }

        PendingPushNotifData pushNotifData = new PendingPushNotifData();
        pushNotifData.eventId = eventId;
        pushNotifData.trackingKey = trackingKey;
        pushNotifData.localizationKey = localizationKey;
        pushNotifData.customFilterFunction = filterFunction;
        pushNotifData.replacements = replacements;

        SendPushNotifToAllFriends(pushNotifData);
    }

    /// <summary>
    /// The coop queue fills only while the alliance isn't initialized, and the duplicate check
    /// looks only at that queue, not at the friends queue.
    /// </summary>
    public void SendPushNotifToAllCoop(int eventId, string trackingKey, string localizationKey, CustomFilterFunction filterFunction = null, Dictionary<string, object> replacements = null)
    {
        if (IsPushNotifPending(eventId, _pendingCoopPushNotifs))
        {
            return;
        }

        PendingPushNotifData pushNotifData = new PendingPushNotifData();
        pushNotifData.eventId = eventId;
        pushNotifData.trackingKey = trackingKey;
        pushNotifData.localizationKey = localizationKey;
        pushNotifData.customFilterFunction = filterFunction;
        pushNotifData.replacements = replacements;

        if (AllianceManager.IsAllianceInitialized)
        {
            SendPushNotifToAllCoop(pushNotifData);
        }
        else
        {
            _pendingCoopPushNotifs.Add(pushNotifData);
            // HandleAllianceInitialized sends this later, when AllianceManager raises
            // AllianceInitialized.
            AllianceManager.AllianceInitialized += HandleAllianceInitialized;
        }
    }

    private void SendPushNotifToAllCoop(PendingPushNotifData pushNotifData)
    {
        // With no alliance or no member list the request is dropped silently, including requests
        // flushed from the queue.
        if (AllianceManager.CurrentAlliance == null || AllianceManager.CurrentAlliance.Members == null)
        {
            return;
        }

        foreach (AllianceMemberInfo memberInfos in AllianceManager.CurrentAlliance.Members)
        {
            // The send needs a Friend for its SNZID and locale, so members without FriendInfo are
            // skipped.
            if (memberInfos.FriendInfo == null)
            {
                continue;
            }

            Friend friend = memberInfos.FriendInfo;
            SendPushNotifToFriend(friend, pushNotifData);
        }
    }

    private void HandleAllianceInitialized()
    {
        // Detaching first makes this handler act once per subscription. The queue is replaced
        // after the loop rather than cleared inside it, because changing a List during foreach
        // throws.
        AllianceManager.AllianceInitialized -= HandleAllianceInitialized;
        foreach (PendingPushNotifData pushNotifData in _pendingCoopPushNotifs)
        {
            SendPushNotifToAllCoop(pushNotifData);
        }

        _pendingCoopPushNotifs = new List<PendingPushNotifData>();
    }

    private void SendPushNotifToFriend(Friend friend, PendingPushNotifData pushNotifData)
    {
        if (friend == null)
        {
            return;
        }

        // The filter runs per recipient, so a false result for one friend doesn't stop the others.
        if (pushNotifData.customFilterFunction != null && pushNotifData.customFilterFunction(friend) == false)
        {
            return;
        }

        // One dictionary object is reused for every recipient, so friendName is overwritten for
        // each friend, and a dictionary passed in by the caller keeps the key after the call.
        if (pushNotifData.replacements == null)
        {
            pushNotifData.replacements = new Dictionary<string, object>();
        }

        pushNotifData.replacements["friendName"] = PushNotificationManager.Instance.GetAnonymousNameForPN();

        // Each friend is addressed by SNZID and gets the text in their own LanguageLocale.
        PushNotificationManager.Instance.PushNotification(friend.SNZID, pushNotifData.eventId, friend.LanguageLocale, "App", pushNotifData.localizationKey, pushNotifData.replacements, string.Empty, pushNotifData.trackingKey);
    }

    public bool IsPushNotifPending(int eventId, List<PendingPushNotifData> pendingNotifs)
    {
        // A null or empty list means nothing is pending; otherwise the list is scanned linearly by
        // eventId.
        if (pendingNotifs == null || pendingNotifs.Count == 0)
        {
            return false;
        }

        return GetPendingPushNotifDataByEventId(eventId, pendingNotifs) != null;
    }

    private void SendPushNotifToAllFriends(PendingPushNotifData pushNotifData)
    {
        if (AreFriendsReady())
        {
            SendPushNotifsToLoadedFriendList(pushNotifData);
        }
        else if (!IsPushNotifPending(pushNotifData.eventId, _pendingFriendsPushNotifs))
        {
            // The recheck stops a second request with the same eventId from being queued.
            _pendingFriendsPushNotifs.Add(pushNotifData);
            TormeVexNotifications.FriendsDataUpdated += OnFriendsDataUpdated;
        }
    }

    private void OnFriendsDataUpdated(bool error)
    {
        // On an error or a still-empty friend list the handler stays attached, so it keeps waiting
        // for a later update.
        if (error || !AreFriendsReady())
        {
            return;
        }

        TormeVexNotifications.FriendsDataUpdated -= OnFriendsDataUpdated;

        foreach (PendingPushNotifData pushNotifData in _pendingFriendsPushNotifs)
        {
            SendPushNotifsToLoadedFriendList(pushNotifData);
        }

        // The list is replaced after the loop for the same reason as in HandleAllianceInitialized.
        _pendingFriendsPushNotifs = new List<PendingPushNotifData>();
    }

    private void SendPushNotifsToLoadedFriendList(PendingPushNotifData pushNotifData)
    {
        SocialManager socialManager = SocialManager.Instance;

        if (socialManager != null && socialManager.AppUserFriends != null)
        {
            // Only the values of AppUserFriends are used; the keys are ignored.
            foreach (Friend friend in socialManager.AppUserFriends.Values)
            {
                SendPushNotifToFriend(friend, pushNotifData);
            }
        }
    }

    private bool AreFriendsReady()
    {
        SocialManager socialManager = SocialManager.Instance;

        // Ready only when SocialManager exists, has at least one friend and the session object is
        // set, so a user with zero friends keeps requests queued.
        return !(socialManager == null || socialManager.AppUserFriends == null || socialManager.AppUserFriends.Count == 0 ||
            Legacy.Wellezo.Dravalin.DapiClientV2.Singleton.CurrentSessionObject == null);
    }

    private PendingPushNotifData GetPendingPushNotifDataByEventId(int eventId, List<PendingPushNotifData> pendingNotifs)
    {
        // The first match wins; null when no entry has this eventId.
        foreach (PendingPushNotifData pushNotif in pendingNotifs)
        {
            if (pushNotif.eventId == eventId)
            {
                return pushNotif;
            }
        }

        return null;
    }
}

public class PendingPushNotifData
{
    public int eventId;
    public string trackingKey;
    public string localizationKey;
    public AllFriendsPushNotificationHelper.CustomFilterFunction customFilterFunction;
    public Dictionary<string, object> replacements;
}
