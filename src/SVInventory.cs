/*
 * Holds one named inventory as item-id-to-count pairs, seeded from serialized lists and saved to
 * and restored from the user blob. Add and Remove do nothing in visit mode. Otherwise they change
 * counts through the virtual AddSilently and RemoveSilently, then raise TormeVexNotifications
 * resource events. Economy transactions are raised only above per-currency thresholds from the
 * LoggedCurrencies setting. Each silent change is also logged by SVInventoryTransactionLogger and
 * requests a blob save. Caps and overflow permission come from ProtoInventoryItem records.
 */
using System;

public partial class SVInventory : UnityEngine.MonoBehaviour, IUserBlobCallbacks2, IUserBlobCallbacksUniqueIdentifier
{
    const string kLogGroup = "SVInventory";

    public const string SoftCurrency = "coin";

    /// <summary>
    /// Serves as the blob UniqueIdentifier, the name SVPlayer.GetInventory matches and the
    /// inventory name in notifications.
    /// </summary>
    [UnityEngine.SerializeField] private string _name;
    /// <summary>
    /// Parallel lists in which _initialValues[i] is the starting count for _initialKeys[i]. The
    /// seeding loops index values by key position, so the values list needs at least as many
    /// entries as the keys list.
    /// </summary>
    [UnityEngine.SerializeField] private System.Collections.Generic.List<string> _initialKeys;
    [UnityEngine.SerializeField] private System.Collections.Generic.List<int> _initialValues;

    /// <summary>
    /// Parallel lists read by NeedConfirm, where only the first matching key counts.
    /// </summary>
    [UnityEngine.SerializeField] private System.Collections.Generic.List<string> _needConfirmKeys;
    [UnityEngine.SerializeField] private System.Collections.Generic.List<int> _needConfirmAmounts;

    /// <summary>
    /// RemoveSilently deletes an item whose count falls to 0 or below, and GetCount reads a missing
    /// item as 0.
    /// </summary>
    protected System.Collections.Generic.Dictionary<string, int> _inventory;

    /// <summary>
    /// Parsed on first access, then reused by every inventory.
    /// </summary>
    private static System.Collections.Generic.Dictionary<string, int> _logCurrencyThresholds;

    public string UniqueIdentifier { get { return GetName(); } }
    public System.Collections.Generic.IEnumerable<System.Collections.Generic.KeyValuePair<string, int>> Items { get { return _inventory; } }

    /// <summary>
    /// Seeding goes through AddSilently, so each starting item is logged and requests a save. A
    /// later RestoreFromBlobData clears these seeds.
    /// </summary>
    public void Awake()
    {
        // Register for all the callbacks on user Blobs
        SVGameManager.Instance.RegisterComponentForUserBlob(this, null);
        _inventory = new System.Collections.Generic.Dictionary<string, int>();
        int index = 0;
        foreach (var key in _initialKeys)
        {
            int value = _initialValues[index];
            AddSilently(key, value);
            ++index;
        }
    }

    /// <summary>
    /// Seeds like Awake but without blob registration. Missing lists become empty, which skips
    /// seeding.
    /// </summary>
    public void SetupForSimulation(string name)
    {
        _name = name;
        _inventory = new System.Collections.Generic.Dictionary<string, int>();
        if (_initialKeys == null)
        {
            _initialKeys = new System.Collections.Generic.List<string>(0);
        }
        if (_initialValues == null)
        {
            _initialValues = new System.Collections.Generic.List<int>(0);
        }
        int index = 0;
        foreach (var key in _initialKeys)
        {
            int value = _initialValues[index];
            AddSilently(key, value);
            ++index;
        }
    }

    public string GetName() { return _name; }

    public static System.Collections.Generic.Dictionary<string, int> LogCurrencyThresholds
    {
        get
        {
            if (_logCurrencyThresholds == null)
            {
                _logCurrencyThresholds = new System.Collections.Generic.Dictionary<string, int>();
                // Parse required currencies from string
                string requiredString = (string)PelneVexDatabase.GetSetting("LoggedCurrencies");
                // The setting is a semicolon-separated, lowercased list of currency or
                // currency:threshold entries. E.g. "Coin:100;gem" gives coin 100 and gem 0. An
                // unparsable threshold becomes 0, extra fields are ignored, and a repeated
                // currency keeps its last value.
                if (requiredString != null && !requiredString.Equals(string.Empty))
                {
                    // Only care 'bout lowercase combos
                    foreach (var currencyCombo in requiredString.ToLower().Split(';'))
                    {
                        if (!string.IsNullOrEmpty(currencyCombo))
                        {
                            var vals = currencyCombo.Split(':');
                            if (vals.Length >= 2)
                            {
                                int threshold = 0;
                                int.TryParse(vals[1], out threshold);
                                _logCurrencyThresholds[vals[0]] = threshold;
                            }
                            else
                            {
                                _logCurrencyThresholds[currencyCombo] = 0;
                            }
                        }
                    }
                }
            }
            return _logCurrencyThresholds;
        }
    }

