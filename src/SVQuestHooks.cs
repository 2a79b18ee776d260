/*
 * Turns game notifications into quest task progress. Awake subscribes only to QuestHooks; when
 * that fires and SVQuestManager.Instance exists, the handler caches the manager, registers an
 * inventory-count history lookup for ResourceChanged tasks, and subscribes the per-event
 * callbacks. Each callback asks the manager for tasks of its type, filters them against the
 * event's arguments, and calls AddProgress on each match. The per-event handlers use the cached
 * manager, so they are only attached once it is set. OnDestroy detaches every handler.
 */
using UnityEngine;
using System;
using System.Linq;

public class SVQuestHooks : MonoBehaviour
{
    private SVQuestManager _questManager;
    
    private void Awake()
    {
        TormeVexNotifications.QuestHooks += QuestHooksCallback;
    }

    /// <summary>
    /// If no manager instance exists yet, nothing is registered and no event callbacks are
    /// attached.
    /// </summary>
    private void QuestHooksCallback()
    {
        _questManager = SVQuestManager.Instance;
        if (_questManager == null)
            return;

        _questManager.RegisterHistoryCallback(QuestTaskType.ResourceChanged, GetResourceChangedHistory);

        TormeVexNotifications.EntityMove += EntityMoveCallback;
        TormeVexNotifications.EntityStored += EntityStoredCallback;
        TormeVexNotifications.EntityUnstored += EntityUnstoredCallback;
        TormeVexNotifications.EntitySell += EntitySellCallback;
        TormeVexNotifications.FastFinish += FastFinishCallback;
        TormeVexNotifications.QuestHelp += QuestHelpCallback;
        TormeVexNotifications.ResourceChanged += ResourceChangedCallback;
        TormeVexNotifications.UIOpenDialog += UIOpenDialogCallback;
        TormeVexNotifications.Zoom += ZoomCallback;
    }

    /// <summary>
    /// Removing a handler that was never added is a no-op for C# events, so this is fine even if
    /// QuestHooks never fired.
    /// </summary>
    private void OnDestroy()
    {
        TormeVexNotifications.QuestHooks -= QuestHooksCallback;
        TormeVexNotifications.EntityMove -= EntityMoveCallback;
        TormeVexNotifications.EntityStored -= EntityStoredCallback;
        TormeVexNotifications.EntityUnstored -= EntityUnstoredCallback;
        TormeVexNotifications.EntitySell -= EntitySellCallback;
        TormeVexNotifications.FastFinish -= FastFinishCallback;
        TormeVexNotifications.QuestHelp -= QuestHelpCallback;
        TormeVexNotifications.ResourceChanged -= ResourceChangedCallback;
        TormeVexNotifications.UIOpenDialog -= UIOpenDialogCallback;
        TormeVexNotifications.Zoom -= ZoomCallback;
    }

    /// <summary>
    /// History lookup for ResourceChanged tasks. It returns the player's current count of itemId in
    /// the named inventory, and 0 when there is no player or no such inventory.
    /// </summary>
    private int GetResourceChangedHistory(string subtype, string itemId)
    {
        // An empty subtype falls back to the "currency" inventory.
        if (string.IsNullOrEmpty(subtype))
            subtype = "currency";

        var player = SVPlayer.Instance;
        var inventory = player != null ? player.GetInventory(subtype) : null;
        return inventory != null ? inventory.GetCount(itemId) : 0;
    }

    /// <summary>
    /// An empty or null task parameter acts as a wildcard; otherwise the value must equal it
    /// exactly.
    /// </summary>
    private bool NullOrMatch(string param, string matchTo)
    {
        return string.IsNullOrEmpty(param) || matchTo == param;
    }

    private void EntityMoveCallback(string itemId)
    {
        var tasks = _questManager.GetTasksByNotificationType(QuestTaskType.EntityMove);
        foreach (var task in tasks)
        {
            if (!NullOrMatch(task.param, itemId))
            {
                continue;
            }
            
            _questManager.AddProgress(task, 1, false, false);
        }
    }

    private void EntityStoredCallback(string itemId)
    {
        var tasks = _questManager.GetTasksByNotificationType(QuestTaskType.EntityStored);
        foreach (var task in tasks)
        {
            if (!NullOrMatch(task.param, itemId))
            {
                continue;
            }
            
            _questManager.AddProgress(task, 1, false, false);
        }
    }

