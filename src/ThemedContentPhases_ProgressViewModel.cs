/*
 * Builds the display data for a themed event's phase-progress dialog. Initialize finds the active
 * theme. It selects the first phase, in list order, whose quest is active, or the first phase if
 * none is, and it caches the event's end time. Every other getter works from `_theme` and
 * `_selectedPhase`, and looks up the phase's quest again on each read. `SelectPhase` swaps the
 * selection, then raises change notifications for the dependent properties and `OnPhaseSelected`.
 * The buy button prices the remaining tasks through `CompletePhaseGemCost` and checks the premium
 * currency balance. It then either runs the buy-through or raises a notification for the missing
 * amount.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using Legacy.Wellezo.Dravalin.ZLocalization;

public class ThemedContentPhases_ProgressViewModel : ViewModelBase
{
    public delegate void SelectionUpdateHandler();
    public event SelectionUpdateHandler OnPhaseSelected;

    public override void Initialize(ViewModelBase parent, params object[] models)
    {
        base.Initialize(parent, models);

        // With no active theme id, or no theme data for it, Initialize returns early and leaves
        // `_theme` and `_selectedPhase` null. The getters that check for null then return null,
        // false or 0.
        string themeId = ThemedContentManager.GetActiveThemeId();
        if (string.IsNullOrEmpty(themeId))
        {
            return;
        }

        _theme = PelneVexDatabase.GetDataByTypeAndId<ProtoThemedContent>(themeId);
        if (_theme == null)
        {
            return;
        }

        // Default to first phase unless there is an active quest
        _selectedPhase = _theme.phases[0];
        // The loop keeps the earliest active phase and stops there. For example, with phases A
        // (completed), B (active) and C (not started), B is selected; if no quest is active, the
        // default `phases[0]` set just above stays.
        foreach (ProtoThemedContentPhase phase in _theme.phases)
        {
            if (SVQuestManager.isQuestActive(phase.questId))
            {
                _selectedPhase = phase;
                break;
            }
        }

        // The end time is evaluated once, here. If evaluation falls back to the default of 0,
        // `GetTimeRemaining` comes out negative.
        _endtime = _theme.endTimeExpression.EvaluateOrDefault(0);
    }

    public void OnEnable()
    {
        StatManager.Instance.TrackCount("hud_clicks", "dialog", "themed_content", "collection", "view", 1);
    }

    /// <summary>
    /// The remaining time is recomputed on every per-second observe tick, in the same units as
    /// `SVTime.CurrentUnix`, and it goes negative once the end time has passed.
    /// </summary>
    [Observe(ObserveFrequency.Second)]
    public long GetTimeRemaining
    {
        get { return _endtime-SVTime.CurrentUnix(); }
    }

    public ProtoThemedContentPhase GetSelectedPhase()
    {
        return _selectedPhase;
    }

    public string GetSelectedPhaseTitle
    {
        get
        {
            if (_selectedPhase != null)
            {
                // The quest is fetched fresh on each read, so the title follows whatever the quest
                // manager holds at that moment.
                ProtoQuest selectedPhaseQuest = SVQuestManager.Instance.GetQuest(_selectedPhase.questId);
                return selectedPhaseQuest.GetQuestName();
            }
            return null;
        }
    }

    public string GetThemedContentEventName
    {
        get
        {
            if (_theme != null)
            {
                return ZLoc.T2("Dialogs", _theme.nameLocKey);
            }
            return null;
        }
    }

    public ProtoThemedContentPhase[] GetPhases
    {
        get { return _theme.phases != null ? _theme.phases.ToArray() : null; }
    }

    public ProtoQuestTask[] GetTasks
    {
        get 
        {
            if (_selectedPhase != null)
            {
                ProtoQuest selectedPhaseQuest = SVQuestManager.Instance.GetQuest(_selectedPhase.questId);
                return selectedPhaseQuest.tasks;
            }
            return null;
        }
    }

    public string GetSelectedPhaseRewardIcon
    {
        get
        {
            // The icon is chosen in this order: the quest's `rewardIconOverride`, then the icon of
            // the first reward's inventory item, then the icon of the first entry peeked from the
            // first reward's loot table. Only `rewards[0]` is considered, and any miss falls
            // through to null.
            if (_selectedPhase != null)
            {
                // Get quest
                ProtoQuest selectedPhaseQuest = SVQuestManager.Instance.GetQuest(_selectedPhase.questId);

                // Get reward icon
                if (!string.IsNullOrEmpty(selectedPhaseQuest.rewardIconOverride))
                    return selectedPhaseQuest.rewardIconOverride;
                else if (selectedPhaseQuest.rewards.Length > 0)
                {
                    if (!string.IsNullOrEmpty(selectedPhaseQuest.rewards[0].item))
                    {
                        ProtoInventoryItem rewardItem = PelneVexDatabase.GetDataByTypeAndId<ProtoInventoryItem>(selectedPhaseQuest.rewards[0].item);
                        if (rewardItem != null)
                            return rewardItem.icon;
                    }
                    else if (!string.IsNullOrEmpty(selectedPhaseQuest.rewards[0].lootTable))
                    {
                        List<BaseReward> peekedRewards = LootTableManager.Instance.PeekRewards(selectedPhaseQuest.rewards[0].lootTable);
                        if (peekedRewards.Count > 0)
                            return peekedRewards[0].ProtoItem.icon;
                    }
                }
            }

            return null;
        }
    }

    public string GetSelectedPhaseRewardTooltipTitleText
    {
        get
        {
            // Both tooltip getters share `GetFirstRewardData`, which ignores `rewardIconOverride`.
            // The tooltip can therefore describe the first reward item even when an override icon
            // is shown.
            ProtoData item = GetFirstRewardData();

            // Set tooltip title select icon
            if (item != null)
                return item.GetItemName();

            return null;
        }
    }

    public string GetSelectedPhaseRewardTooltipBodyText
    {
        get
        {            
            ProtoData item = GetFirstRewardData();

            // Set tooltip body if the icon is selectable
            if (item != null)
                return item.GetItemDescription();

            return null;
        }
    }

    /// <summary>
    /// Same lookup order as the reward icon, minus the override. It resolves either the first
    /// reward's item id or the `ItemId` of the first reward peeked from its loot table, and returns
    /// null when the quest has no rewards or nothing resolves.
    /// </summary>
    private ProtoData GetFirstRewardData()
    {
        if (_selectedPhase != null)
        {
            // Get quest
            ProtoQuest selectedPhaseQuest = SVQuestManager.Instance.GetQuest(_selectedPhase.questId);

            // Get reward item
            if (selectedPhaseQuest.rewards.Length > 0)
            {
                if (!string.IsNullOrEmpty(selectedPhaseQuest.rewards[0].item))
                    return PelneVexDatabase.GetDataByTypeAndId<ProtoData>(selectedPhaseQuest.rewards[0].item);
                else if (!string.IsNullOrEmpty(selectedPhaseQuest.rewards[0].lootTable))
                {
                    List<BaseReward> peekedRewards = LootTableManager.Instance.PeekRewards(selectedPhaseQuest.rewards[0].lootTable);
                    if (peekedRewards.Count > 0)
                        return PelneVexDatabase.GetDataByTypeAndId<ProtoData>(peekedRewards[0].ItemId);
                }
            }
        }
        return null;
    }

    public bool IsSelectedPhaseComplete()
    {
        if (_selectedPhase != null)
        {
            return SVQuestManager.isQuestCompleted(_selectedPhase.questId);
        }
        return false;
    }

    /// <summary>
    /// Sums the gem cost of the selected phase's unfinished tasks. Each task's `hardCash` is
    /// reduced by the share already earned. Example: `hardCash` 30, `amount` 10, progress 4 gives
    /// `alreadyIn` = 4*30/10 = 12, so the task costs 18. Integer division rounds the deduction
    /// down, so the cost rounds up: `hardCash` 10, `amount` 4, progress 3 gives 30/4 = 7, cost 3.
    /// </summary>
    public int CompletePhaseGemCost
    {
        get 
        {
            if (_selectedPhase != null)
            {
                int totalCost = 0;

                foreach (ProtoQuestTask task in this.GetTasks)
                {
                    int taskCost = task.hardCash;
                    // Progress above `amount` is clamped, so a finished task never yields a
                    // negative cost. The else branch below sets finished tasks to 0.
                    int progress = Mathf.Min(task.runtimeProgress, task.amount);
                    bool taskComplete = progress >= task.amount;
                    if (!taskComplete)
                    {
                        int alreadyIn = (progress * taskCost) / task.amount;
                        taskCost -= alreadyIn;
                    }
                    else
                    {
                        taskCost = 0;
                    }
                    totalCost += taskCost;
                }
                return totalCost;
            }
            return 0;    
        }
    }

    public void OnBuyButtonClick(SVButtonCallDelegate dispatchingComponent)
    {
        StatManager.Instance.TrackCount("hud_clicks", "dialog", "themed_content", "collection", "complete_now", 1);

        // The click is counted in stats before this check, so it is tracked even while the
        // first-time-user flow blocks the purchase.
        if (FTUEManager.IsFTUEActive())
        {
            return;
        }

        int costInGems = this.CompletePhaseGemCost;

        // The premium currency id comes from the game setting "HardCostCurrency".
        // `BuythroughSelectedPhase` and the shortfall notification both use this same id.
        string item = (string)PelneVexDatabase.GetSetting("HardCostCurrency");
        SVInventory inventory = InventoryHelper.Currency;
        int amountFarmed = inventory.GetCount(item);

        // A balance at or above the cost goes straight to the buy-through. Otherwise
        // `GetRemainingItemCost` works out the shortfall, which is raised together with the
        // phase's quest id.
        if (amountFarmed >= costInGems)
        {
            BuythroughSelectedPhase(item, costInGems);
        }
        else
        {
            int amountNeeded = InventoryHelper.GetRemainingItemCost(item, costInGems, inventory, 0);
            TormeVexNotifications.RaiseNeedMorePremiumCurrency("phase", _selectedPhase.questId, amountNeeded);
        }
    }
    /// <summary>
    /// Parameterless entry point for callers without a dispatching component; it forwards null.
    /// </summary>
    public void OnBuyButtonClicked()
    {
        this.OnBuyButtonClick(null);
    }

    private void BuythroughSelectedPhase(string currencyType, int currencyAmount)
    {
        // The economy outflow is recorded when the buy-through starts, before
        // `ConfirmCurrencyDeduction` runs the deduction callback.
        StatManager.Instance.TrackEconomy(-currencyAmount, currencyType, "outflow", "buythrough_resources", _theme.id, _selectedPhase.questId + "_complete_buythrough", null);        

        ProtoQuest quest = SVQuestManager.Instance.GetQuest(_selectedPhase.questId);       

        SVInventory inventory = InventoryHelper.Currency;

        // The delegate does the real work, in this order: remove the currency, fast-finish each of
        // the quest's tasks, refresh the bound properties, then close all dialogs.
        // `ConfirmCurrencyDeduction` decides when it is invoked.
        InventoryHelper.ConfirmCurrencyDeduction(currencyType, currencyAmount, inventory, "QuestTaskBuyThrough", delegate
        {
            inventory.Remove(currencyType, currencyAmount, "ThemedContentPhaseBuyThrough", "Theme id- " + _theme.id + ". Quest id- " + quest.id);
            foreach (ProtoQuestTask task in quest.tasks)
            {
                SVQuestManager.Instance.FastFinish(task);
            }
            NotifyPropertyChanged("GetTasks");
            NotifyPropertyChanged("GetPhases");
            NotifyPropertyChanged("CanCompleteSelectedPhase");
            SVUIManager.Instance.CloseAllDialogs();
        }, null);
    }

    public bool CanCompleteSelectedPhase
    {
        get
        {
            if (_selectedPhase != null)
            {
                ProtoQuest quest = SVQuestManager.Instance.GetQuest(_selectedPhase.questId);

                // The phase can be bought through only while its quest is active and not yet fully
                // complete.
                return SVQuestManager.isQuestActive(quest.id) && !quest.IsFullyComplete();
            }
            return false;
        }
    }

    public bool IsSelectedPhaseLocked
    {
        get
        {
            if (_selectedPhase != null)
            {
                // Locked means the quest is neither completed nor active.
                return (!SVQuestManager.isQuestCompleted(_selectedPhase.questId) && !SVQuestManager.isQuestActive(_selectedPhase.questId));
            }
            return false;
        }
    }

    public bool IsSelectedPhaseNextLocked
    {
        get
        {
            // An unlocked phase is never reported as next-locked.
            if (!IsSelectedPhaseLocked)
            {
                return false;
            }

            // Check if the previous phase is completed
            int selectedPhaseIndex = _theme.phases.IndexOf(_selectedPhase);

            // Selections at index 0 or 1 are always next-locked, and so is a phase not found in
            // the list, because `IndexOf` gives -1.
            if (selectedPhaseIndex < 2)
            {
                return true;
            }

            // Not the first phase, so check if the previous phase is completed
            ProtoThemedContentPhase previousPhase = _theme.phases[selectedPhaseIndex - 1];
            bool previousPhaseNotStarted = false;
            if (previousPhase != null)
            {
                previousPhaseNotStarted = (!SVQuestManager.isQuestCompleted(previousPhase.questId) && !SVQuestManager.isQuestActive(previousPhase.questId));
            }
            return (!previousPhaseNotStarted);
        }
    }

    public bool IsSelectedPhaseNotNextLocked
    {
        get
        {
            // True only for a locked phase that `IsSelectedPhaseNextLocked` rejects, for example
            // one whose previous phase has not started.
            return this.IsSelectedPhaseLocked && !this.IsSelectedPhaseNextLocked;
        }
    }

    public void SelectPhase(ProtoThemedContentPhase phase)
    {
        // The comparison is by reference, so reselecting the current phase raises no notifications
        // and no `OnPhaseSelected`.
        if (_selectedPhase != phase)
        {
            _selectedPhase = phase;
            // These names are passed as strings and must match the property names exactly for
            // bindings to refresh.
            NotifyPropertyChanged("GetTasks");
            NotifyPropertyChanged("GetSelectedPhaseTitle");
            NotifyPropertyChanged("CanCompleteSelectedPhase");
            NotifyPropertyChanged("CompletePhaseGemCost");
            NotifyPropertyChanged("GetSelectedPhaseRewardIcon");
            NotifyPropertyChanged("IsSelectedPhaseLocked");
            NotifyPropertyChanged("IsSelectedPhaseNextLocked");
            NotifyPropertyChanged("IsSelectedPhaseNotNextLocked");

            if (OnPhaseSelected != null)
                OnPhaseSelected();
        }
    }

    /// <summary>
    /// Set in Initialize and left null if no active theme is found.
    /// </summary>
    private ProtoThemedContent _theme;
    /// <summary>
    /// Changes only in Initialize and `SelectPhase`; every phase-dependent getter reads it.
    /// </summary>
    private ProtoThemedContentPhase _selectedPhase;

    private long _endtime;
}
