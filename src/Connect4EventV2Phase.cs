/*
 * Wraps one proto phase definition with a runtime PhaseStates value that the event context saves
 * and restores. The reward properties look things up on every read, while the quest is cached once
 * it is found. Progress and requirement are sums over that quest's tasks. StartPhaseIfUnlocked
 * moves an Unlocked phase to InProgress, starting its quest when needed.
 */
using System.Collections.Generic;
using System.Linq;
using Legacy.Wellezo.Dravalin.ZLocalization;

public class Connect4EventV2Phase
{
	public ProtoConnect4EventV2Phase data;

    private ProtoQuest _quest;
    /// <summary>
    /// New phases start Unlocked; RestoreFromBlobData overwrites this value from save data.
    /// </summary>
    private PhaseStates _state = PhaseStates.Unlocked;

    public Connect4EventV2Phase(Connect4EventV2Manager.EventContext context, ProtoConnect4EventV2Phase d)
    {
        data = d;

        if (data == null)
        {
            return;
        }

        if (string.IsNullOrEmpty(data.phaseQuestId))
        {
            return;
        }
    }

    #region Properties

    /// <summary>
    /// Looked up on first read and cached; a null result is looked up again on the next read.
    /// </summary>
    public ProtoQuest quest
    {
        get
        {
            if (_quest == null)
            {
                _quest = PelneVexDatabase.GetDataByTypeAndId<ProtoQuest>(data.phaseQuestId);
            }
            return _quest;
        }
    }

    public PhaseStates state
    {
        get
        {
            return _state;
        }
        set
        {
            _state = value;
        }
    }

    public string phaseId
    {
        get
        {
            return data != null ? data.phaseId : null;
        }
    }

    public string phaseQuestId
    {
        get
        {
            return data != null ? data.phaseQuestId : null;
        }
    }
    #endregion

    #region Rewards
    public Dictionary<string, int> potentialRewards
    {
        get
        {
            var args = new LootArgs(data.rewardsLootTableId);
            return LootTableManager.Instance.GetPotentialRewards(args);
        }
    }

    /// <summary>
    /// Peeks at the loot table on every read without caching, so repeated reads repeat the lookup.
    /// </summary>
    public Dictionary<string, int> rewards
    {
        get
        {
            return LootTableManager.Instance.PeekDoobers(data.rewardsLootTableId);
        }
    }

    /// <summary>
    /// Value of the first reward entry; an empty result gives 0.
    /// </summary>
    public int rewardAmount
    {
        get
        {
            return rewards.FirstOrDefault().Value;
        }
    }

    /// <summary>
    /// Prefers the loot table's icon and falls back to the icon of the first reward item when the
    /// table gives none.
    /// </summary>
    public string rewardIcon
    {
        get
        {
            string icon = null;

            if (data != null && !string.IsNullOrEmpty(data.rewardsLootTableId))
            {
                ProtoLootTable loot = PelneVexDatabase.GetDataByTypeAndId<ProtoLootTable>(data.rewardsLootTableId);
                if (loot != null)
                {
                    icon = loot.icon;
                }
            }

            if(string.IsNullOrEmpty(icon))
            {
                icon = PelneVexDatabase.GetDataByTypeAndId<IProtoItem>(rewards.FirstOrDefault().Key).icon;
            }
            
            return icon;
        }
    }

    /// <summary>
    /// Uses the loot table's item name, or else a localized string built from the first reward's
    /// amount and the item key with a "_name" suffix.
    /// </summary>
    public string rewardName
    {
        get
        {
            string name = null;

            if (data != null && !string.IsNullOrEmpty(data.rewardsLootTableId))
            {
                ProtoLootTable loot = PelneVexDatabase.GetDataByTypeAndId<ProtoLootTable>(data.rewardsLootTableId);
                if (loot != null)
                {
                    name = loot.GetItemName();
                }
            }
            if (string.IsNullOrEmpty(name))
            {
                var reward = rewards.FirstOrDefault();
                name = ZLoc.T2("App", "doober_positive", "count", reward.Value, "thing", ZLoc.TK("Item", reward.Key + "_name", string.Empty, reward.Value));
            }
            

            return name;
        }
    }

    /// <summary>
    /// Returns an empty string, not null, when there is no loot table id or no table.
    /// </summary>
    public string rewardPrefab
    {
        get
        {
            if (data != null && !string.IsNullOrEmpty(data.rewardsLootTableId))
            {
                ProtoLootTable loot = PelneVexDatabase.GetDataByTypeAndId<ProtoLootTable>(data.rewardsLootTableId);
                return loot != null ? loot.prefab : string.Empty;
            }
            return string.Empty;
        }
    }
    #endregion

    #region State Helper methods
    public bool isPhaseUnlocked
    {
        get
        {
            return (state == PhaseStates.Unlocked);
        }
    }

    public bool isPhaseInProgress
    {
        get
        {
            return (state == PhaseStates.InProgress);
        }
    }

    public bool isPhaseComplete
    {
        get
        {
            return (state == PhaseStates.Complete);
        }
    }
    #endregion

    #region Requirements

    /// <summary>
    /// progress towards requirements
    /// </summary>
    public int totalProgress
    {
        // Sums runtime progress over all quest tasks, or gives 0 without a quest.
        get
        {
            return quest != null ? quest.tasks.Sum(task => task.runtimeProgress) : 0;
        }
    }

    /// <summary>
    /// total needed to be considered complete, sub OfferSet complete still needs to be hit
    /// </summary>
    public int totalRequirement
    {
        // Sums each task's amount, so tasks needing 5 and 10 give 15.
        get
        {
            return quest != null ? quest.tasks.Sum(task => task.amount) : 0;
        }
    }
    #endregion

    #region Helper Methods
    /// <summary>
    /// Acts only on Unlocked phases. The quest is started unless it is already Active with tasks
    /// still open. Either way the phase becomes InProgress, so a second call does nothing.
    /// </summary>
    public void StartPhaseIfUnlocked()
    {
        if (this.state == PhaseStates.Unlocked)
        {
            if(this.quest.runtimeState != ProtoQuestState.Active || this.quest.AreTasksComplete())
            {
                //need to wait for the quest to actually finish
                //otherwise tasks
                //quest progress will get marked 0 and then we're toast
                SVQuestManager.Instance.StartQuest(this.quest);
            }
            this.state = PhaseStates.InProgress;
        }
    }
    #endregion

}