    private void EntityUnstoredCallback(string itemId)
    {
        var tasks = _questManager.GetTasksByNotificationType(QuestTaskType.EntityUnstored);
        foreach (var task in tasks)
        {
            if (!NullOrMatch(task.param, itemId))
            {
                continue;
            }

            _questManager.AddProgress(task, 1, false, false);
        }
    }

    private void EntitySellCallback(string itemId)
    {
        var tasks = _questManager.GetTasksByNotificationType(QuestTaskType.EntitySell);
        foreach (var task in tasks)
        {
            // Unlike the other callbacks, this uses strict equality, so a task with an empty param
            // matches only an itemId that is equal to it.
            if (task.param != itemId)
            {
                continue;
            }

            _questManager.AddProgress(task, 1, false, false);
        }
    }

    private void FastFinishCallback(string itemId, string finishCurrency)
    {
        var tasks = _questManager.GetTasksByNotificationType(QuestTaskType.FastFinish);
        foreach (var task in tasks)
        {
            if (!NullOrMatch(task.param, itemId))
            {
                continue;
            }

            // Both filters must pass: param2 matches the finishing currency, and either filter may
            // be left empty to accept any value.
            if (!NullOrMatch(task.param2, finishCurrency))
            {
                continue;
            }

            _questManager.AddProgress(task, 1, false, false);
        }
    }

    private void QuestHelpCallback(string taskId)
    {
        var tasks = _questManager.GetTasksByNotificationType(QuestTaskType.QuestHelp);
        foreach (var task in tasks)
        {
            if (!NullOrMatch(task.param, taskId))
            {
                continue;
            }

            _questManager.AddProgress(task, 1, false, false);
        }
    }

    /// <summary>
    /// Only changes to the "currency" and "eventPoints" inventories count; updateHud does not
    /// affect the result.
    /// </summary>
    private void ResourceChangedCallback(string inventoryName, string itemName, int amount, int delta, bool updateHud = true)
    {
        if (inventoryName == null || (inventoryName != "currency" && inventoryName != "eventPoints"))
            return;

        // Iterates over a ToList copy, so the loop does not enumerate the manager's collection
        // while AddProgress runs.
        var tasks = _questManager.GetTasksByNotificationType(QuestTaskType.ResourceChanged).ToList();
        for (var i = tasks.Count - 1; i >= 0; i--)
        {
            // param is a comma-separated list of item names, e.g. "gold,gems" matches either item.
            var parms = (tasks[i].param ?? string.Empty).Split(',');

			if (!parms.Contains(itemName))
			{
				continue;
			}

            // A "deduct" task counts only decreases, and any other subtype counts only increases.
            // A zero delta passes both checks and adds 0.
            if ((delta < 0 && tasks[i].subtype != "deduct") || (delta > 0 && tasks[i].subtype == "deduct"))
            {
                continue;
            }

			// Progress is the size of the change, e.g. delta -30 on a "deduct" task adds 30.
			var val = Mathf.Abs(delta);

            _questManager.AddProgress(tasks[i], val, false, false);
        }
    }

    private void UIOpenDialogCallback(string dialogId)
    {
        var tasks = _questManager.GetTasksByNotificationType(QuestTaskType.UIOpenDialog);
        foreach (var task in tasks)
        {
            if (!NullOrMatch(task.param, dialogId))
            {
                continue;
            }

            _questManager.AddProgress(task, 1, false, false);
        }
    }

    private void ZoomCallback(float scale, float minScale, float maxScale)
    {
        var tasks = _questManager.GetTasksByNotificationType(QuestTaskType.Zoom);
        foreach (var task in tasks)
        {
            // An "in" task counts only when scale is within 0.001 of minScale, e.g. minScale 0.5
            // accepts 0.5005 but skips 0.502.
            if (task.param == "in")
            {
                if (scale > minScale + 0.001f)
                    continue;
            }
            else if (task.param == "out")
            {
                // An "out" task needs scale within 0.0001 of maxScale; any other param counts
                // every zoom event.
                if (scale < maxScale - 0.0001f)
                    continue;
            }

            _questManager.AddProgress(task, 1, false, false);
        }
    }
}
