/*
 * Keeps one theme's saved progress: its id, a status that can only rise, a social amount, and two
 * indexed lists of reward records, one per phase and one per social loot slot. Each record holds a
 * timestamp, an integer status and an ordered list of item/amount pairs. The Set and Setup methods
 * grow a list with blank records until the index exists, then stamp SVTime.CurrentUnix() on that
 * record. GetBlobDataToSave and RestoreFromBlobData write and read the same keys, so a saved
 * history can be rebuilt through the dictionary constructor.
 */
using System;
using System.Collections.Generic;

public class ThemedContentHistory
{
	public class ThemedContentHistoryRewards
	{
		public long Timestamp
		{
			get;
			set;
		}

		public int Status
		{
			get;
			set;
		}

		public List<KeyValuePair<string, int>> Rewards
		{
			get;
			set;
		}

		public ThemedContentHistoryRewards()
		{
			this.Timestamp = 0L;
			this.Status = 0;
			this.Rewards = new List<KeyValuePair<string, int>>();
		}

		public void RestoreFromBlobData(Dictionary<string, object> data)
		{
			this.Timestamp = data.GetOrDefault("ts", 0L);
			this.Status = data.GetOrDefault("status", 0);
			string key = string.Empty;
			int value = 0;
			this.Rewards = new List<KeyValuePair<string, int>>();
			List<Dictionary<string, object>> savedRewards = data.GetList("rewardsV2");
			if (savedRewards != null)
			{
				foreach (Dictionary<string, object> current in savedRewards)
				{
					// Each saved entry is a one-pair dictionary, and the nested loops flatten
					// [{"wood":3},{"gold":10}] into (wood,3), (gold,10) in order.
					foreach (KeyValuePair<string, object> savedReward in current)
					{
						key = savedReward.Key;
						// Convert.ToInt32 accepts any boxed numeric type the loader returns, but
						// throws on a non-numeric value or one outside the int range.
						value = Convert.ToInt32(savedReward.Value);
						this.Rewards.Add(new KeyValuePair<string, int>(key, value));
					}
				}
			}
		}

		public BlobSaveDictionary GetBlobDataToSave()
		{
			BlobSaveDictionary blobSaveDictionary = new BlobSaveDictionary();
			blobSaveDictionary.Add("ts", this.Timestamp);
			blobSaveDictionary.Add("status", this.Status);
			BlobSaveList blobSaveList = new BlobSaveList();
			BlobSaveDictionary rewardBlob = null;
			foreach (KeyValuePair<string, int> current in this.Rewards)
			{
				// Each pair gets its own dictionary so that order and repeated item ids survive,
				// which one shared dictionary would not allow.
				rewardBlob = new BlobSaveDictionary();
				rewardBlob.Add(current.Key, current.Value);
				blobSaveList.Add(rewardBlob);
			}
			blobSaveDictionary.Add("rewardsV2", blobSaveList);
			return blobSaveDictionary;
		}
	}

	public enum SocialGiftStatus
	{
		None,
		Pending,
		Claimed
	}

	public enum SocialThemeStatus
	{
		None,
		Active,
		Started,
		Expiring,
		Complete
	}

	/// <summary>
	/// The statuses of a theme in the order it goes through them; Status only moves forward.
	/// </summary>
	public const int ACTIVE = 0;

	public const int ACTIVEANDSHOWN = 1;

	public const int FINISHEDBUTNOTSHOWN = 2;

	public const int FINISHED = 3;

	private const string BLOB_KEY_ID = "id";

	private const string BLOB_KEY_PHASES_LIST = "qst";

	private const string BLOB_KEY_SOCIAL_LIST = "socials";

	private const string BLOB_KEY_SOCIAL_CURRENCY = "amt";

	private const string BLOB_KEY_TIMESTAMP = "ts";

	private const string BLOB_KEY_STATUS = "status";

	private const string BLOB_KEY_REWARDS = "rewardsV2";

	/// <summary>
	/// Starts at -1 so that the first assignment through the Status setter takes effect, whether it
	/// is 0 or any saved value above -1.
	/// </summary>
	public int _status = -1;

	protected List<ThemedContentHistory.ThemedContentHistoryRewards> _phaseHistory;

