/*
 * Represents a suggested friend with a reason, interaction count, timestamp and optional extra
 * text, and converts it to and from a blob dictionary under short keys so saved suggestions can be
 * restored; sending an invite goes through the graph manager.
 */
using System;
using System.Collections.Generic;
using Wellezo.Dravalin.Services.Graph;

public class GraphRecommendedFriend : GraphConnection
{
    public GraphManager.FriendReason RecommendationReason;

    public long EventTimestamp;
    public int InteractionCount;
    public string ExtraData;

    private const string REASON_KEY = "r";
    private const string ID_KEY = "id";
    private const string INTERACTION_COUNT_KEY = "c";
    private const string TIMESTAMP_KEY = "t";
    private const string EXTRA_KEY = "e";

    public GraphRecommendedFriend(Friend friend, GraphManager.FriendReason reason) : base(friend)
    {
        RecommendationReason = reason;
    }

    public GraphRecommendedFriend(string pid, GraphManager.FriendReason reason) : base(pid)
    {
        RecommendationReason = reason;
    }

    public static BlobSaveDictionary GetBlobDataToSave(GraphRecommendedFriend friendToSave)
    {
        BlobSaveDictionary data = new BlobSaveDictionary();
        data.Add(ID_KEY, friendToSave.PlayerId);
        data.Add(REASON_KEY, (int)friendToSave.RecommendationReason);
        data.Add(INTERACTION_COUNT_KEY, friendToSave.InteractionCount);
        data.Add(TIMESTAMP_KEY, friendToSave.EventTimestamp);
        
        // The extra key is written only when ExtraData is set, so a restore falls back to null
        // when it is absent.
        if (friendToSave.ExtraData != null)
        {
            data.Add(EXTRA_KEY, friendToSave.ExtraData.ToString());
        }

        return data;
    }

    public static GraphRecommendedFriend RestoreFromBlobData(Dictionary<string, object> membersAndValues)
    {
        // A missing or empty id makes the entry unrestorable and returns null; other absent fields
        // default to reason 0, count 1, timestamp 0 and null extra.
        string pid = membersAndValues.GetOrDefault(ID_KEY, (string)null);
        int reasonRaw = membersAndValues.GetOrDefault(REASON_KEY, 0);

        if (!string.IsNullOrEmpty(pid))
        {
            // The stored int is cast back to the enum, mirroring the int cast on save.
            return new GraphRecommendedFriend(pid, (GraphManager.FriendReason)reasonRaw)
            {
                InteractionCount = membersAndValues.GetOrDefault(INTERACTION_COUNT_KEY, 1),
                EventTimestamp = membersAndValues.GetOrDefault(TIMESTAMP_KEY, 0L),
                ExtraData = membersAndValues.GetOrDefault(EXTRA_KEY, (string)(null)),
            };
        }

        return null;
    }

    public void SendInvite(Action<bool, SendInviteResult> callback)
    {
        if (GraphManager.Instance != null)
        {
            GraphManager.Instance.Invites.SendFriendInvite(PlayerId, callback);
        }
        else if (callback != null)
        {
            callback(false, null);
        }
    }
}
