/*
 * Holds a score and a list of item/amount reward pairs, restoring both from a loosely typed
 * dictionary and writing them back as blob save structures. RestoreFromBlobData reads the "score"
 * and "rewards" keys, and GetBlobDataToSave writes the same two keys, so the key names in both
 * paths must stay in step. Subclasses can override both methods to add their own fields.
 */
using UnityEngine;
using System.Collections.Generic;

public class BaseScoreHistory
{
    protected int _score;
    /// <summary>
    /// Stays null when the parameterless constructor is used, so Rewards can return null until
    /// RestoreFromBlobData has run.
    /// </summary>
    protected List<KeyValuePair<string, int>> _rewards;

    public BaseScoreHistory()
    {

    }

    public BaseScoreHistory(Dictionary<string, object> restoreData)
    {
        RestoreFromBlobData(restoreData);
    }

    public int Score
    {
        get { return _score; }
        set { _score = value; }
    }

    public List<KeyValuePair<string, int>> Rewards
    {
        get { return _rewards; }
    }

    /// <summary>
    /// Returns an empty list, never null, when "rewards" is missing or is not a list. Entries are
    /// skipped if they are not dictionaries, lack "item" or "amount", or have a non-string item or
    /// an amount that is neither int nor long. For example, {"item":"gem","amount":5L} gives
    /// ("gem", 5), while an amount of "5" as a string is dropped.
    /// </summary>
    protected List<KeyValuePair<string, int>> ReadRewards(Dictionary<string, object> data)
    {
        List<KeyValuePair<string, int>> rewards = new List<KeyValuePair<string, int>>(0);
        if (!data.ContainsKey("rewards"))
        {
            return rewards;
        }

        List<object> rewardList = data["rewards"] as List<object>;
        if (rewardList == null)
        {
            return rewards;
        }

        foreach (object obj in rewardList)
        {
            if (!(obj is Dictionary<string, object>))
            {
                continue;
            }

            Dictionary<string, object> rewardData = obj as Dictionary<string, object>;

            if (!rewardData.ContainsKey("item") || !rewardData.ContainsKey("amount"))
            {
                continue;
            }

            if (!(rewardData["item"] is string) || !(rewardData["amount"] is int || rewardData["amount"] is long))
            {
                continue;
            }

            // Convert.ToInt32 throws OverflowException for a long amount outside the int range.
            KeyValuePair<string, int> reward = new KeyValuePair<string, int>(rewardData["item"] as string, System.Convert.ToInt32(rewardData["amount"]));
            rewards.Add(reward);
        }

        return rewards;
    }

    /// <summary>
    /// Null or empty _rewards gives an empty list. Rewards with a null or empty item name are not
    /// written, so they are gone after the next save and restore.
    /// </summary>
    protected BlobSaveList GetRewardsForSave()
    {
        BlobSaveList saveRewards = new BlobSaveList();

        if (_rewards == null || _rewards.Count == 0)
        {
            return saveRewards;
        }

        foreach (KeyValuePair<string, int> kvp in _rewards)
        {
            BlobSaveDictionary dict = new BlobSaveDictionary();
            if (string.IsNullOrEmpty(kvp.Key))
            {
                continue;
            }

            dict.Add("item", kvp.Key);
            dict.Add("amount", kvp.Value);
            saveRewards.Add(dict);
        }

        return saveRewards;
    }

    public virtual void RestoreFromBlobData(Dictionary<string, object> data)
    {
        // Falls back to 0 when "score" is absent.
        _score = data.GetOrDefault<int>("score", 0);
        _rewards = ReadRewards(data);
    }

    public virtual BlobSaveDictionary GetBlobDataToSave()
    {
        BlobSaveDictionary data = new BlobSaveDictionary
        {
            {"score", _score},
            {"rewards", GetRewardsForSave()}
        };

        return data;
    }
}
