/*
 * Turns prize boxes into their contents whenever currency gains a prize-box item: each box rolls
 * its loot tables and decks, the prizes are granted, and the boxes are taken back out of the
 * inventory. Gains that arrive before the game has loaded are held and replayed from Update. The
 * prizes that are not boxes themselves wait in a shared queue until a dialog is shown through the
 * special-event queue, or directly when there is no special-event manager. The dialog callback
 * then drains that queue, so later grants join the pending dialog. Static helpers roll prizes
 * either summed per item or as separate draws, and a small class saves and restores one loot
 * entry.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One opened box: the box item, the icon and prefab its dialog shows, and the prizes rolled for
/// it.
/// </summary>
public class PrizeBoxPrize
{
    public ProtoInventoryItem item;
    public string icon;
    public string prefab;
    public Dictionary<string, int> prizes;
    public PrizeBoxPrize(ProtoInventoryItem item, string icon, string prefab, Dictionary<string, int> prizes)
    {
        this.item = item;
        this.icon = icon;
        this.prefab = prefab;
        this.prizes = prizes;
    }
}

public class PrizeBoxManager : MonoBehaviour
{
    private bool _gameDidLoad;
    /// <summary>
    /// Each grant adds one list of its non-box prizes; the dialog callback empties the whole queue
    /// into a single list.
    /// </summary>
    private Queue<List<KeyValuePair<string, int>>> _allPrizes;
    private SVSpecialEventManager _specialEventManager;
    /// <summary>
    /// The last prize-box gain seen before the game loaded; a second gain before load replaces the
    /// first.
    /// </summary>
    private string _delayedItem;
    private int _delayedDelta;
    /// <summary>
    /// True from the moment a dialog is requested until its callback runs; while set, grants only
    /// add to _allPrizes.
    /// </summary>
    private bool hasQueued;
    /// <summary>
    /// True only while prizes are being granted to the inventory, so code reached from those
    /// inventory calls can tell.
    /// </summary>
    private static bool _isGranting;
    public static bool IsGranting {get{return _isGranting;}}
    private PrizeBoxDialog _lastPrizeBoxDialog;

    private int uniqueId = 0;
    /// <summary>
    /// Counter-based ids, "1", "2" and so on, keeping special-event names apart.
    /// </summary>
    public string UniqueId()
    {
        uniqueId++;
        return uniqueId.ToString();
    }

    /// <summary>
    /// Subscribes first so that gains arriving from now on are caught, and registers the expression
    /// function.
    /// </summary>
    public void Awake()
    {
        TormeVexNotifications.ResourceChanged += OnResourceChanged;
        TormeVexNotifications.GameDidLoad += OnGameDidLoad;
        _allPrizes = new Queue<List<KeyValuePair<string, int>>>();
        hasQueued = false;
        _specialEventManager = SVSpecialEventManager.Instance;
        ProtoExpressionInit();
    }

    public void OnDestroy()
    {
        TormeVexNotifications.ResourceChanged -= OnResourceChanged;
        TormeVexNotifications.GameDidLoad -= OnGameDidLoad;
    }

    private void OnGameDidLoad() {
        _gameDidLoad = true;
    }
    
    /// <summary>
    /// Replays a held gain once the game has loaded; the amount argument is 0, since only delta is
    /// read.
    /// </summary>
    private void Update()
    {
        if (_gameDidLoad && !string.IsNullOrEmpty(_delayedItem))
        {
            OnResourceChanged("currency", _delayedItem, 0, _delayedDelta);
            _delayedItem = null;
        }
    }
    
    /// <summary>
    /// Handles currency gains of prize-box items; other inventories, losses and zero changes return
    /// at once.
    /// </summary>
    private void OnResourceChanged(string inventoryName, string itemName, int amount, int delta, bool updateHud = true)
    {
        if (inventoryName != "currency" || delta <= 0)
            return;
        
        ProtoInventoryItem boxItem = PelneVexDatabase.GetDataByTypeAndId<ProtoInventoryItem>(itemName);
        
        if (boxItem == null || !boxItem.IsPrizeBox())
            return;

        // Before load only the name and delta are kept, and nothing is rolled or granted yet.
        if (!_gameDidLoad) {
            _delayedItem = itemName;
            _delayedDelta = delta;
            return;
        }

        // Boxes from this grant only, used for the dialog's count and its icon and prefab.
        Queue<PrizeBoxPrize> prizeBoxes = new Queue<PrizeBoxPrize>();
        var subItems = new List<KeyValuePair<string, int>>();
        
        // A delta of 3 rolls the box three times, granting each roll's prizes in turn.
        _isGranting = true;
        for (var i = 0; i < delta; i++)
        {
            Dictionary<string, int> prizes = PrizeBoxUtilities.GetStackedNextPrizes(boxItem);
            
            // Add the item the player will receive from the dialog
            prizeBoxes.Enqueue(new PrizeBoxPrize(boxItem, GetLootTableIcon(boxItem), GetLootTablePrefab(boxItem), prizes));
            
            foreach (var itemAndQuantity in prizes)
            {
                var subItemData =PelneVexDatabase.GetDataByTypeAndId<ProtoInventoryItem>(itemAndQuantity.Key);
                // A prize that is itself a prize box is still granted but left out of the dialog
                // list.
                var subItemIsBox = subItemData != null && subItemData.IsPrizeBox();
                if (!subItemIsBox)
                    subItems.Add(itemAndQuantity);

                // The toaster is off only for the single add, so these grants show no toaster.
                FarmStorageManager.Instance.ToasterEnabled = false;
                InventoryHelper.Currency.Add(itemAndQuantity.Key, itemAndQuantity.Value, "Prize Box Award");
                FarmStorageManager.Instance.ToasterEnabled = true;
                
                StatManager.Instance.TrackCount("game_actions", string.Empty, "mystery_box", itemAndQuantity.Key, itemAndQuantity.Value);
            }
        }
        // The boxes are opened into their prizes, so they leave the inventory.
        InventoryHelper.Currency.Remove(itemName, delta, "Prize Box Opened");
        _isGranting = false;
        
        // Queued even when a dialog is already pending, whose callback will pick it up.
        _allPrizes.Enqueue(subItems);
        
        // Only one dialog request is in flight; when no prefab or prize-box data is found the flag
        // is reset so the next grant tries again.
        if (!hasQueued)
        {
            hasQueued = true;

            ProtoPrizeBox protoPrizeBox = PelneVexDatabase.GetDataByTypeAndId<ProtoPrizeBox>(boxItem.prizeBoxId);
            if (protoPrizeBox != null)
            {
                var dialog = SVUIManager.Instance.GetCustomDialogPrefab(protoPrizeBox.prizeBoxDialogPrefab);
                if (dialog != null)
                    OpenDialog(prizeBoxes, dialog);
                else
                    hasQueued = false;
            }
            else
                hasQueued = false;
        }
    }

    private void OpenDialog(Queue<PrizeBoxPrize> prizeBoxes, SVDialog dialog = null)
    {
        bool mergeIntoOpenDialog = false;
        if (_lastPrizeBoxDialog != null && !_lastPrizeBoxDialog.isRevealing && mergeIntoOpenDialog)
        {
            var x = new List<KeyValuePair<string, int>>();
            while (_allPrizes.Count > 0)
            {
                List<KeyValuePair<string, int>> oneBox = _allPrizes.Dequeue();
                x.AddRange(oneBox);
            }
            _lastPrizeBoxDialog.AddAdditionalPrizes(x);
            
            hasQueued = false;
            return;
        }

        // Without the special-event manager the dialog is queued at once under no event id.
        if (_specialEventManager == null)
        {
            OpenDialogNow(prizeBoxes, null, dialog);
            return;
        }

        // The dialog is wrapped in a uniquely named special event and the queue is pumped right
        // away.
        var specialEventId = "PrizeBoxDialog" + UniqueId();
        _specialEventManager.Add(specialEventId, SVSpecialEventPriority.EVENT_MANAGER, 2, null, () => OpenDialogNow(prizeBoxes, specialEventId, dialog));
        _specialEventManager.PumpQueueNow();
    }

    /// <summary>
    /// Queues the dialog and fills it in the callback; without a prefab it falls back to the
    /// PrizeBoxDialog prefab, and if that is missing too it does nothing.
    /// </summary>
    private void OpenDialogNow(Queue<PrizeBoxPrize> prizeBoxes, string dialogId = null, SVDialog dialogPrefab = null)
    {
        if (dialogPrefab == null)
            dialogPrefab = SVUIManager.Instance.GetCustomDialogPrefab<PrizeBoxDialog>();

        if (dialogPrefab == null)
            return;

        SVUIManager.Instance.QueueDialog(dialogPrefab, (obj, data) =>
        {
            // Cleared before the checks, so a destroyed manager or an empty queue still lets the
            // next grant open a dialog.
            hasQueued = false;
            // Unity's overloaded comparison is true here once this manager has been destroyed.
            if (this == null)
                return;
            
            if (obj == null || prizeBoxes == null || prizeBoxes.Count <= 0)
                return;

            var dialog = obj.GetComponent<PrizeBoxDialog>();
            // A box whose dialog is a rewards dialog (the social boosts' bottle) hands it the rewards.
            IRewardsDialog rewardsDialog = obj.GetComponent<IRewardsDialog>();
            // A rewards dialog takes everything waiting in _allPrizes together with the first
            // box's icon and prefab.
            if (dialog == null && rewardsDialog != null)
            {
                List<KeyValuePair<string, int>> rewards = new List<KeyValuePair<string, int>>();
                while (_allPrizes.Count > 0)
                {
                    rewards.AddRange(_allPrizes.Dequeue());
                }
                PrizeBoxPrize prize = prizeBoxes.Peek();
                rewardsDialog.SetRewards(prize.icon, prize.prefab, rewards);
            }
            // The dialog shows the number of boxes in this grant, the first box's look, and every
            // prize queued up to now.
            if (dialog != null)
            {
                PrizeBoxPrize prize = prizeBoxes.Peek();
                if (prize != null)
                {            
                    List<KeyValuePair<string, int>> subItems = new List<KeyValuePair<string, int>>(0);

                    while (_allPrizes.Count > 0)
                    {
                        List<KeyValuePair<string, int>> oneBox = _allPrizes.Dequeue();
                        subItems.AddRange(oneBox);
                    }
                    dialog.Setup(prizeBoxes.Count, prize.icon, prize.prefab, subItems);
                }
                
                // Set only for dialogs opened through the special-event queue.
                if (!string.IsNullOrEmpty(dialogId))
                    dialog.specificEventId = dialogId;
            }
            // Null when the shown object was a rewards dialog and not a PrizeBoxDialog.
            _lastPrizeBoxDialog = dialog;
        });
    }

    /// <summary>
    /// The icon comes from the first loot or deck id alone, and only when that data is a loot
    /// table; any other case gives null.
    /// </summary>
    public string GetLootTableIcon(ProtoInventoryItem item)
    {

        ProtoPrizeBox protoPrizeBox = PelneVexDatabase.GetDataByTypeAndId<ProtoPrizeBox>(item.prizeBoxId);
        if (protoPrizeBox == null)
            return null;

        if (protoPrizeBox.lootOrDeckIds == null || protoPrizeBox.lootOrDeckIds.Length < 1)
            return null;

        string recipeId = protoPrizeBox.lootOrDeckIds[0];
        if (String.IsNullOrEmpty( recipeId ) )
            return null;

        ProtoData data = PelneVexDatabase.GetDataByID(recipeId);
        if (data == null)
            return null;

        if (data is IProtoLootTable)
            return (data as IProtoLootTable).icon;

        return null;
    }
    
    /// <summary>
    /// Returns null both for a missing box and for one with an empty prefab.
    /// </summary>
    public string GetLootTablePrefab(ProtoInventoryItem item)
    {
        ProtoPrizeBox protoPrizeBox = PelneVexDatabase.GetDataByTypeAndId<ProtoPrizeBox>(item.prizeBoxId);
        if (protoPrizeBox == null || string.IsNullOrEmpty(protoPrizeBox.prizeBoxPrefab))
            return null;

        return protoPrizeBox.prizeBoxPrefab;
    }

    /// <summary>
    /// Registers the expression function; Awake calls it as well.
    /// </summary>
    [ProtoExpressionMethodTableSetup]
    static void ProtoExpressionInit()
    {
        ProtoExpression.RegisterFunction("isPrizeBoxDialogOpen", null, isPrizeBoxDialogOpen);
    }
    
    /// <summary>
    /// True when any open dialog carries a PrizeBoxDialog component.
    /// </summary>
    public static bool isPrizeBoxDialogOpen()
    {
        var dialogs = SVUIManager.Instance.GetOpenDialogs();
        foreach (var dialog in dialogs)
        {
            PrizeBoxDialog prizeBoxDialog = dialog.GetComponent<PrizeBoxDialog>();
            if (prizeBoxDialog != null)
            {
                return true;
            }
            
        }

        return false;
    }
    
    /// <summary>
    /// Expression wrapper: checks the argument count, then returns the result boxed as an object.
    /// </summary>
    public static object isPrizeBoxDialogOpen(ProtoExpressionEvalContext evalContext, object[] args)
    {
        ProtoExpression.CheckArgCount("isPrizeBoxDialogOpen", args);
        return isPrizeBoxDialogOpen();
    }
}

public static class PrizeBoxUtilities
{
    /// <summary>
    /// IsPrizeBox and IsPrizeBoxV2 are exclusive: both need a prize box id, and the V2 flag picks
    /// which one is true.
    /// </summary>
    public static bool IsPrizeBox(this ProtoInventoryItem item)
    {
        if(item == null) return false;
        
        return !string.IsNullOrEmpty(item.prizeBoxId) && !item.usePrizeBoxV2;
    }

    public static bool IsPrizeBoxV2(this ProtoInventoryItem item)
    {
        if (item == null)
            return false;
        
        return !string.IsNullOrEmpty(item.prizeBoxId) && item.usePrizeBoxV2;
    }

    /// <summary>
    /// Items with no prize box id give an empty list without a database lookup.
    /// </summary>
    public static List<KeyValuePair<string, int>> GetNonStackedNextPrizes(ProtoInventoryItem item)
    {
        if (string.IsNullOrEmpty(item.prizeBoxId))
            return new List<KeyValuePair<string, int>>();

        ProtoPrizeBox protoPrizeBox = PelneVexDatabase.GetDataByID(item.prizeBoxId) as ProtoPrizeBox;
        return GetNonStackedNextPrizes(protoPrizeBox);
    }
    
    public static Dictionary<string, int> GetStackedNextPrizes(ProtoInventoryItem item)
    {
        if (string.IsNullOrEmpty(item.prizeBoxId))
            return new Dictionary<string, int>();

        ProtoPrizeBox protoPrizeBox = PelneVexDatabase.GetDataByID(item.prizeBoxId) as ProtoPrizeBox;
        return GetStackedNextPrizes(protoPrizeBox);
    }

    /// <summary>
    /// Rolls each loot or deck entry once and sums the amounts per item; lootOrDeckAmounts isn't
    /// read here.
    /// </summary>
    public static Dictionary<string, int> GetStackedNextPrizes(ProtoPrizeBox protoPrizeBox)
    {
        Dictionary<string, int> subItems = new Dictionary<string, int>();
        
        if (protoPrizeBox == null || protoPrizeBox.lootOrDeckIds == null)
            return subItems;

        foreach (string lootTableId in protoPrizeBox.lootOrDeckIds)
        {
            ProtoData data = PelneVexDatabase.GetDataByID(lootTableId);
            if (data == null)
                continue;

            if (data is ProtoLootTable)
            {
                // A loot table's roll is merged into the running totals through AddWith.
                subItems.AddWith(LootTableManager.Instance.RollDoobers(lootTableId));
            }
            else if (data is ProtoDeckOfCards && DecksOfCardsManager.Instance != null)
            {
                // A deck adds one card to the totals. If two decks each give "coin", 5 and 3, the
                // result holds 8 coins.
                ProtoRandomCard protoRandomCard = DecksOfCardsManager.Instance.GetNextRoll(lootTableId);
                if (protoRandomCard != null)
                {
                    int existing;
                    subItems.TryGetValue(protoRandomCard.item, out existing);
                    // TryGetValue leaves existing at 0 for a new item, so a first card is stored
                    // as its own amount.
                    subItems[protoRandomCard.item] = existing + protoRandomCard.amount;
                }
            }
        }
        return subItems;
    }
    
    /// <summary>
    /// Keeps each roll as its own pair, in order and with repeats; lootOrDeckAmounts must be at
    /// least as long as lootOrDeckIds.
    /// </summary>
    public static List<KeyValuePair<string, int>> GetNonStackedNextPrizes(ProtoPrizeBox protoPrizeBox)
    {
        List<KeyValuePair<string, int>> arr = new List<KeyValuePair<string, int>>();
        
        if (protoPrizeBox == null || protoPrizeBox.lootOrDeckIds == null)
            return arr;

        for (int i = 0; i < protoPrizeBox.lootOrDeckIds.Length; i++)
        {
            // For a loot table the amount is the number of rolls, so 0 or less rolls nothing.
            int amount = protoPrizeBox.lootOrDeckAmounts[i];
            string lootTableId = protoPrizeBox.lootOrDeckIds[i];
            
            ProtoData data = PelneVexDatabase.GetDataByID(lootTableId);
            if (data == null)
                continue;

            if (data is ProtoLootTable)
            {
                // Walk through lootTables n times based on Amounts rolling each time
                for (int j = 0; j < amount; j++)
                {

                    Dictionary<string, int> rolledDoobers = LootTableManager.Instance.RollDoobers(lootTableId); 
                    arr.AddRange(rolledDoobers);
                }
            }
            else if (data is ProtoDeckOfCards && DecksOfCardsManager.Instance != null)
            {
                // A deck with amount 0 or less still draws one card; amount 2 draws two.
                if (amount <= 0) {
                    ProtoRandomCard protoRandomCard = DecksOfCardsManager.Instance.GetNextRoll(lootTableId);
                    if (protoRandomCard != null)
                        arr.Add(new KeyValuePair<string, int>(protoRandomCard.item, protoRandomCard.amount));
                } else {
                    for (int j = 0; j < amount; j++)
                    {
                        ProtoRandomCard protoRandomCard = DecksOfCardsManager.Instance.GetNextRoll(lootTableId);
                        if (protoRandomCard != null)
                            arr.Add(new KeyValuePair<string, int>(protoRandomCard.item, protoRandomCard.amount));
                    }
                }
            }
        }
        return arr;
    }


    /// <summary>
    /// Same walk as GetNonStackedNextPrizes, but through PeekDoobers and PeekNextRoll, passing each
    /// draw's 1-based position.
    /// </summary>
    public static List<KeyValuePair<string, int>> PeekNonStackedNextPrizes(ProtoPrizeBox protoPrizeBox)
    {
        List<KeyValuePair<string, int>> arr = new List<KeyValuePair<string, int>>();
        
        if (protoPrizeBox == null || protoPrizeBox.lootOrDeckIds == null)
            return arr;

        for (int i = 0; i < protoPrizeBox.lootOrDeckIds.Length; i++)
        {
            int amount = protoPrizeBox.lootOrDeckAmounts[i];
            string lootTableId = protoPrizeBox.lootOrDeckIds[i];
            
            ProtoData data = PelneVexDatabase.GetDataByID(lootTableId);
            if (data == null)
                continue;

            if (data is ProtoLootTable)
            {
                var args = new LootArgs(lootTableId);
                for (int j = 0; j < amount; j++)
                {
                    // With amount 3 the positions passed are 1, 2 and 3.
                    args.Dist = j + 1;
                    Dictionary<string, int> rolledDoobers = LootTableManager.Instance.PeekDoobers(args);
                    arr.AddRange(rolledDoobers);
                }
            }
            else if (data is ProtoDeckOfCards && DecksOfCardsManager.Instance != null)
            {
                // Unlike the rolling version, a deck with amount 0 or less adds nothing here.
                for (int j = 0; j < amount; j++)
                {
                    ProtoRandomCard protoRandomCard = DecksOfCardsManager.Instance.PeekNextRoll(lootTableId, j + 1);
                    if (protoRandomCard != null)
                        arr.Add(new KeyValuePair<string, int>(protoRandomCard.item, protoRandomCard.amount));
                }
            }
        }
        return arr;
    }
}

/// <summary>
/// One loot entry of a V2 prize box, saved as a blob with "item" and "amount" keys.
/// </summary>
public class PrizeBoxV2LootInfo
{
    public string ItemId;
    public int Amount;
    
    public PrizeBoxV2LootInfo(string item, int amount)
    {
        ItemId = item;
        Amount = amount;
    }
    
    public BlobSaveDictionary GetBlobSaveData()
    {
        return new BlobSaveDictionary()
        {
            {"item", ItemId},
            {"amount", Amount},
        };
    }
    
    /// <summary>
    /// Rebuilds an entry from its saved blob, with "coin" and 0 as the defaults for item and
    /// amount.
    /// </summary>
    public static PrizeBoxV2LootInfo RestoreFromBlob(Dictionary<string, object> blobSave)
    {
        var itemId = WellezoUtil.GetOrDefault(blobSave, "item", "coin");
        var amount = WellezoUtil.GetOrDefault(blobSave, "amount", 0);
        PrizeBoxV2LootInfo info = new PrizeBoxV2LootInfo(itemId, amount);
        return info;
    }
}
