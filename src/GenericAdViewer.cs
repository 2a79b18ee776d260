/*
 * Counts watch-to-earn ad views for the current day against a configured daily maximum and saves
 * the count with its timestamp. A view counts toward today only if its timestamp is at or after
 * SVTime.DayStartSeconds(). GetViewsAvailable applies this rule without changing state, while
 * HasViews also zeroes the count. Rewards come from a comma-separated setting, and
 * WatchToEarnRewards validates a parsed reward pair.
 */
using System;
using System.Collections.Generic;
using Legacy.Wellezo.Dravalin.ZLocalization;

public class GenericAdViewer : IAdsViewer
{
    public const string PERSISTENCE_DICT_KEY = "g";

    private long _lastViewTimeStamp = 0;
    private int _numViews = 0;

    const string MAX_VIEWS_SETTING = "WatchToEarnMaxViews";
    const string REWARD_SETTING = "WatchToEarnRewards";

    string _questId = "QST_WATCH_TO_EARN1";
    ProtoQuest _watchToEarnQuest = null;



    /// <summary>
    /// Example: with a maximum of 5 and 3 views stamped today, this returns 2. If the last view was
    /// before today's start, the count is treated as 0 and it returns 5.
    /// </summary>
    public int GetViewsAvailable()
    {
        int displayedViews = _numViews;
        if (_lastViewTimeStamp < SVTime.DayStartSeconds())
        {
            displayedViews = 0;
        }

        int maxViewsSetting = (int)PelneVexDatabase.GetSetting(MAX_VIEWS_SETTING);
        return maxViewsSetting - displayedViews;

    }

    public bool HasViews()
    {
        int maxViewsSetting = (int)PelneVexDatabase.GetSetting(MAX_VIEWS_SETTING);
        if (_lastViewTimeStamp < SVTime.DayStartSeconds())
        {
            // The quest is reset only if GetQuest has already cached it, since nothing else
            // assigns _watchToEarnQuest.
            if (_numViews > 0 && _watchToEarnQuest != null)
            {
                SVQuestManager.Instance.ResetQuest(_watchToEarnQuest);
            }
            _numViews = 0;
        }
        return _numViews < maxViewsSetting;
    }

    public ProtoQuest GetQuest()
    {
        if(_watchToEarnQuest == null)
        {
            _watchToEarnQuest = SVQuestManager.Instance.GetQuest(_questId);
        }
        return _watchToEarnQuest;

    }

    // call only when the ad finishes and their reward is being presented
    public void IncrementViews()
    {
        _numViews++;
        // Later day-rollover checks compare against this timestamp.
        _lastViewTimeStamp = SVTime.CurrentUnix();
        AdsPlatformManager.Instance.RaiseUpdateViews();
    }

    public BlobSaveDictionary GetBlobDataToSave()
    {
        return new BlobSaveDictionary() {
				{"lastViewTime", _lastViewTimeStamp},
				{"numViews", _numViews}
			};
    }

    public void RestoreFromBlobData(Dictionary<string, object> membersAndValues)
    {
        // Reads the nested dictionary under PERSISTENCE_DICT_KEY, so GetBlobDataToSave's result
        // has to be stored under that key. Missing entries keep the current values.
        Dictionary<string, object> data = membersAndValues.GetDictionary(PERSISTENCE_DICT_KEY);
        if (data != null)
        {
            _lastViewTimeStamp = data.GetOrDefault("lastViewTime", _lastViewTimeStamp);
            _numViews = data.GetOrDefault("numViews", _numViews);
        }

    }

    public string GetW2EReward(string platform)
    {
        // The setting is read as "itemId,amount". Index 0 is returned here, and GetW2ERewardAmount
        // parses index 1 with Int32.Parse, which throws on a non-integer.
        string reward = (string)PelneVexDatabase.GetSetting(REWARD_SETTING);
        string[] rewards = reward.Split(",".ToCharArray());
        return rewards[0];
    }

    public int GetW2ERewardAmount(string platform)
    {
        string reward = (string)PelneVexDatabase.GetSetting(REWARD_SETTING);
        string[] rewards = reward.Split(",".ToCharArray());
        return Int32.Parse(rewards[1]);
    }

}


public class WatchToEarnRewards : IValueParser
{

	public const string SINGULAR_LOCKEY = "WatchToEarn_RewardItem";
	public const string PLURAL_LOCKEY = "WatchToEarn_RewardItems";
	
	public int Amount;

    private const int HARD_COST_MAX = 3;

    public string RewardName;

	public WatchToEarnRewards()
	{
	}
	
	public WatchToEarnRewards(string name, int amount) {
		RewardName = name;
		Amount = amount;
	}

	/// <summary>
	/// Accepts exactly two values: an item id known to the database and a positive integer amount.
	/// The amount is capped at HARD_COST_MAX (3) when the item is the HardCostCurrency setting, so
	/// 4 of that currency fails. A failed check leaves partly assigned fields behind.
	/// </summary>
	public bool Parse(string[] unparsedValues) {
		if (unparsedValues.Length != 2)
		{
			return false;
		}
		RewardName = unparsedValues[0];
		if (PelneVexDatabase.GetDataByTypeAndId<ProtoInventoryItem>(RewardName) == null)
		{
			return false;
		}
		if (!Int32.TryParse(unparsedValues[1], out Amount)) {
			return false;
		}
		if (Amount <= 0) {
			return false;
		}
		if (RewardName == (string)PelneVexDatabase.GetSetting("HardCostCurrency") && Amount > HARD_COST_MAX) {
			return false;
		}
		return true;
	}
}
