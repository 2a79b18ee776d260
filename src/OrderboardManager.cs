/*
 * Keeps the game's set of orderboards, built from proto data, and is the single place the rest of
 * the game fills, buys through, skips, rewards and queries orders. Boards are created in Start,
 * but they are initialized only once loot tables and all entities have loaded, and they are
 * validated once after save data is restored. Every premium purchase follows one pattern: check
 * the hard currency balance, confirm the spend, then remove the currency, raise an analytics event
 * and change the board. Almost every change requests a user-blob save, and the blob holds one
 * entry per unlocked board. Counting helpers are also registered as proto-expression functions, so
 * data-driven conditions can read order history.
 */
using Legacy.Wellezo.Dravalin.ZLocalization;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class OrderboardManager : MonoBehaviour, IUserBlobCallbacks2, IUserBlobCallbacksBase, IUserBlobCallbacksSimple
{
  public const string DEBUG_FILTER_NAME = "Orderboard";
  /// <summary>
  /// Wildcard value; the counting methods, the expression functions and the market-sell
  /// notifications compare against or send this same literal.
  /// </summary>
  public const string ANY_ITEM_HOOK = "ANY";
  private const string DELIVERY_STAT = "order_delivery";
  private const string SKIP_REFRESH_STAT = "skip_refresh";
  private const string TIME_EXTENSION_STAT = "active_time_extend";
  private const string ORDER_BUYTHROUGH_STAT = "order_buythrough";
  private static OrderboardManager _instance;
  /// <summary>
  /// Live boards keyed by their proto id, filled in by CreateOrderboards; every lookup by id goes
  /// through GetOrderboardInternal.
  /// </summary>
  private SODictionary<AbstractOrderboard> _orderboards = new SODictionary<AbstractOrderboard>();
  private SODictionary<ProtoOrderboard> _orderboardDataDictionary;
  /// <summary>
  /// Set by RestoreFromBlobData and cleared by Update after one validation pass, so restored orders
  /// are checked once per restore.
  /// </summary>
  private bool _needToValidateOrderboards;
  /// <summary>
  /// Set by OnLootTablesLoaded; TryInitialize needs this and AllEntitiesLoaded before boards may
  /// initialize.
  /// </summary>
  private bool _lootTablesLoaded;
  /// <summary>
  /// Guards the deferred validation in Update, so restored orders are never validated before the
  /// boards have initialized.
  /// </summary>
  private bool _areOrderboardInitialized;

  public static event OrderboardBuythroughEvent OrderBuythrough;

  /// <summary>
  /// Looks up the order before it is changed, so the event's detail string comes from the order's
  /// task items, passed with the hard currency name.
  /// </summary>
  private static void RaiseOrderBuythrough(string orderboardId, int orderIndex, int amount)
  {
    if (OrderboardManager.OrderBuythrough == null)
      return;
    Order specificOrder = OrderboardManager.Instance.GetSpecificOrder(orderboardId, orderIndex);
    OrderboardManager.OrderBuythrough(orderboardId, amount, GameProtoDatabase.GetHardCostCurrencyName(), specificOrder.GetTaskItemString());
  }

  public static event System.Action OrderboardsLoaded;

  private void RaiseOrdeboardsLoaded()
  {
    if (OrderboardManager.OrderboardsLoaded == null)
      return;
    OrderboardManager.OrderboardsLoaded();
  }

  public static event OrderboardBuythroughEvent OrderSetBuythrough;

  /// <summary>
  /// Builds one detail string for a whole-board purchase: each order's task string followed by ";".
  /// For example, orders with strings "x" and "y" give "x;y;", or "y;x;" for the board id tested
  /// below.
  /// </summary>
  private static void RaiseOrderSetBuythrough(string orderboardId, int amount)
  {
    if (OrderboardManager.OrderSetBuythrough == null)
      return;
    string items = string.Empty;
    // For this one board id, orders are listed last to first, and the reversed task string of each
    // order is used.
    if (orderboardId == "One_Eyed_Jack_Wholesaler")
    {
      // A copy is reversed, so the board's own list keeps its order.
      List<Order> orders = new List<Order>(OrderboardManager.Instance.GetOrders(orderboardId));
      orders.Reverse();
      using (List<Order>.Enumerator enumerator = orders.GetEnumerator())
      {
        while (enumerator.MoveNext())
          items = items + enumerator.Current.GetReversedTaskItemString() + ";";
      }
    }
    else
    {
      // For any other id, orders keep board order and their plain task strings.
      using (List<Order>.Enumerator enumerator = OrderboardManager.Instance.GetOrders(orderboardId).GetEnumerator())
      {
        while (enumerator.MoveNext())
          items = items + enumerator.Current.GetTaskItemString() + ";";
      }
    }
    OrderboardManager.OrderSetBuythrough(orderboardId, amount, GameProtoDatabase.GetHardCostCurrencyName(), items);
  }

  public static event OrderboardBuythroughEvent SkipBuythrough;

  /// <summary>
  /// The remaining skip time is sent as text in the event's detail slot.
  /// </summary>
  private static void RaiseSkipBuythrough(string orderboardId, int amount, int timeLeft)
  {
    if (OrderboardManager.SkipBuythrough == null)
      return;
    OrderboardManager.SkipBuythrough(orderboardId, amount, GameProtoDatabase.GetHardCostCurrencyName(), timeLeft.ToString());
  }

  public static event OrderboardBuythroughEvent TimeExtend;

  /// <summary>
  /// The granted extension length in seconds is sent as text in the event's detail slot.
  /// </summary>
  private static void RaiseTimeExtend(string orderboardId, int amount, int time)
  {
    if (OrderboardManager.TimeExtend == null)
      return;
    OrderboardManager.TimeExtend(orderboardId, amount, GameProtoDatabase.GetHardCostCurrencyName(), time.ToString());
  }

  public static event OrderboardManager.OrderboardGrantPendingRewardsSilentlyEvent GrantPendingRewardsSilentlyEvent;

  /// <summary>
  /// Handlers get the same list object the caller clears right after this returns, so they must
  /// read or copy it during the call.
  /// </summary>
  private static void RaiseGrantPendingRewardsSilently(string orderboardId, List<ItemReward> pendingRewards)
  {
    if (OrderboardManager.GrantPendingRewardsSilentlyEvent == null)
      return;
    OrderboardManager.GrantPendingRewardsSilentlyEvent(orderboardId, pendingRewards);
  }

  public static OrderboardManager Instance
  {
    get
    {
      return OrderboardManager._instance;
    }
  }

  /// <summary>
  /// Subscriptions here are mirrored by OnDestroy; any handler added here needs a matching removal
  /// there.
  /// </summary>
  public void Awake()
  {
    SVGameManager.Instance.RegisterComponentForUserBlob((IUserBlobCallbacksSimple) this, (object) null, false);
    LootTableManager.LootTablesGenerated += new System.Action(this.OnLootTablesLoaded);
    SVEntityChunkManager.LoadAddedEntitiesComplete += new System.Action(this.TryInitialize);
    AbstractOrderboard.AllOrdersUpdated += new OrderboardEvent(this.OnOrdersUpdated);
    AbstractOrderboard.OrderUpdated += new OrderboardOrderEvent(this.OnOrdersUpdated);
    BoostManager.OnBoostActivated += new Action<Boost>(this.OnBoostsChanged);
    BoostManager.OnBoostExpired += new Action<Boost>(this.OnBoostsChanged);
    SVGameManager.VisitModeChanged += new SVGameManager.VisitModeHandler(this.OnVisitModeChanged);
    // Only an exact OrderboardManager claims the static instance; a subclass instance leaves
    // Instance unchanged.
    if (this.GetType() == typeof (OrderboardManager))
      OrderboardManager._instance = this;
    // Registers the expression functions, which read through Instance; they return nothing useful
    // until an instance has been set.
    OrderboardManager.ProtoExpressionInit();
  }

  private void Start()
  {
    // Proto data must be fetched before CreateOrderboards, which iterates this dictionary.
    this._orderboardDataDictionary = PelneVexDatabase.GetSODictionaryByType<ProtoOrderboard>(true);
    this.CreateOrderboards();
  }

  private void Update()
  {
    // Every board is ticked each frame, whether or not it has been initialized.
    foreach (KeyValuePair<string, object> entry in this._orderboards)
      (entry.Value as AbstractOrderboard).UpdateOrderboard();
    // Validation waits for both a restore and initialization; if a restore comes first, the flag
    // stays set until TryInitialize has run.
    if (!this._needToValidateOrderboards || !this._areOrderboardInitialized)
      return;
    foreach (KeyValuePair<string, object> entry in this._orderboards)
      (entry.Value as AbstractOrderboard).ValidateOrders();
    this._needToValidateOrderboards = false;
  }

  private void OnDestroy()
  {
    LootTableManager.LootTablesGenerated -= new System.Action(this.OnLootTablesLoaded);
    SVEntityChunkManager.LoadAddedEntitiesComplete -= new System.Action(this.TryInitialize);
    AbstractOrderboard.AllOrdersUpdated -= new OrderboardEvent(this.OnOrdersUpdated);
    AbstractOrderboard.OrderUpdated -= new OrderboardOrderEvent(this.OnOrdersUpdated);
    BoostManager.OnBoostActivated -= new Action<Boost>(this.OnBoostsChanged);
    BoostManager.OnBoostExpired -= new Action<Boost>(this.OnBoostsChanged);
    SVGameManager.VisitModeChanged -= new SVGameManager.VisitModeHandler(this.OnVisitModeChanged);
    // Gives each board a chance to release its own resources before the singleton is dropped.
    foreach (AbstractOrderboard orderboard in this._orderboards.Values)
      orderboard.OnDestroy();
    OrderboardManager._instance = (OrderboardManager) null;
  }

  private void OnLootTablesLoaded()
  {
    this._lootTablesLoaded = true;
    // Loot tables and entity loading finish in no fixed order, so both handlers call TryInitialize
    // and only the one that finds both ready goes on.
    this.TryInitialize();
  }

  private void TryInitialize()
  {
    // Returns until loot tables have been generated and every entity chunk is loaded.
    if (!this._lootTablesLoaded || !SVEntityChunkManager.AllEntitiesLoaded)
      return;
    this._areOrderboardInitialized = true;
    foreach (AbstractOrderboard current in this._orderboards.Values)
    {
      // A save is requested for each board that reports a reactivated user, before that board is
      // initialized.
      if (current.TryReactivateUser())
        SVGameManager.RequestSaveUserBlob();
      current.Initialize();
    }
    // Listeners are told once all boards in this pass have initialized.
    this.RaiseOrdeboardsLoaded();
  }

  /// <summary>
  /// Returns null for an unknown or null id, so callers must check for null.
  /// </summary>
  public List<Order> GetOrders(string orderboardId)
  {
    AbstractOrderboard orderboardInternal = this.GetOrderboardInternal(orderboardId);
    if (orderboardInternal != null)
      return orderboardInternal.GetCurrentOrders();
    return (List<Order>) null;
  }

  /// <summary>
  /// Joins each current order's task item names with a trailing ";". An unknown board gives an
  /// empty string, not null.
  /// </summary>
  public string GetOrderItemsStatString(string orderboardId)
  {
    string empty = string.Empty;
    AbstractOrderboard orderboardInternal = this.GetOrderboardInternal(orderboardId);
    if (orderboardInternal != null)
    {
      List<Order> currentOrders = orderboardInternal.GetCurrentOrders();
      using (List<Order>.Enumerator enumerator = currentOrders.GetEnumerator())
      {
        while (enumerator.MoveNext())
          empty = empty + enumerator.Current.GetTaskItemNameString() + ";";
      }
    }
    return empty;
  }

  /// <summary>
  /// Same format as GetOrderItemsStatString, but with the orders last to first; orders A, B, C give
  /// the names of C, B, A.
  /// </summary>
  public string GetReversedOrderItemsStatString(string orderboardId)
  {
    string empty = string.Empty;
    AbstractOrderboard orderboardInternal = this.GetOrderboardInternal(orderboardId);
    if (orderboardInternal != null)
    {
      // A copy is reversed, so the board's own list keeps its order.
      List<Order> currentOrders = new List<Order>(orderboardInternal.GetCurrentOrders());
      currentOrders.Reverse();
      using (List<Order>.Enumerator enumerator = currentOrders.GetEnumerator())
      {
        while (enumerator.MoveNext())
          empty = empty + enumerator.Current.GetTaskItemNameString() + ";";
      }
    }
    return empty;
  }

  /// <summary>
  /// Joins each order's task item amounts with a trailing ";"; an unknown board gives an empty
  /// string.
  /// </summary>
  public string GetOrderAmountsStatString(string orderboardId)
  {
    string empty = string.Empty;
    AbstractOrderboard orderboardInternal = this.GetOrderboardInternal(orderboardId);
    if (orderboardInternal != null)
    {
      List<Order> currentOrders = orderboardInternal.GetCurrentOrders();
      using (List<Order>.Enumerator enumerator = currentOrders.GetEnumerator())
      {
        while (enumerator.MoveNext())
          empty = empty + enumerator.Current.GetTaskItemAmountString() + ";";
      }
    }
    return empty;
  }

  /// <summary>
  /// Returns the board's pending reward list itself, which the grant and clear methods below empty
  /// with Clear.
  /// </summary>
  public List<ItemReward> GetPendingRewards(string orderboardId)
  {
    AbstractOrderboard orderboardInternal = this.GetOrderboardInternal(orderboardId);
    if (orderboardInternal != null)
      return orderboardInternal.GetPendingRewards();
    return (List<ItemReward>) null;
  }

  /// <summary>
  /// Does nothing, and plays no sound, when there are no pending rewards or the board is unknown.
  /// </summary>
  public void GrantPendingRewards(string orderboardId, Vector3 spawnLocation, float uiOffset, string tapRewardSoundId = "")
  {
    List<ItemReward> pendingRewards = this.GetPendingRewards(orderboardId);
    if (pendingRewards == null || pendingRewards.Count <= 0)
      return;
    SVSoundManager.Instance.PlaySoundEvent(tapRewardSoundId, (GameObject) null, 0.0f, -1);
    // Each reward spawns its pickups at the same location and is passed its position in the list
    // as a float.
    for (int index = 0; index < pendingRewards.Count; ++index)
      pendingRewards[index].GrantWithDoobers(spawnLocation, uiOffset, (float) index, false);
    // The list is emptied after granting so the same rewards cannot be granted a second time, then
    // the new state is saved.
    pendingRewards.Clear();
    SVGameManager.RequestSaveUserBlob();
  }

  /// <summary>
  /// Grants without spawning pickups or playing a sound; unwrapPrizeboxes is passed through to each
  /// reward's own grant.
  /// </summary>
  public void GrantPendingRewardsSilently(string orderboardId, bool unwrapPrizeboxes = false)
  {
    List<ItemReward> pendingRewards = this.GetPendingRewards(orderboardId);
    if (pendingRewards == null || pendingRewards.Count <= 0)
      return;
    for (int index = 0; index < pendingRewards.Count; ++index)
    {
      // Each reward is logged as an economy inflow from the merchant, tagged with the board id,
      // before it is granted.
      StatManager.Instance.TrackEconomy(pendingRewards[index].Quantity, pendingRewards[index].ItemId, "inflow", "merchant", orderboardId, (Dictionary<string, string>) null, (Dictionary<string, object>) null);
      pendingRewards[index].GrantSilently(true, true, unwrapPrizeboxes);
    }
    // The event fires after granting and before Clear, so handlers still see the granted rewards.
    OrderboardManager.RaiseGrantPendingRewardsSilently(orderboardId, pendingRewards);
    pendingRewards.Clear();
    SVGameManager.RequestSaveUserBlob();
  }

  /// <summary>
  /// Discards pending rewards without granting them; a save is requested only when something was
  /// removed.
  /// </summary>
  public void ClearPendingRewards(string orderboardId)
  {
    List<ItemReward> pendingRewards = this.GetPendingRewards(orderboardId);
    if (pendingRewards == null || pendingRewards.Count <= 0)
      return;
    pendingRewards.Clear();
    SVGameManager.RequestSaveUserBlob();
  }

  /// <summary>
  /// Returns null when the board is unknown, has no order list, or the index is at or past the end.
  /// </summary>
  public Order GetSpecificOrder(string orderboardId, int index)
  {
    Order order = (Order) null;
    AbstractOrderboard orderboardInternal = this.GetOrderboardInternal(orderboardId);
    if (orderboardInternal != null)
    {
      List<Order> currentOrders = orderboardInternal.GetCurrentOrders();
      if (currentOrders != null && index < currentOrders.Count)
        order = currentOrders[index];
    }
    return order;
  }

  /// <summary>
  /// A skip refresh costs the same as a fast finish for the same seconds left.
  /// </summary>
  public int GetSkipRefreshCost(int skipTimeLeft)
  {
    return SVFastFinish.GetFastFinishCost(skipTimeLeft);
  }

  /// <summary>
  /// A save is requested whenever the board exists, even if ReplaceOrderAt returns false.
  /// </summary>
  public bool ForceReplaceOrderAt(string orderboardId, int orderIndex, Order order)
  {
    bool replaced = false;
    AbstractOrderboard orderboardInternal = this.GetOrderboardInternal(orderboardId);
    if (orderboardInternal != null)
    {
      replaced = orderboardInternal.ReplaceOrderAt(orderIndex, order);
      SVGameManager.RequestSaveUserBlob();
    }
    return replaced;
  }

  /// <summary>
  /// Fills from the player's own items; returns false for an unknown board or an index at or past
  /// the end.
  /// </summary>
  public bool FillOrder(string orderboardId, int orderIndex)
  {
    bool filled = false;
    AbstractOrderboard orderboardInternal = this.GetOrderboardInternal(orderboardId);
    if (orderboardInternal != null)
    {
      List<Order> currentOrders = orderboardInternal.GetCurrentOrders();
      if (orderIndex < currentOrders.Count)
      {
        Order order = currentOrders[orderIndex];
        Dictionary<string, int> taskCostDictionary = order.GetTaskCostDictionary();
        filled = this.FillOrderInternal(orderboardInternal, orderIndex, taskCostDictionary);
      }
    }
    return filled;
  }

  /// <summary>
  /// Deducts the required items first, then asks the board to fill the slot, and returns the
  /// board's answer.
  /// </summary>
  private bool FillOrderInternal(AbstractOrderboard orderboard, int orderIndex, Dictionary<string, int> requiredItems)
  {
    InventoryHelper.Currency.ForceDeductInventory(requiredItems, orderboard.Id, (string) null);
    bool order = orderboard.FillOrder(orderIndex);
    using (Dictionary<string, int>.Enumerator enumerator = requiredItems.GetEnumerator())
    {
      while (enumerator.MoveNext())
      {
        KeyValuePair<string, int> current = enumerator.Current;
        // One market-sell notification goes out for each required item with its quantity, tagged
        // with the board id.
        SVGameNotifications.RaiseMarketSell(current.Key, current.Value, orderboard.Id);
      }
    }
    // One extra "ANY" notification counts the whole order as one sale, so wildcard listeners see
    // one event per order.
    SVGameNotifications.RaiseMarketSell("ANY", 1, orderboard.Id);
    SVGameManager.RequestSaveUserBlob();
    return order;
  }

  /// <summary>
  /// Fills the order at once when nothing is missing; otherwise it opens a dialog whose confirm
  /// button calls BuythroughOrder for the premium cost of the missing items.
  /// </summary>
  public void TryBuythroughOrder(string orderboardId, int orderIndex, System.Action onBuythroughCallback = null, SVDialog oorPrefab = null)
  {
    SVInventory currency = InventoryHelper.Currency;
    Dictionary<string, int> requiredItems = this.GetSpecificOrder(orderboardId, orderIndex).GetTaskCostDictionary();
    Dictionary<string, int> remainingItems = InventoryHelper.GetRemainingItems(requiredItems, currency);
    if (remainingItems.Count > 0)
    {
      // The price covers only the missing items, but the full requiredItems list is passed on, so
      // the complete order cost is deducted once the purchase is confirmed.
      int buythroughAmount = InventoryHelper.GetRemainingItemsCost(requiredItems, currency, 0);
      string key = string.Empty;
      // Leaves key set to the last missing item in enumeration order; it is only used as the item
      // when exactly one item is missing.
      using (Dictionary<string, int>.KeyCollection.Enumerator enumerator = remainingItems.Keys.GetEnumerator())
      {
        while (enumerator.MoveNext())
          key = enumerator.Current;
      }
      ProtoInventoryItem dataByTypeAndId = PelneVexDatabase.GetDataByTypeAndId<ProtoInventoryItem>(key);
      // A given dialog prefab takes priority and lists every required item, whatever the number
      // missing.
      if ((UnityEngine.Object) oorPrefab != (UnityEngine.Object) null)
      {
        OutOfResourceDialog component = SVUIManager.Instance.OpenDialog(oorPrefab, -1).GetComponent<OutOfResourceDialog>();
        if ((UnityEngine.Object) component != (UnityEngine.Object) null)
        {
          string title = ZLoc.T("Dialogs", "Orderboard_OORMany_Title", (IZLocalizationParameterData) null);
          string description = ZLoc.T("Dialogs", "Orderboard_OORMany_Description", (IZLocalizationParameterData) null);
          component.Setup(title, description, requiredItems, ZLoc.T("App", "BuyEm", (IZLocalizationParameterData) null), WellezoConvert.ToStringInvariant((object) buythroughAmount), (System.Action) (() => this.BuythroughOrder(orderboardId, orderIndex, requiredItems, buythroughAmount, onBuythroughCallback)), (System.Action) null);
        }
      }
      else if (remainingItems.Count == 1)
      {
        string titleText = OutOfResourceDialog.GetTitleText(HeroItemExtensions.GetItemNameToken(dataByTypeAndId, 2));
        string defaultLocalizedMissingItemText = InventoryHelper.GetDefaultLocalizedMissingItemText(dataByTypeAndId, remainingItems[key]);
        string icon = dataByTypeAndId.icon;
        int count = remainingItems[dataByTypeAndId.id];
        OutOfResourceDialog.Open(titleText, defaultLocalizedMissingItemText, icon, WellezoConvert.ToStringInvariant((object) count), ZLoc.T("App", "BuyEm", (IZLocalizationParameterData) null), WellezoConvert.ToStringInvariant((object) buythroughAmount), (System.Action) (() => this.BuythroughOrder(orderboardId, orderIndex, requiredItems, buythroughAmount, onBuythroughCallback)), (System.Action) (() => {}));
      }
      else
      {
        // With two or more missing items and no prefab, a generic buy-through dialog shows only
        // the total price.
        string title = ZLoc.T("Dialogs", "Orderboard_OORMany_Title", (IZLocalizationParameterData) null);
        string description = ZLoc.T("Dialogs", "Orderboard_OORMany_Description", (IZLocalizationParameterData) null);
        BuyThroughDialog.Open(title, description, ZLoc.T("App", "BuyEm", (IZLocalizationParameterData) null), WellezoConvert.ToStringInvariant((object) buythroughAmount), (System.Action) (() => this.BuythroughOrder(orderboardId, orderIndex, requiredItems, buythroughAmount, onBuythroughCallback)), (System.Action) (() => {}));
      }
    }
    else
    {
      // The callback runs only when the fill succeeds.
      if (!this.FillOrder(orderboardId, orderIndex) || onBuythroughCallback == null)
        return;
      onBuythroughCallback();
    }
  }

  /// <summary>
  /// Runs when a dialog is confirmed, possibly after the board has changed, so the board and index
  /// are checked again here.
  /// </summary>
  public void BuythroughOrder(string orderboardId, int orderIndex, Dictionary<string, int> requiredItems, int buythroughAmount, System.Action onBuythroughCallback = null)
  {
    AbstractOrderboard orderboard = this.GetOrderboardInternal(orderboardId);
    if (orderboard == null)
      return;
    List<Order> currentOrders = orderboard.GetCurrentOrders();
    if (orderIndex >= currentOrders.Count)
      return;
    string hardCostCurrencyName = GameProtoDatabase.GetHardCostCurrencyName();
    SVInventory inventoryToCheck = InventoryHelper.Currency;
    // Too little hard currency raises the need-more-premium notification instead of opening the
    // confirm step.
    if (inventoryToCheck.GetCount(hardCostCurrencyName) < buythroughAmount)
      TormeVexNotifications.RaiseNeedMorePremiumCurrency(orderboardId, "order_delivery", buythroughAmount, (System.Action) null);
    else
      InventoryHelper.ConfirmCurrencyDeduction(hardCostCurrencyName, buythroughAmount, inventoryToCheck, orderboardId, (System.Action) (() =>
      {
        // Inside the confirm callback: currency is removed first, the event is raised while the
        // order is still in its slot, and only then is the order filled.
        inventoryToCheck.Remove(hardCostCurrencyName, buythroughAmount, orderboardId, "order_delivery");
        OrderboardManager.RaiseOrderBuythrough(orderboardId, orderIndex, buythroughAmount);
        this.FillOrderInternal(orderboard, orderIndex, requiredItems);
        if (onBuythroughCallback == null)
          return;
        onBuythroughCallback();
      }), (System.Action) null, false, (InventoryHelper.CreateSpendConfirmDialog) null);
  }

  /// <summary>
  /// Passes the skip to the board and saves; an unknown board does nothing.
  /// </summary>
  public void SkipOrder(string orderboardId, int orderIndex)
  {
    AbstractOrderboard orderboardInternal = this.GetOrderboardInternal(orderboardId);
    if (orderboardInternal == null)
      return;
    orderboardInternal.SkipOrder(orderIndex);
    SVGameManager.RequestSaveUserBlob();
  }

  /// <summary>
  /// Charges the fast-finish price for skipTimeLeft seconds before the board force-refreshes the
  /// skipped slot.
  /// </summary>
  public void ForceRefreshSkippedOrder(string orderboardId, int orderIndex, int skipTimeLeft, System.Action successCallback = null)
  {
    AbstractOrderboard orderboard = this.GetOrderboardInternal(orderboardId);
    if (orderboard == null)
      return;
    int cost = this.GetSkipRefreshCost(skipTimeLeft);
    string costCurrency = GameProtoDatabase.GetHardCostCurrencyName();
    SVInventory currencyInventory = InventoryHelper.Currency;
    if (currencyInventory.GetCount(costCurrency) >= cost)
      InventoryHelper.ConfirmCurrencyDeduction(costCurrency, cost, currencyInventory, orderboardId + "_skip_refresh", (System.Action) (() =>
      {
        currencyInventory.Remove(costCurrency, cost, orderboardId, "skip_refresh");
        OrderboardManager.RaiseSkipBuythrough(orderboardId, cost, skipTimeLeft);
        orderboard.ForceRefreshSkippedOrder(orderIndex);
        if (successCallback == null)
          return;
        successCallback();
      }), (System.Action) null, false, (InventoryHelper.CreateSpendConfirmDialog) null);
    else
      TormeVexNotifications.RaiseNeedMorePremiumCurrency(orderboardId, "skip_refresh", cost, (System.Action) null);
    // Requested on both branches, including when the player could not afford the cost.
    SVGameManager.RequestSaveUserBlob();
  }

  /// <summary>
  /// An unknown board counts as locked.
  /// </summary>
  public bool IsUnlocked(string orderboardId)
  {
    bool unlocked = false;
    AbstractOrderboard orderboardInternal = this.GetOrderboardInternal(orderboardId);
    if (orderboardInternal != null)
      unlocked = orderboardInternal.IsUnlocked;
    return unlocked;
  }

  /// <summary>
  /// Sums the per-board count over every board id; with the default "ANY" this is every order
  /// completed in the window.
  /// </summary>
  public int GetNumOrdersCompletedRecently(long secondsBack, string itemName = "ANY")
  {
    int completedCount = 0;
    foreach (string orderboardId in this._orderboards.Keys)
      completedCount += this.GetNumOrdersCompletedRecently(orderboardId, secondsBack, itemName);
    return completedCount;
  }

  /// <summary>
  /// With "ANY" every entry in the pruned history counts; otherwise an order counts once if any of
  /// its tasks matches the item.
  /// </summary>
  public int GetNumOrdersCompletedRecently(string orderboardId, long secondsBack, string itemName = "ANY")
  {
    int completedCount = 0;
    AbstractOrderboard orderboardInternal = this.GetOrderboardInternal(orderboardId);
    if (orderboardInternal != null)
    {
      List<KeyValuePair<long, Order>> orderHistory = orderboardInternal.GetPrunedOrderHistory(secondsBack);
      if (itemName == "ANY")
      {
        completedCount = orderHistory.Count;
      }
      else
      {
        using (List<KeyValuePair<long, Order>>.Enumerator historyEnumerator = orderHistory.GetEnumerator())
        {
          while (historyEnumerator.MoveNext())
          {
            KeyValuePair<long, Order> current = historyEnumerator.Current;
            using (List<OrderTask>.Enumerator taskEnumerator = current.Value.Tasks.GetEnumerator())
            {
              while (taskEnumerator.MoveNext())
              {
                if (taskEnumerator.Current.ItemId == itemName)
                {
                  ++completedCount;
                  // Break stops after the first match, so an order with tasks wood, wood and stone
                  // adds 1 for "wood", not 2.
                  break;
                }
              }
            }
          }
        }
      }
    }
    return completedCount;
  }

  /// <summary>
  /// Sums item quantities over every board for the given time window and item.
  /// </summary>
  public int GetNumItemsSoldRecently(long secondsBack, string itemName = "ANY")
  {
    int soldCount = 0;
    foreach (string orderboardId in this._orderboards.Keys)
      soldCount += this.GetNumItemsSoldRecently(orderboardId, secondsBack, itemName);
    return soldCount;
  }

  /// <summary>
  /// Adds task quantities instead of counting orders; an order with tasks wood×3 and stone×2 gives
  /// 5 for "ANY", 3 for "wood" and 0 for "clay".
  /// </summary>
  public int GetNumItemsSoldRecently(string orderboardId, long secondsBack, string itemName = "ANY")
  {
    int soldCount = 0;
    AbstractOrderboard orderboardInternal = this.GetOrderboardInternal(orderboardId);
    if (orderboardInternal != null)
    {
      bool anyItem = itemName == "ANY";
      List<KeyValuePair<long, Order>> prunedOrderHistory = orderboardInternal.GetPrunedOrderHistory(secondsBack);
      using (List<KeyValuePair<long, Order>>.Enumerator historyEnumerator = prunedOrderHistory.GetEnumerator())
      {
        while (historyEnumerator.MoveNext())
        {
          KeyValuePair<long, Order> current = historyEnumerator.Current;
          using (List<OrderTask>.Enumerator taskEnumerator = current.Value.Tasks.GetEnumerator())
          {
            while (taskEnumerator.MoveNext())
            {
              OrderTask task = taskEnumerator.Current;
              // Every matching task adds its quantity; with "ANY", every task of the order.
              if (anyItem || task.ItemId == itemName)
              {
                soldCount += task.Quantity;
              }
            }
          }
        }
      }
    }
    return soldCount;
  }

  /// <summary>
  /// Handles the board-wide update event by forwarding to the per-order overload with no order and
  /// index -1.
  /// </summary>
  public void OnOrdersUpdated(string orderboardId)
  {
    this.OnOrdersUpdated(orderboardId, (Order) null, -1);
  }

  /// <summary>
  /// Every order change, board-wide or single, only requests a save.
  /// </summary>
  public void OnOrdersUpdated(string orderboardId, Order order, int index)
  {
    SVGameManager.RequestSaveUserBlob();
  }

  /// <summary>
  /// Runs only when visit mode turns off; each board of the concrete Orderboard type then has its
  /// fill cooldown ended.
  /// </summary>
  public void OnVisitModeChanged(bool visit)
  {
    if (visit)
      return;
    foreach (AbstractOrderboard current in this._orderboards.Values)
    {
      if (current is Orderboard)
      {
        Orderboard orderboard = current as Orderboard;
        orderboard.EndFillCooldown();
      }
    }
  }

  /// <summary>
  /// The same boost is pushed to every current order on every board, both when it activates and
  /// when it expires.
  /// </summary>
  public void OnBoostsChanged(Boost boost)
  {
    if (this._orderboards == null)
      return;
    foreach (AbstractOrderboard current in this._orderboards.Values)
    {
      if (current != null)
      {
        List<Order> currentOrders = current.GetCurrentOrders();
        if (currentOrders != null)
        {
          using (List<Order>.Enumerator orderEnumerator = currentOrders.GetEnumerator())
          {
            while (orderEnumerator.MoveNext())
              orderEnumerator.Current.UpdateRewardBoosts(boost);
          }
        }
      }
    }
  }

  public AbstractOrderboard GetOrderboard(string orderboardId)
  {
    return this.GetOrderboardInternal(orderboardId);
  }

  /// <summary>
  /// A null id gives null without touching the dictionary; an unknown id also gives null.
  /// </summary>
  private AbstractOrderboard GetOrderboardInternal(string orderboardId)
  {
    AbstractOrderboard orderboard = (AbstractOrderboard) null;
    if (orderboardId != null)
      this._orderboards.TryGetValue(orderboardId, out orderboard);
    return orderboard;
  }

  /// <summary>
  /// Boards are keyed by proto id; protos whose creation returns null are left out, so later
  /// lookups for them return null.
  /// </summary>
  private void CreateOrderboards()
  {
    foreach (ProtoOrderboard current in this._orderboardDataDictionary.Values)
    {
      AbstractOrderboard orderboardFromProtoData = OrderboardManager.CreateOrderboardFromProtoData(current);
      if (orderboardFromProtoData != null)
        this._orderboards.Add(current.id, orderboardFromProtoData);
    }
  }

  private static AbstractOrderboard CreateOrderboardFromProtoData(ProtoOrderboard orderboardProtoData)
  {
    return AbstractOrderboard.CreateOrderboardFromData(orderboardProtoData);
  }

  /// <summary>
  /// Returns false when the board is unknown or not a wholesale board.
  /// </summary>
  public bool MarkWholesalerHelpRequestFulfilled(string orderboardId, int orderIndex)
  {
    AbstractOrderboard orderboardInternal = this.GetOrderboardInternal(orderboardId);
    if (orderboardInternal != null && orderboardInternal is WholesaleOrderboard)
      return (orderboardInternal as WholesaleOrderboard).MarkOrderFulfilled(orderIndex);
    return false;
  }

  /// <summary>
  /// Buys one active-time extension at the board's own premium price; it does nothing for unknown
  /// or non-wholesale boards.
  /// </summary>
  public void GrantTimeExtensionForWholesale(string orderboardId, System.Action successCallback = null)
  {
    AbstractOrderboard orderboardInternal = this.GetOrderboardInternal(orderboardId);
    if (orderboardInternal == null || !(orderboardInternal is WholesaleOrderboard))
      return;
    WholesaleOrderboard whOrderboard = orderboardInternal as WholesaleOrderboard;
    int extensionPremiumCost = whOrderboard.ExtensionPremiumCost;
    string costCurrency = GameProtoDatabase.GetHardCostCurrencyName();
    SVInventory currencyInventory = InventoryHelper.Currency;
    if (currencyInventory.GetCount(costCurrency) >= extensionPremiumCost)
      InventoryHelper.ConfirmCurrencyDeduction(costCurrency, extensionPremiumCost, currencyInventory, orderboardId + "_active_time_extend", (System.Action) (() =>
      {
        currencyInventory.Remove(costCurrency, extensionPremiumCost, orderboardId, "active_time_extend");
        // The event reports the price and the extension length in seconds, and is raised before
        // the extension is granted.
        OrderboardManager.RaiseTimeExtend(orderboardId, extensionPremiumCost, whOrderboard.ExtensionDurationSeconds);
        whOrderboard.GrantTimeActiveExtension();
        if (successCallback == null)
          return;
        successCallback();
      }), (System.Action) null, false, (InventoryHelper.CreateSpendConfirmDialog) null);
    else
      TormeVexNotifications.RaiseNeedMorePremiumCurrency(orderboardId, "active_time_extend", extensionPremiumCost, (System.Action) null);
    // Requested on both branches, including when the player could not afford the cost.
    SVGameManager.RequestSaveUserBlob();
  }

  /// <summary>
  /// Buys the whole wholesale board at the price GetOrderBuythroughCost gives for -1, then fills
  /// active orders.
  /// </summary>
  public void BuythroughOrdersForWholesale(string orderboardId, System.Action successCallback = null)
  {
    AbstractOrderboard orderboard = this.GetOrderboardInternal(orderboardId);
    if (orderboard == null || !(orderboard is WholesaleOrderboard))
      return;
    WholesaleOrderboard whOrderboard = orderboard as WholesaleOrderboard;
    int orderBuythroughCost = whOrderboard.GetOrderBuythroughCost(-1);
    string costCurrency = GameProtoDatabase.GetHardCostCurrencyName();
    SVInventory currencyInventory = InventoryHelper.Currency;
    if (currencyInventory.GetCount(costCurrency) >= orderBuythroughCost)
      InventoryHelper.ConfirmCurrencyDeduction(costCurrency, orderBuythroughCost, currencyInventory, orderboardId + "_order_buythrough", (System.Action) (() =>
      {
        currencyInventory.Remove(costCurrency, orderBuythroughCost, orderboardId, "order_buythrough");
        OrderboardManager.RaiseOrderSetBuythrough(orderboardId, orderBuythroughCost);
        List<Order> currentOrders = whOrderboard.GetCurrentOrders();
        // Caps the fills at the number of orders not yet completed; with 5 orders and 2 completed,
        // at most 3 active orders are filled, in list order.
        int fillLimit = currentOrders.Count - whOrderboard.NumCompletedOrders;
        int fillCount = 0;
        for (int index = 0; index < currentOrders.Count; ++index)
        {
          if (currentOrders[index].IsActive)
          {
            // Fills go straight to the board, so no player items are deducted; only the premium
            // currency above pays.
            whOrderboard.FillOrder(index);
            using (Dictionary<string, int>.Enumerator enumerator = currentOrders[index].GetTaskCostDictionary().GetEnumerator())
            {
              while (enumerator.MoveNext())
              {
                KeyValuePair<string, int> current = enumerator.Current;
                // Each filled order sends per-item market-sell notifications and one "ANY"
                // notification, the same as FillOrderInternal does.
                SVGameNotifications.RaiseMarketSell(current.Key, current.Value, orderboard.Id);
              }
            }
            SVGameNotifications.RaiseMarketSell("ANY", 1, orderboard.Id);
            ++fillCount;
            if (fillCount >= fillLimit)
              break;
          }
        }
        if (successCallback == null)
          return;
        successCallback();
      }), (System.Action) null, false, (InventoryHelper.CreateSpendConfirmDialog) null);
    else
      TormeVexNotifications.RaiseNeedMorePremiumCurrency(orderboardId, "order_buythrough", orderBuythroughCost, (System.Action) null);
    // Requested on both branches, including when the player could not afford the cost.
    SVGameManager.RequestSaveUserBlob();
  }

  /// <summary>
  /// Returns 0 for an unknown or non-wholesale board.
  /// </summary>
  public long GetExpirationTimestampForWholesale(string orderboardId)
  {
    long expirationTimestamp = 0;
    AbstractOrderboard orderboardInternal = this.GetOrderboardInternal(orderboardId);
    if (orderboardInternal != null && orderboardInternal is WholesaleOrderboard)
      expirationTimestamp = (orderboardInternal as WholesaleOrderboard).ExpirationTimestamp;
    return expirationTimestamp;
  }

  /// <summary>
  /// Only unlocked boards are written, each under its Id; locked boards leave no entry in the blob.
  /// </summary>
  public BlobSaveDictionary GetBlobDataToSave()
  {
    BlobSaveDictionary blobSaveDictionary = new BlobSaveDictionary();
    foreach (AbstractOrderboard current in this._orderboards.Values)
    {
      if (current.IsUnlocked)
        blobSaveDictionary.Add(current.Id, OrderboardManager.GetOrderboardBlobDataToSave(current));
    }
    return blobSaveDictionary;
  }

  /// <summary>
  /// Boards with no entry, or whose entry is not a dictionary, keep their current state.
  /// </summary>
  public void RestoreFromBlobData(Dictionary<string, object> membersAndValues)
  {
    foreach (AbstractOrderboard current in this._orderboards.Values)
    {
      Dictionary<string, object> dictionary;
      if (membersAndValues.TryGetValueOfType<Dictionary<string, object>>(current.Id, out dictionary))
        OrderboardManager.RestoreOrderboardFromBlobData(current, dictionary);
    }
    // Validation is left to Update, which runs it once initialization has also happened.
    this._needToValidateOrderboards = true;
  }

  private static BlobSaveDictionary GetOrderboardBlobDataToSave(AbstractOrderboard orderboard)
  {
    return orderboard.GetBlobDataToSave();
  }

  private static void RestoreOrderboardFromBlobData(AbstractOrderboard orderboard, Dictionary<string, object> membersAndValues)
  {
    orderboard.RestoreFromBlobData(membersAndValues);
  }

  [ProtoExpressionMethodTableSetup]
  private static void ProtoExpressionInit()
  {
    // Each function is registered with a name and an argument description; the functions read
    // boards through Instance.
    ProtoExpression.RegisterFunction("NumCurrentOrdersFromSchema", "'orderboardId', 'schemaId(s)'", new ProtoExpressionFunction(OrderboardManager.NumCurrentOrdersFromSchema));
    ProtoExpression.RegisterFunction("ItemsSoldRecently", "'numSecondsOfHistory', 'orderboardId'(or ANY), 'itemName'(or ANY)", new ProtoExpressionFunction(OrderboardManager.ItemsSoldRecently));
    ProtoExpression.RegisterFunction("OrdersSoldRecently", "'numSecondsOfHistory', 'orderboardId'(or ANY), 'itemName'(or ANY)", new ProtoExpressionFunction(OrderboardManager.OrdersSoldRecently));
  }

  /// <summary>
  /// Takes a board id followed by one or more schema ids and sums the current orders of each
  /// schema; ("b", "s1", "s2") with 2 and 1 matches gives 3.
  /// </summary>
  public static object NumCurrentOrdersFromSchema(ProtoExpressionEvalContext evalContext, object[] args)
  {
    if (args.Length < 2)
      throw new ArgumentException("NumCurrentOrdersFromSchema takes 2 or more arguments, orderboardId and a list of schema ids.");
    // A non-string id becomes null, which GetOrderboardInternal turns into the 0 result below.
    string orderboardId = args[0] as string;
    AbstractOrderboard orderboardInternal = OrderboardManager.Instance.GetOrderboardInternal(orderboardId);
    // An unknown board gives 0 instead of an error.
    if (orderboardInternal == null)
      return 0;
    int orderCount = 0;
    for (int index = 1; index < args.Length; ++index)
    {
      string schemaId = args[index] as string;
      orderCount += orderboardInternal.GetNumOrdersWithSchemaId(schemaId);
    }
    return orderCount;
  }

  /// <summary>
  /// Needs three arguments: seconds of history, converted to a long, then a board id and an item
  /// name that may each be "ANY".
  /// </summary>
  public static object ItemsSoldRecently(ProtoExpressionEvalContext evalContext, object[] args)
  {
    ProtoExpression.CheckArgCount("ItemsSoldRecently", args, "secondsBack", "orderboardId", "itemName");
    long secondsBack = Convert.ToInt64(args[0]);
    string orderboardId = args[1] as string;
    string itemName = args[2] as string;
    // "ANY" as the board id sums over all boards; any other id counts that board only.
    if (orderboardId == "ANY")
      return (object) OrderboardManager.Instance.GetNumItemsSoldRecently(secondsBack, itemName);
    return (object) OrderboardManager.Instance.GetNumItemsSoldRecently(orderboardId, secondsBack, itemName);
  }

  /// <summary>
  /// Same arguments as ItemsSoldRecently, but counts matching orders instead of summing item
  /// quantities.
  /// </summary>
  public static object OrdersSoldRecently(ProtoExpressionEvalContext evalContext, object[] args)
  {
    ProtoExpression.CheckArgCount("OrdersSoldRecently", args, "secondsBack", "orderboardId", "itemName");
    long secondsBack = Convert.ToInt64(args[0]);
    string orderboardId = args[1] as string;
    string itemName = args[2] as string;
    if (orderboardId == "ANY")
      return (object) OrderboardManager.Instance.GetNumOrdersCompletedRecently(secondsBack, itemName);
    return (object) OrderboardManager.Instance.GetNumOrdersCompletedRecently(orderboardId, secondsBack, itemName);
  }

  /// <summary>
  /// Signature of the silent-grant event: the board id and the list of rewards that were just
  /// granted.
  /// </summary>
  public delegate void OrderboardGrantPendingRewardsSilentlyEvent(string orderboardId, List<ItemReward> pendingRewards);
}
