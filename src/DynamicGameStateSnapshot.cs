/*
 * Collects a point-in-time summary of the player's game state from several singleton managers: the
 * default orderboard, the wholesaler board, visible quests, inventory and engagement averages.
 * TakeSnapshot runs five gather steps in sequence. Each step rebuilds its own private fields from
 * live manager data and reads none of the other steps' results, so the steps can be reordered.
 * Each step raises a calculating flag while it runs. While a guarding flag is up, or before any
 * snapshot has been taken, the collection properties hand back a fresh empty collection; otherwise
 * they hand back the stored one. IsComplete is true only when no flag is raised.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DynamicGameStateSnapshot
{
    #region Private

    /// <summary>
    /// Caps the size of the barn and silo top lists and of the combined list; with 25 barn items,
    /// only the 10 most plentiful are kept.
    /// </summary>
    private const int NUM_INVENTORY_TO_COUNT = 10;

    #region Orderboard Stat Fields

    /// <summary>
    /// Maps item id to the total quantity requested across every task of every order on the default
    /// board; an item asked for by two orders appears once, with their sum.
    /// </summary>
    private Dictionary<string, int> _currentOrderItems;
    /// <summary>
    /// Holds only items whose total request exceeds the inventory count, with the shortfall as the
    /// value; items fully covered by inventory have no entry.
    /// </summary>
    private Dictionary<string, int> _currentOrderItemDeficits;
    private Dictionary<string, int> _currentOrderItemInventoryAmounts;
    /// <summary>
    /// The four order lists hold the same orders, each in ascending order of its own key; List.Sort
    /// is unstable, so orders with equal keys have no fixed relative order.
    /// </summary>
    private List<Order> _ordersSortedByNumItemsRemaining;
    private List<Order> _ordersSortedByNumItemAmountsRemaining;
    private List<Order> _ordersSortedByCoinRewardAmount;
    private List<Order> _ordersSortedByXPRewardAmount;

    #endregion

    #region Wholesaler Stat Fields

    /// <summary>
    /// Per item, the summed missing amounts over all wholesaler orders; it keeps its previous
    /// contents when the board is locked.
    /// </summary>
    private Dictionary<string, int> _currentWholesalerItemDeficit;

    #endregion

    #region Quest Stat Fields

    private List<ProtoQuest> _currentQuestList;
    private List<ProtoQuest> _questsSortedByNumIncompleteTaskActions;
    private List<ProtoQuestTask> _currentIncompleteQuestTasks;
    private List<ProtoQuestTask> _tasksSortedByNumIncompleteActions;

    #endregion

    #region Inventory Stat Fields

    /// <summary>
    /// Maps item id to count for up to NUM_INVENTORY_TO_COUNT items, filled in descending count
    /// order.
    /// </summary>
    private SODictionary<int> _topBarnItems;
    private SODictionary<int> _topSiloItems;
    /// <summary>
    /// Item ids only, merged from the barn and silo lists by count.
    /// </summary>
    private List<string> _topCombinedInventoryItems;

    #endregion

    #region Complete Checking Fields

    /// <summary>
    /// Each flag is set true at the start of its gather step and false at its end. If a step throws
    /// partway, its flag stays set, so its guarded properties return empty collections and
    /// IsComplete stays false until a later snapshot finishes that step.
    /// </summary>
    private bool _isCalculatingOrderboardState;
    private bool _isCalculatingWholesalerState;
    private bool _isCalculatingQuestState;
    private bool _isCalculatingInventoryState;
    private bool _isCalculatingEngagementState;

    #endregion

    #endregion

    #region Public API

    #region Property Accessors

    #region Orderboard Respective Properties

    /// <summary>
    /// Returns the stored dictionary itself rather than a copy, so a caller that modifies it
    /// changes the snapshot; the fallback empty dictionary is new on every call.
    /// </summary>
    public Dictionary<string, int> CurrentOrderItems
    {
        get { return (!_isCalculatingOrderboardState && _currentOrderItems != null) ? _currentOrderItems : new Dictionary<string, int>(); }
    }

    public Dictionary<string, int> CurrentOrderItemDeficits
    {
        get { return (!_isCalculatingOrderboardState && _currentOrderItemDeficits != null) ? _currentOrderItemDeficits : new Dictionary<string, int>(); }
    }

    public Dictionary<string, int> CurrentOrderItemInventoryAmounts
    {
        get { return (!_isCalculatingOrderboardState && _currentOrderItemInventoryAmounts != null) ? _currentOrderItemInventoryAmounts : new Dictionary<string, int>(); }
    }

    public List<Order> OrdersSortedByNumItemsRemaining
    {
        get { return (!_isCalculatingOrderboardState && _ordersSortedByNumItemsRemaining != null) ? _ordersSortedByNumItemsRemaining : new List<Order>(); }
    }

    public List<Order> OrdersSortedByNumItemAmountsRemaining
    {
        get { return (!_isCalculatingOrderboardState && _ordersSortedByNumItemAmountsRemaining != null) ? _ordersSortedByNumItemAmountsRemaining : new List<Order>(); }
    }

    public List<Order> OrdersSortedByCoinRewardAmount
    {
        get { return (!_isCalculatingOrderboardState && _ordersSortedByCoinRewardAmount != null) ? _ordersSortedByCoinRewardAmount : new List<Order>(); }
    }

    public List<Order> OrdersSortedByXPRewardAmount
    {
        get { return (!_isCalculatingOrderboardState && _ordersSortedByXPRewardAmount != null) ? _ordersSortedByXPRewardAmount : new List<Order>(); }
    }

    #endregion

    #region Wholesaler Respective Properties

    public Dictionary<string, int> CurrentWholesalerItemDeficit
    {
        get { return (!_isCalculatingWholesalerState && _currentWholesalerItemDeficit != null) ? _currentWholesalerItemDeficit : new Dictionary<string, int>(); }
    }

    /// <summary>
    /// Whole seconds from now until the wholesaler board expires, with the fraction truncated;
    /// unchanged when the board is locked.
    /// </summary>
    public int WholesalerTimeLeft { get; private set; } // seconds

    /// <summary>
    /// Sum over deficit items of each item's from-scratch creation time multiplied by its missing
    /// amount.
    /// </summary>
    public int WholesalerTimeToCreateRemainingItems { get; private set; } // seconds

    #endregion

    #region Quest Respective Properties

    public List<ProtoQuest> CurrentQuestList
    {
        get { return (!_isCalculatingOrderboardState && _currentQuestList != null) ? _currentQuestList : new List<ProtoQuest>(); }
    }

    public List<ProtoQuest> QuestsSortedByNumIncompleteTaskActions
    {
        get { return (!_isCalculatingOrderboardState && _questsSortedByNumIncompleteTaskActions != null) ? _questsSortedByNumIncompleteTaskActions : new List<ProtoQuest>(); }
    }

    public List<ProtoQuestTask> CurrentIncompleteQuestTaskList
    {
        get { return (!_isCalculatingOrderboardState && _currentIncompleteQuestTasks != null) ? _currentIncompleteQuestTasks : new List<ProtoQuestTask>(); }
    }

    public List<ProtoQuestTask> TasksSortedByNumIncompleteActions
    {
        get { return (!_isCalculatingOrderboardState && _tasksSortedByNumIncompleteActions != null) ? _tasksSortedByNumIncompleteActions : new List<ProtoQuestTask>(); }
    }

    #endregion

    #region Inventory Respective Properties

    public SODictionary<int> TopBarnItems
    {
        get { return (!_isCalculatingInventoryState && _topBarnItems != null) ? _topBarnItems : new SODictionary<int>(); }
    }

    public SODictionary<int> TopSiloItems
    {
        get { return (!_isCalculatingInventoryState && _topSiloItems != null) ? _topSiloItems : new SODictionary<int>(); }
    }

    public List<string> TopCombinedInventoryItems
    {
        get { return (!_isCalculatingInventoryState && _topCombinedInventoryItems != null) ? _topCombinedInventoryItems : new List<string>(); }
    }

    #endregion

    #region Engagement Respective Properties

    public double AvgMillActionsPerDay { get; private set; }

    public double AvgCropActionsPerDay { get; private set; }

    public double AvgCraftActionsPerDay { get; private set; }

    public double AvgXpGainedPerDay { get; private set; }

    public double AvgCoinGainedPerDay { get; private set; }

    public double AvgClearingPartsGainedPerDay { get; private set; }

    public double AvgBoathousePartsGainedPerDay { get; private set; }

    public double AvgSiloPartsGainedPerDay { get; private set; }

    public double AvgGemGainedPerDay { get; private set; }

    #endregion

    #region General State

    public bool IsComplete
    {
        get { return !(_isCalculatingOrderboardState || _isCalculatingWholesalerState || _isCalculatingQuestState || _isCalculatingInventoryState || _isCalculatingEngagementState); }
    }

    #endregion

    #endregion

    #region Methods

    /// <summary>
    /// The calls are synchronous and sequential, so after it returns, every section reflects the
    /// managers at that moment unless a step threw.
    /// </summary>
    public void TakeSnapshot()
    {
        GatherOrderboardState();
        GatherWholesalerState();
        GatherQuestState();
        GatherInventoryState();
        GatherEngagementState();
    }

    #endregion

    #endregion

    #region Stats Gather Methods

    private void GatherOrderboardState()
    {
        _isCalculatingOrderboardState = true;

        // Only this board's orders feed the orderboard statistics.
        List<Order> CurrentOrderList = OrderboardManager.Instance.GetOrders("Default_Orderboard_01");
        // Caches each order's missing-item dictionary once, so the sort comparers below don't
        // recompute it on every comparison; because it is keyed by Order, the same instance listed
        // twice would make Add throw.
        Dictionary<Order, Dictionary<string, int>> missingCostsForOrders = new Dictionary<Order, Dictionary<string, int>>();

        _currentOrderItems = new Dictionary<string, int>();
        for (int i = 0; i < CurrentOrderList.Count; i++)
        {
            Order order = CurrentOrderList[i];
            for (int j = 0; j < order.Tasks.Count; j++)
            {
                OrderTask task = order.Tasks[j];
                // Two orders asking for 3 and 2 of the same item give an entry of 5.
                if (!_currentOrderItems.ContainsKey(task.ItemId))
                {
                    _currentOrderItems[task.ItemId] = task.Quantity;
                }
                else
                {
                    _currentOrderItems[task.ItemId] += task.Quantity;
                }
            }
            missingCostsForOrders.Add(order, order.GetTaskMissingItemsDictionary());
        }

        _currentOrderItemInventoryAmounts = new Dictionary<string, int>();
        _currentOrderItemDeficits = new Dictionary<string, int>();
        foreach (var kvp in _currentOrderItems)
        {
            // Example: if orders need 5 of an item and inventory holds 3, the amount entry is 3
            // and the deficit entry is 2; with 7 in stock, only the amount entry is written.
            var inventoryCount = InventoryHelper.Currency.GetCount(kvp.Key);
            _currentOrderItemInventoryAmounts.Add(kvp.Key, inventoryCount);
            if (inventoryCount < kvp.Value)
            {
                _currentOrderItemDeficits.Add(kvp.Key, kvp.Value - inventoryCount);
            }
        }

        _ordersSortedByNumItemsRemaining = new List<Order>(CurrentOrderList);
        // Fewest distinct missing items first; an order with nothing missing has a count of 0 and
        // sorts to the front.
        _ordersSortedByNumItemsRemaining.Sort((Order a, Order b) => {
            var aDict = missingCostsForOrders[a];
            var bDict = missingCostsForOrders[b];
            return aDict.Count.CompareTo(bDict.Count);
        });

        _ordersSortedByNumItemAmountsRemaining = new List<Order>(CurrentOrderList);
        // Ranks orders by the summed values of their missing dictionaries: missing {x:2, y:1} sums
        // to 3 and sorts after missing {z:2}, even though it has more distinct items.
        _ordersSortedByNumItemAmountsRemaining.Sort((Order a, Order b) => {
            var aDict = missingCostsForOrders[a];
            var aSum = 0;
            foreach (var val in aDict.Values)
            {
                aSum += val;
            }
            var bDict = missingCostsForOrders[b];
            var bSum = 0;
            foreach (var val in bDict.Values)
            {
                bSum += val;
            }
            return aSum.CompareTo(bSum);
        });

        _ordersSortedByCoinRewardAmount = new List<Order>(CurrentOrderList);
        // Lowest coin reward first; the XP list below uses the same ascending order on XpAmt.
        _ordersSortedByCoinRewardAmount.Sort((Order a, Order b) => {
            return a.CoinAmt.CompareTo(b.CoinAmt);
        });

        _ordersSortedByXPRewardAmount = new List<Order>(CurrentOrderList);
        _ordersSortedByXPRewardAmount.Sort((Order a, Order b) => {
            return a.XpAmt.CompareTo(b.XpAmt);
        });

        _isCalculatingOrderboardState = false;
    }

    private void GatherWholesalerState()
    {
        _isCalculatingWholesalerState = true;

        var boardId = "One_Eyed_Jack_Wholesaler";

        // When the board is locked, nothing here is written, so the deficit, time-left and
        // time-to-create values from the previous snapshot remain.
        if (OrderboardManager.Instance.IsUnlocked(boardId))
        {
            var OJOrders = OrderboardManager.Instance.GetOrders(boardId);

            _currentWholesalerItemDeficit = new Dictionary<string, int>();
            for (int i = 0; i < OJOrders.Count; i++)
            {
                Order order = OJOrders[i];
                foreach (var kvp in order.GetTaskMissingItemsDictionary())
                {
                    if (!_currentWholesalerItemDeficit.ContainsKey(kvp.Key))
                    {
                        _currentWholesalerItemDeficit[kvp.Key] = kvp.Value;
                    }
                    else
                    {
                        _currentWholesalerItemDeficit[kvp.Key] += kvp.Value;
                    }
                }
            }

            // Reset before summing so that repeated snapshots don't accumulate; for example, a
            // deficit of 3 for an item whose creationTimeFromScratchSeconds is 60 adds 180.
            WholesalerTimeToCreateRemainingItems = 0;
            foreach (var kvp in _currentWholesalerItemDeficit)
            {
                var data = PelneVexDatabase.GetDataByTypeAndId<ProtoInventoryItem>(kvp.Key);
                WholesalerTimeToCreateRemainingItems += data.creationTimeFromScratchSeconds * kvp.Value;
            }

            WholesalerTimeLeft = (int)SVTime.SecondsUntil(OrderboardManager.Instance.GetExpirationTimestampForWholesale(boardId));
        }

        _isCalculatingWholesalerState = false;
    }

    private void GatherQuestState()
    {
        _isCalculatingQuestState = true;

        var questList = SVQuestManager.Instance.GetVisibleQuests();
        // Stores the manager's list reference directly; the sorted quest list built below is a
        // separate copy.
        _currentQuestList = questList;

        // With no visible quests, the task lists and the sorted quest list are reset to empty.
        if (questList.Count > 0)
        {
            _currentIncompleteQuestTasks = new List<ProtoQuestTask>();
            var incompleteTaskActionCounts = new Dictionary<ProtoQuest, int>();
            foreach (var quest in questList)
            {
                var numIncompleteActions = 0;
                foreach (var task in quest.tasks)
                {
                    // Only tasks short of their amount count: a task at progress 4 of 10 adds 6
                    // actions and is collected, while a finished task adds nothing.
                    if (task.runtimeProgress < task.amount)
                    {
                        numIncompleteActions += task.amount - task.runtimeProgress;
                        _currentIncompleteQuestTasks.Add(task);
                    }
                }
                // Add throws if the same quest object appears twice in the visible list.
                incompleteTaskActionCounts.Add(quest, numIncompleteActions);
            }
            _questsSortedByNumIncompleteTaskActions = new List<ProtoQuest>(questList);
            // Ascending order, so quests closest to done come first; a quest whose tasks are all
            // finished has a count of 0.
            _questsSortedByNumIncompleteTaskActions.Sort((ProtoQuest a, ProtoQuest b) => { return incompleteTaskActionCounts[a].CompareTo(incompleteTaskActionCounts[b]); });
            _tasksSortedByNumIncompleteActions = new List<ProtoQuestTask>(_currentIncompleteQuestTasks);
            // Tasks with the fewest remaining actions come first; the key is the amount minus the
            // progress, clamped at zero.
            _tasksSortedByNumIncompleteActions.Sort((ProtoQuestTask a, ProtoQuestTask b) => { return Mathf.Max(a.amount - a.runtimeProgress, 0).CompareTo(Mathf.Max(b.amount - b.runtimeProgress, 0)); });
        }
        else
        {
            _currentIncompleteQuestTasks = new List<ProtoQuestTask>();
            _questsSortedByNumIncompleteTaskActions = new List<ProtoQuest>();
            _tasksSortedByNumIncompleteActions = new List<ProtoQuestTask>();
        }

        _isCalculatingQuestState = false;
    }

    private void GatherInventoryState()
    {
        _isCalculatingInventoryState = true;

        var barnItems = new List<KeyValuePair<string, int>>();
        var siloItems = new List<KeyValuePair<string, int>>();

        // Items without database data, or flagged for neither store, are left out; an item flagged
        // for both goes only to the barn because the barn check comes first.
        foreach (var kvp in InventoryHelper.Currency.GetInventoryList())
        {
            var data = PelneVexDatabase.GetDataByTypeAndId<ProtoInventoryItem>(kvp.Key);
            if (data != null)
            {
                if (data.showInBarn)
                {
                    barnItems.Add(kvp);
                }
                else if (data.showInSilo)
                {
                    siloItems.Add(kvp);
                }
            }
        }

        // Descending by count, since b is compared to a, so index 0 holds the most plentiful item.
        barnItems.Sort((KeyValuePair<string, int> a, KeyValuePair<string, int> b) => { return b.Value.CompareTo(a.Value); });
        siloItems.Sort((KeyValuePair<string, int> a, KeyValuePair<string, int> b) => { return b.Value.CompareTo(a.Value); });

        int barnItemCount = barnItems.Count;
        int siloItemCount = siloItems.Count;

        _topBarnItems = new SODictionary<int>();
        _topSiloItems = new SODictionary<int>();
        if (barnItemCount > 0)
        {
            // Mathf.Min keeps GetRange inside the list when fewer than NUM_INVENTORY_TO_COUNT
            // items exist.
            foreach (var kvp in barnItems.GetRange(0, Mathf.Min(barnItemCount, NUM_INVENTORY_TO_COUNT)))
            {
                _topBarnItems.Add(kvp.Key, kvp.Value);
            }
        }
        if (siloItemCount > 0)
        {
            foreach (var kvp in siloItems.GetRange(0, Mathf.Min(siloItemCount, NUM_INVENTORY_TO_COUNT)))
            {
                _topSiloItems.Add(kvp.Key, kvp.Value);
            }
        }

        // The capacity is only a preallocation; the loop below enforces the limit.
        _topCombinedInventoryItems = new List<string>(NUM_INVENTORY_TO_COUNT);
        int i = 0, j = 0;
        // Merges the two descending lists as in a merge-sort step, stopping at
        // NUM_INVENTORY_TO_COUNT total picks or when both lists run out; for example, barn [a:9,
        // b:4] and silo [c:6] give a, c, b.
        while ((i < barnItemCount || j < siloItemCount) && (i + j) < NUM_INVENTORY_TO_COUNT)
        {
            // Takes the barn item when the silo list is exhausted or the barn count is at least
            // the silo count, so ties go to the barn.
            if (j >= siloItemCount || (i < barnItemCount && barnItems[i].Value >= siloItems[j].Value))
            {
                _topCombinedInventoryItems.Add(barnItems[i].Key);
                i++;
            }
            else if (i >= barnItemCount || (j < siloItemCount && barnItems[i].Value <= siloItems[j].Value))
            {
                _topCombinedInventoryItems.Add(siloItems[j].Key);
                j++;
            }
            else
            {
                break;
            }
        }

        _isCalculatingInventoryState = false;
    }

    private void GatherEngagementState()
    {
        _isCalculatingEngagementState = true;

        // With no tracker instance, the averages keep their earlier values, which are 0 on a new
        // snapshot.
        if (EngagementTracker.Instance != null)
        {
            var tracker = EngagementTracker.Instance;

            // Each average is the tracker's CurrentAverage at the moment of the snapshot.
            AvgMillActionsPerDay = tracker.MillActionsPerDay.CurrentAverage;
            AvgCropActionsPerDay = tracker.CropActionsPerDay.CurrentAverage;
            AvgCraftActionsPerDay = tracker.CraftActionsPerDay.CurrentAverage;
            AvgCoinGainedPerDay = tracker.CoinGainedPerDay.CurrentAverage;
            AvgXpGainedPerDay = tracker.XpGainedPerDay.CurrentAverage;
            AvgGemGainedPerDay = tracker.GemGainedPerDay.CurrentAverage;
            AvgClearingPartsGainedPerDay = tracker.ClearingPartsGainedPerDay.CurrentAverage;
            AvgSiloPartsGainedPerDay = tracker.SiloPartsGainedPerDay.CurrentAverage;
            AvgBoathousePartsGainedPerDay = tracker.BoathousePartsGainedPerDay.CurrentAverage;
        }

        _isCalculatingEngagementState = false;
    }

    #endregion
}