	protected List<ThemedContentHistory.ThemedContentHistoryRewards> _socialHistory;

	public string Id
	{
		get;
		set;
	}

	public int Status
	{
		get
		{
			return this._status;
		}
		set
		{
			// With _status at 2, setting 1 leaves 2, while setting 3 stores 3.
			if (this._status < value)
			{
				this._status = value;
			}
		}
	}

	public int Social
	{
		get;
		set;
	}

	public List<ThemedContentHistory.ThemedContentHistoryRewards> PhaseHistory
	{
		get
		{
			return this._phaseHistory;
		}
	}

	public List<ThemedContentHistory.ThemedContentHistoryRewards> SocialHistory
	{
		get
		{
			return this._socialHistory;
		}
	}

	public ThemedContentHistory(string themeId)
	{
		this.Id = themeId;
		this.Status = ThemedContentHistory.ACTIVE;
		this.Social = 0;
		this._phaseHistory = new List<ThemedContentHistory.ThemedContentHistoryRewards>();
		this._socialHistory = new List<ThemedContentHistory.ThemedContentHistoryRewards>();
	}

	public ThemedContentHistory(Dictionary<string, object> restoreData)
	{
		// This path skips the other constructor, so every field is set by RestoreFromBlobData.
		this.RestoreFromBlobData(restoreData);
	}

	public void SetSocialLootPending(int lootIdx)
	{
		this.SetSocialLootStatus(lootIdx, (int)ThemedContentHistory.SocialGiftStatus.Pending);
	}

	public void SetSocialLootClaimed(int lootIdx)
	{
		this.SetSocialLootStatus(lootIdx, (int)ThemedContentHistory.SocialGiftStatus.Claimed);
	}

	public void SetSocialLootStatus(int lootIdx, int status)
	{
		// Padding makes lootIdx valid: with Count 1 and lootIdx 3, blank records fill indices 1 to
		// 3. A negative index skips the loop, and the indexer below then throws.
		while (this._socialHistory.Count <= lootIdx)
		{
			this._socialHistory.Add(new ThemedContentHistory.ThemedContentHistoryRewards());
		}
		// Only a higher status is recorded, along with a fresh timestamp. Marking Claimed (2) and
		// then Pending (1) keeps Claimed and its original time.
		if (this._socialHistory[lootIdx].Status < status)
		{
			this._socialHistory[lootIdx].Timestamp = SVTime.CurrentUnix();
			this._socialHistory[lootIdx].Status = status;
		}
	}

	public void SetSocial(int amount)
	{
		this.Social = amount;
	}

	public void SetPhaseStart(int phaseIdx)
	{
		while (this._phaseHistory.Count <= phaseIdx)
		{
			this._phaseHistory.Add(new ThemedContentHistory.ThemedContentHistoryRewards());
		}
		this._phaseHistory[phaseIdx].Timestamp = SVTime.CurrentUnix();
		// Unlike the social slots, phase status is overwritten without any comparison; 1 and 4
		// match SocialThemeStatus.Active and Complete numerically.
		this._phaseHistory[phaseIdx].Status = 1;
	}

	public void SetPhaseComplete(int phaseIdx)
	{
		while (this._phaseHistory.Count <= phaseIdx)
		{
			this._phaseHistory.Add(new ThemedContentHistory.ThemedContentHistoryRewards());
		}
		this._phaseHistory[phaseIdx].Timestamp = SVTime.CurrentUnix();
		this._phaseHistory[phaseIdx].Status = 4;
	}