    /// <summary>
    /// Names starting with BoostScroll are always logged. Otherwise the name must be listed,
    /// matched case-sensitively against the lowercased keys, and the absolute amount must reach the
    /// threshold. E.g. threshold 100 logs -150 but not 99.
    /// </summary>
    public bool ShouldLogInventoryChange(string itemName, int amount)
    {
        // ...and yeah, let's log all the boosts
        if (itemName.StartsWith("BoostScroll"))
        {
            return true;
        }
        return LogCurrencyThresholds.ContainsKey(itemName) && Math.Abs(amount) >= _logCurrencyThresholds[itemName];
    }

    /// <summary>
    /// E.g. a threshold of 50 confirms amounts of 50 and 80 but not 49; unlisted items never need
    /// confirmation.
    /// </summary>
    public bool NeedConfirm(string itemName, int amount)
    {
        for(int ii = 0; ii < _needConfirmKeys.Count; ii++)
        {
            if(_needConfirmKeys[ii] == itemName)
            {
                return _needConfirmAmounts[ii] <= amount;
            }
        }

        return false;
    }

    /// <summary>
    /// Does nothing in visit mode. Notifications fire only if the item exists after the add, so a
    /// zero or negative add to a missing item raises nothing. updateCurrencyTarget tells the HUD
    /// whether its shown amount follows the change; a silent add notifies and logs nothing, as
    /// AddSilently; an add that is not an inventoryItem is not logged as an economy transaction.
    /// </summary>
    public void Add(string itemName, int amount, string reason, bool allowMaxOverflow = false, string description = null, bool updateCurrencyTarget = true, bool silent = false, bool inventoryItem = true)
    {
        if (SVGameManager.VisitMode)
        {
            return;
        }

        // Capping happens inside, so the notification reports the requested amount even when the
        // stored count rose by less.
        AddSilently(itemName, amount, allowMaxOverflow);
        if(!silent && _inventory.ContainsKey(itemName))
        {
            TormeVexNotifications.RaiseResourceChanged(_name, itemName, _inventory[itemName], amount, updateCurrencyTarget);
            if (inventoryItem && ShouldLogInventoryChange(itemName, amount))
            {
                CommitWellezoEconomyTransaction(reason, itemName, amount, description);
            }
        }
    }

    public void Remove(string itemName, int amount, string reason, string description = null)
    {
        if (SVGameManager.VisitMode)
        {
            return;
        }
        
        try
        {
            // An exception from an overriding RemoveSilently ends the call with no notification or
            // log.
            RemoveSilently(itemName, amount);
        }
        catch (Exception)
        {
            return;
        }

        // Notifies with the remaining count, or 0 once the entry is gone, and the negated amount.
        // This also happens when RemoveSilently changed nothing, e.g. for an item not held.
        if (_inventory.ContainsKey(itemName))
        {
            TormeVexNotifications.RaiseResourceChanged(_name, itemName, _inventory[itemName], -amount);
        }
        else
        {
            TormeVexNotifications.RaiseResourceChanged(_name, itemName, 0, -amount);
        }

        // The threshold is checked on the positive amount, but the transaction records it negated.
        if (ShouldLogInventoryChange(itemName, amount))
        {
            CommitWellezoEconomyTransaction(reason, itemName, -amount, description);
        }
    }

    /// <summary>
    /// How many of the item the inventory holds; 0 for an item it never held.
    /// </summary>
    public int GetCount(string itemName)
    {
        int count;
        // A null name or an inventory not yet created also reads as 0.
        return itemName != null && _inventory != null && _inventory.TryGetValue(itemName, out count) ? count : 0;
    }

    public System.Collections.Generic.List<string> GetAllItems()
    {
        // Returns a copy of the keys, so callers such as RemoveAllExpiredItems can remove items
        // while looping.
        return new System.Collections.Generic.List<string>(_inventory.Keys);
    }

