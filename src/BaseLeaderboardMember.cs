using System;
using System.Collections.Generic;
using UnityEngine;

public class BaseLeaderboardMember : IComparable<BaseLeaderboardMember>
{
    // keys used for serialization, keep aligned with parameter names.
    private const string MEMBER_DATA_SCORE = "s";
    private const string MEMBER_DATA_RANK = "r";
    private const string MEMBER_DATA_ID = "pid";   
    
    // Define the properties here. Common ones are needed by UIs...
    public int Rank {get;set;}  
    public int Score {get;set;}
    public string PlayerId { get; protected set;}

    public BaseLeaderboardMember()
    {
    }
    
    public BaseLeaderboardMember(string playerId)
    {
        PlayerId = playerId;
    }
    
    public BaseLeaderboardMember(BaseLeaderboardMember member)
    {
        PlayerId = member.PlayerId;
        Score = member.Score;
        Rank = member.Rank;
    }

    public virtual string GetDisplayName()
    {
        return null;
    }

    public virtual string GetPlayerImage()
    {
        return null;
    }

    public virtual BlobSaveDictionary GetBlobDataToSave()
    {
        return new BlobSaveDictionary() {
            {MEMBER_DATA_RANK, Rank},
            {MEMBER_DATA_SCORE, Score},
            {MEMBER_DATA_ID, PlayerId}
        };
    }
    
    public virtual void RestoreFromBlobData(Dictionary<string, object> ht)
    {
        Rank = ht.GetOrDefault(MEMBER_DATA_RANK, 0);
        Score = ht.GetOrDefault(MEMBER_DATA_SCORE, 0);
        // Missing keys fall back to rank 0, score 0 and an empty id.
        PlayerId = ht.GetOrDefault(MEMBER_DATA_ID, "");
    }

    // Override IComparable so this can be sorted properly
    public int CompareTo(BaseLeaderboardMember other)
    {
        if(other == null)
        {
            // A null other sorts after this member.
            return -1;
        }
        
        // A subtraction can overflow when the scores have opposite signs and large magnitudes,
        // which flips the order.
        int result =  other.Score - Score;   // higher scores first
        if (result == 0)                     // players next        
        {
            // On tied scores a PlayerLeaderboardMember ranks before other members. When both are
            // players, it returns 1 either way.
            if (other is PlayerLeaderboardMember)
            {
                // current is not player, so other is less than this
                return 1;
            }
            else if (this is PlayerLeaderboardMember)
            {
                // current is player, other is not, so other greater than this
                return -1;
            }
            else // both npcs - sort by player ids as last resort to avoid equality
            {
                // The ids are compared in reverse order. A null PlayerId on the other member
                // throws here.
                return other.PlayerId.CompareTo(PlayerId);
            }                                
        }
        // current is greater than other
        return result;        
    }
}