	public void SetupPhaseRewards(int phaseIdx, ProtoQuestReward[] rewards)
	{
		while (this._phaseHistory.Count <= phaseIdx)
		{
			this._phaseHistory.Add(new ThemedContentHistory.ThemedContentHistoryRewards());
		}
		this._phaseHistory[phaseIdx].Timestamp = SVTime.CurrentUnix();
		// The reward list is replaced rather than appended to, and the record's status is left as
		// it was.
		this._phaseHistory[phaseIdx].Rewards = new List<KeyValuePair<string, int>>();
		for (int i = 0; i < rewards.Length; i++)
		{
			ProtoQuestReward protoQuestReward = rewards[i];
			// A single reward can add both a fixed item and the entries from its loot table.
			if (!string.IsNullOrEmpty(protoQuestReward.item))
			{
                KeyValuePair<string, int> item = new KeyValuePair<string, int>(protoQuestReward.item, protoQuestReward.amount);
				this._phaseHistory[phaseIdx].Rewards.Add(item);
			}
			if (!string.IsNullOrEmpty(protoQuestReward.lootTable))
			{
				// The loot table's contents come from PeekDoobers and are turned into item
				// id/quantity pairs through BuildRewardsFromDictionary.
				Dictionary<string, int> dictionary = LootTableManager.Instance.PeekDoobers(new LootArgs(protoQuestReward.lootTable), null);
				List<BaseReward> list = LootTableManager.Instance.BuildRewardsFromDictionary(dictionary);
				foreach (BaseReward current in list)
				{
                    KeyValuePair<string, int> lootReward = new KeyValuePair<string, int>(current.ProtoItem.id, current.Quantity);
					this._phaseHistory[phaseIdx].Rewards.Add(lootReward);
				}
			}
		}
	}

	public void SetupSocialRewards(int lootIdx, List<KeyValuePair<string, int>> rewards)
	{
		while (this._socialHistory.Count <= lootIdx)
		{
			this._socialHistory.Add(new ThemedContentHistory.ThemedContentHistoryRewards());
		}
		this._socialHistory[lootIdx].Timestamp = SVTime.CurrentUnix();
		// The caller's list is stored by reference, so later changes to it appear in this history
		// and in the next save.
		this._socialHistory[lootIdx].Rewards = rewards;
	}

	public void RestoreFromBlobData(Dictionary<string, object> data)
	{
		// Status goes through the rising-only setter from the field's starting value of -1, and
		// the saved value defaults to 0 when absent.
		this.Id = data.GetOrDefault("id", string.Empty);
		this.Status = data.GetOrDefault("status", 0);
		this.Social = data.GetOrDefault("amt", 0);
		// Both lists are rebuilt from scratch, so a missing list key leaves that list empty rather
		// than null.
		this._phaseHistory = new List<ThemedContentHistory.ThemedContentHistoryRewards>();
		this._socialHistory = new List<ThemedContentHistory.ThemedContentHistoryRewards>();
		this.RestoreRewardsFromBlobList(data, this._phaseHistory, "qst");
		this.RestoreRewardsFromBlobList(data, this._socialHistory, "socials");
	}

	private void RestoreRewardsFromBlobList(Dictionary<string, object> blobData, List<ThemedContentHistory.ThemedContentHistoryRewards> gameData, string blobKey)
	{
		List<Dictionary<string, object>> list = blobData.GetList(blobKey);
		if (list != null)
		{
			foreach (Dictionary<string, object> current in list)
			{
				ThemedContentHistory.ThemedContentHistoryRewards themedContentHistoryRewards = new ThemedContentHistory.ThemedContentHistoryRewards();
				themedContentHistoryRewards.RestoreFromBlobData(current);
				gameData.Add(themedContentHistoryRewards);
			}
		}
	}

	public BlobSaveDictionary GetBlobDataToSave()
	{
		BlobSaveDictionary blobSaveDictionary = new BlobSaveDictionary();
		blobSaveDictionary.Add("id", this.Id);
		blobSaveDictionary.Add("status", this.Status);
		blobSaveDictionary.Add("amt", this.Social);
		BlobSaveList phaseBlobList = new BlobSaveList();
		foreach (ThemedContentHistory.ThemedContentHistoryRewards phaseRewards in this._phaseHistory)
		{
			phaseBlobList.Add(phaseRewards.GetBlobDataToSave());
		}
		BlobSaveList socialBlobList = new BlobSaveList();
		foreach (ThemedContentHistory.ThemedContentHistoryRewards socialRewards in this._socialHistory)
		{
			socialBlobList.Add(socialRewards.GetBlobDataToSave());
		}
		// Both lists are written even when empty, so a restore always finds the keys.
		blobSaveDictionary.Add("qst", phaseBlobList);
		blobSaveDictionary.Add("socials", socialBlobList);
		return blobSaveDictionary;
	}
}