    /// <summary>
    /// A missing record, or a cap of 0 or less, means no cap and returns int.MaxValue.
    /// </summary>
    public int GetMaxValue(string itemName)
    {
        var protoData = PelneVexDatabase.GetDataByTypeAndId<ProtoInventoryItem>(itemName);
        if(protoData != null && protoData.maxInventoryCount > 0)
        {
            return protoData.maxInventoryCount;
        }
        
        return int.MaxValue;
    }

    /// <summary>
    /// False for an item with no database record.
    /// </summary>
    public bool AllowMaxOverflow(string itemName)
    {
        var protoItem = PelneVexDatabase.GetDataByTypeAndId<ProtoInventoryItem>(itemName);
        if(protoItem != null)
        {
            return protoItem.allowMaxOverflow;
        }
        return false;
    }

    public bool IsAtInventoryCap(string itemName)
    {
        return GetCount(itemName) >= GetMaxValue(itemName);
    }

    public bool IsAboveInventoryCap(string itemName)
    {
        return GetCount(itemName) > GetMaxValue(itemName);
    }

    /// <summary>
    /// Null names and negative amounts are ignored. For a held item, the amount is clamped to the
    /// room left under GetMaxValue unless both the caller and the record allow overflow. E.g. cap
    /// 100, count 90, add 25 stores 100. An item not yet held is stored in full without the cap
    /// check. The log entry carries the requested amount and is written even when no room was left.
    /// </summary>
    protected virtual void AddSilently(string itemName, int amount, bool allowMaxOverflow=false)
    {
        if (itemName == null)
        {
            return;
        }
        
        if (amount < 0)
        {
            return;
        }

        if (_inventory.ContainsKey(itemName))
        {
            if (allowMaxOverflow && AllowMaxOverflow(itemName))
            {
                _inventory[itemName] += amount;
            }
            else
            {
                int maxValue = GetMaxValue(itemName);
                int remaining = maxValue - _inventory[itemName];
                if (remaining > 0)
                {
                    _inventory[itemName] += Math.Min(amount, remaining);
                }
            }
        }
        else
        {
            _inventory.Add(itemName, amount);
        }
        
        SVInventoryTransactionLogger.Log(GetName(), InventoryTransactionType.ADD, itemName, amount);

        SVGameManager.RequestSaveUserBlob();
    }

    // Adding and Removing From inventory
    protected virtual void RemoveSilently(string itemName, int amount)
    {
        if (itemName == null)
        {
            return;
        }

        if (amount < 0)
        {
            return;
        }

        if (amount == 0)
        {
            return;
        }

        if (!_inventory.ContainsKey(itemName))
        {
            return;
        }
        
        // Removing more than is held, e.g. 10 from 7, just deletes the entry. The log records the
        // requested amount.
        int value = _inventory[itemName] - amount;

        if(value > 0)
        {
            _inventory[itemName] = value;
        }
        else
        {
            _inventory.Remove(itemName);
        }

        SVInventoryTransactionLogger.Log(GetName(), InventoryTransactionType.DEDUCT, itemName, amount);

        SVGameManager.RequestSaveUserBlob();
    }

    /// <summary>
    /// An empty list passes. Duplicate ids are checked separately, not summed.
    /// </summary>
    public bool CheckInventory(System.Collections.Generic.IEnumerable<System.Collections.Generic.KeyValuePair<string, int>> itemsList)
    {
        foreach(var kvp in itemsList)
        {
            if(GetCount(kvp.Key) < kvp.Value)
                return false;
        }
        
        return true;
    }

    /// <summary>
    /// Removes nothing unless every entry passes the check, then removes each entry through Remove
    /// with its notifications.
    /// </summary>
    public bool DeductInventory(System.Collections.Generic.IEnumerable<System.Collections.Generic.KeyValuePair<string, int>> itemsList, string reason, string itemDescription = null)
    {
        if(CheckInventory(itemsList))
        {
            foreach(var kvp in itemsList)
                Remove(kvp.Key, kvp.Value, reason, itemDescription);
            return true;
        }

        return false;
    }

    /// <summary>
    /// An entry asking for more than is held removes the held count and makes the result false.
    /// E.g. asking 10 with 4 held removes 4.
    /// </summary>
    public bool ForceDeductInventory(System.Collections.Generic.IEnumerable<System.Collections.Generic.KeyValuePair<string, int>> itemsList, string reason, string itemDescription = null)
    {
        bool deducted = true;
        foreach (var kvp in itemsList)
        {
            int itemCount = kvp.Value;
            if(GetCount(kvp.Key) < itemCount)
            {
                itemCount = GetCount(kvp.Key);
                deducted = false;
            }

            Remove(kvp.Key, itemCount, reason, itemDescription);
        }

        return deducted;
    }

    // returning internal references; treat as readonly!
    public System.Collections.Generic.Dictionary<string, int> GetInventoryList() { return _inventory; }

    // Interfaces
    public virtual BlobSaveDictionary GetBlobDataToSave()
    {
        // Copies every count into a new dictionary keyed by item id.
        BlobSaveDictionary data = new BlobSaveDictionary();
        foreach (var kvp in _inventory)
        {
            data.Add(kvp.Key, kvp.Value);
        }

        return data;
    }

    /// <summary>
    /// Replaces the whole inventory. For the inventory named currency, entries without a
    /// ProtoInventoryItem record are dropped, except the level key, unless the runtime setting
    /// disables this. A value must parse as an integer from its invariant string form. A value over
    /// the cap is clamped with a notification unless the item allows overflow. E.g. a stored 150
    /// with cap 100 becomes 100.
    /// </summary>
    public virtual void RestoreFromBlobData(System.Collections.Generic.Dictionary<string, object> membersAndValues)
    {
        _inventory.Clear();
        foreach (var kvp in membersAndValues)
        {
            //In case any inventory items are removed from database, remove them from blob to prevent player from seeing removed items' data.
            if(_name == "currency")
            {
                bool remove = SVZRuntime.GetOrDefault("SVInventoryRemoveUnknownItems", true);  //Allow project not to remove unknown currency.
                if (remove)
                {
                    var result = PelneVexDatabase.GetDataByTypeAndId<ProtoInventoryItem>(kvp.Key);
                    if (result == null && kvp.Key != "level") continue;
                }
            }
            
            int value;

            // Skip adding currency key if parsing blob value fails (i.e. the blob value is malformed)
            if (!int.TryParse(WellezoConvert.ToStringInvariant(kvp.Value), out value))
            {
                continue;
            }

            int max_value = GetMaxValue(kvp.Key);
            if (value > max_value && !AllowMaxOverflow(kvp.Key))
            {
                TormeVexNotifications.RaiseInventoryCurrencyClamped(kvp.Key, value);
                value = max_value;
            }
            _inventory.Add(kvp.Key, value);
        }

        TormeVexNotifications.RaiseInventoryLoadedFromBlob(_name);
    }
    
    private void CommitWellezoEconomyTransaction(string reason, string currency, int amount, string itemDescription=null)
    {
        // A zero amount raises nothing.
        if (amount == 0)
        {
            return;
        }
        TormeVexNotifications.RaiseInventoryCurrencyChanged(reason, currency, amount, itemDescription);
    }

    /// <summary>
    /// Scans only inventories SVPlayer has already cached. For each ProtoInventoryItem whose
    /// eventCleanupExpression evaluates true, with false as the fallback, it totals the held
    /// counts. It also removes them in full when shouldRemove is true. An item held in two
    /// inventories adds both counts. Returns empty when no player exists.
    /// </summary>
    public static System.Collections.Generic.Dictionary<ProtoInventoryItem, int> RemoveAllExpiredItems(bool shouldRemove)
    {
        var eventItems = new System.Collections.Generic.Dictionary<ProtoInventoryItem, int>();
        if (SVPlayer.Instance == null)
            return eventItems;
        System.Collections.Generic.Dictionary<string, SVInventory>.ValueCollection inventories = SVPlayer.Instance.GetInventories();
        foreach (SVInventory inventory in inventories)
        {
            if (inventory == null)
            {
                continue;
            }
            foreach (string itemId in inventory.GetAllItems())
            {
                var item = PelneVexDatabase.GetDataByTypeAndId<ProtoInventoryItem>(itemId);
                if (item == null || item.eventCleanupExpression == null)
                    continue;
                if (item.eventCleanupExpression.EvaluateOrDefault(false))
                {
                    int amount = inventory.GetCount(itemId);
                    if (shouldRemove)
                    {
                        inventory.Remove(itemId, amount, "eventCleanupExperssionTrue", item.GetItemName());
                    }
                    if (eventItems.ContainsKey(item))
                    {
                        eventItems[item] += amount;
                    }
                    else
                    {
                        eventItems.Add(item, amount);
                    }
                }
            }
        }
        return eventItems;
    }
}
