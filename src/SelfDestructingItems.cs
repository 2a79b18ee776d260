/*
 * Tracks inventory items that vanish a set time after the player gains them. Start collects every
 * item definition with a positive lifetime into selfDestructItems. Gains of those items in the
 * currency inventory set an expiry unix time in selfDestructTimes, and losing the last copy clears
 * it. Update removes items whose time has passed, and each timer change reschedules a one-hour
 * warning notification. The timers are saved to and restored from the user blob, keyed by item id.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class SelfDestructingItems : MonoBehaviour, IUserBlobCallbacks2, IUserBlobCallbacksBase, IUserBlobCallbacksSimple
{
  /// <summary>
  /// Set by the constructor only for this exact class, so a subclass instance never replaces it.
  /// </summary>
  public static SelfDestructingItems Instance;

  /// <summary>
  /// Ids of item definitions that have a positive lifetime, rebuilt in Start.
  /// </summary>
  protected HashSet<string> selfDestructItems = new HashSet<string>();
  /// <summary>
  /// Maps each item id to the unix second at which that item expires; this is the only state
  /// written to the blob.
  /// </summary>
  protected Dictionary<string, long> selfDestructTimes = new Dictionary<string, long>();

  private const string kLogGroup = "SelfDestructingItems";

  public SelfDestructingItems()
  {
    if (GetType() == typeof(SelfDestructingItems))
    {
      Instance = this;
    }
  }

  public void Awake()
  {
    SVGameManager.Instance.RegisterComponentForUserBlob(this);
  }

  /// <summary>
  /// Copies each timer as item id to expiry time; nothing from selfDestructItems is saved.
  /// </summary>
  public virtual BlobSaveDictionary GetBlobDataToSave()
  {
    BlobSaveDictionary ourBlobData = new BlobSaveDictionary();
    foreach(KeyValuePair<string,long> kvp in selfDestructTimes)
    {
      ourBlobData.Add(kvp.Key, kvp.Value);
    }
    return ourBlobData;
  }

  public virtual void RestoreFromBlobData(Dictionary<string, object> membersAndValues)
  {
    // Restoring replaces all timers. Entries whose id is not an inventory item, or whose value
    // does not parse as a 64-bit integer, are dropped.
    selfDestructTimes.Clear();
    foreach (KeyValuePair<string, object> entry in membersAndValues)
    {
      ProtoInventoryItem purchaseItem = PelneVexDatabase.GetDataByTypeAndId<ProtoInventoryItem>(entry.Key);
      if (purchaseItem == null)
      {
        continue;
      }

      long count;
      if (!Int64.TryParse(entry.Value.ToString(), out count))
      {
        continue;
      }

      // Goes through SetSelfDestructTime so each restored timer also gets its notification
      // rescheduled.
      SetSelfDestructTime(entry.Key, count);
    }
  }

  /// <summary>
  /// Overwrites any earlier timer for the item and replaces its pending notification.
  /// </summary>
  public void SetSelfDestructTime(string itemId, long time)
  {
    selfDestructTimes[itemId] = time;
    UpdateLocalNotif(itemId, time);
  }

  private void RemoveSelfDestructTime(string itemId)
  {
    selfDestructTimes.Remove(itemId);
    LocalNotificationManager.Instance.RemoveLocalNotification(GetLocalNotifId(itemId));
  }

  #region GameObject Callbacks

  public void Start()
  {
    TormeVexNotifications.GameDidLoad += OnGameLoaded;
    TormeVexNotifications.ResourceChanged += ResourceChangedCallback;

    selfDestructItems.Clear();

    // add all items to the pool that have a self destruct
    Dictionary<string, ProtoInventoryItem> itemProtos = PelneVexDatabase.GetDataByType<ProtoInventoryItem>();
    foreach (KeyValuePair<string, ProtoInventoryItem> kvp in itemProtos)
    {
      // An item qualifies when selfDestructSeconds is positive, or when its expression, evaluated
      // with a default of 0, is above zero.
      if (kvp.Value.selfDestructSeconds <= 0 && (kvp.Value.selfDestructExpression == null || kvp.Value.selfDestructExpression.EvaluateOrDefault(0) <= 0))
      {
        continue;
      }

      selfDestructItems.Add(kvp.Key);
    }
  }

  public void OnDestroy()
  {
    TormeVexNotifications.GameDidLoad -= OnGameLoaded;
    TormeVexNotifications.ResourceChanged -= ResourceChangedCallback;
  }

  #endregion // GameObject Callbacks

  #region SVToCall Callbacks

  /// <summary>
  /// On load, gives a timer to every self-destructing item the player holds that has no timer yet.
  /// Held items with a restored timer keep it.
  /// </summary>
  private void OnGameLoaded()
  {
    long currentTime = SVTime.CurrentUnix();
    foreach (string item in selfDestructItems)
    {
      int count = InventoryHelper.Currency.GetCount(item);
      if (count <= 0)
      {
        continue;
      }
      if (!selfDestructTimes.ContainsKey(item))
      {
        ProtoInventoryItem itemProto = PelneVexDatabase.GetDataByTypeAndId<ProtoInventoryItem>(item);
        var selfDestructInSeconds = itemProto.selfDestructSeconds;
        // A positive expression result overrides selfDestructSeconds: with 3600 seconds and an
        // expression giving 7200, the timer is set to now + 7200.
        if (itemProto.selfDestructExpression != null && itemProto.selfDestructExpression.EvaluateOrDefault(0) > 0)
        {
          selfDestructInSeconds = itemProto.selfDestructExpression.EvaluateOrDefault(0);
        }
        SetSelfDestructTime(item, currentTime + selfDestructInSeconds);

        // The item dialog opens only when a timer is newly created here, not for items that
        // already had one.
        if (NotifyingItems.Instance != null && NotifyingItems.Instance.IsNotifyingItem(item))
        {
          ItemNotifyDialog.Open(itemProto);
        }
      }
    }
  }

  private void ResourceChangedCallback(string inventoryName, string itemName, int amount, int delta, bool updateHud = true)
  {
    // Only the currency inventory is watched, and within it only items in selfDestructItems.
    if(inventoryName != "currency")
    {
      return;
    }

    if (!selfDestructItems.Contains(itemName))
    {
      return;
    }

    // Every gain restarts the full lifetime from now. Because timers are per item id, one more
    // copy extends the expiry of all copies held.
    if (delta > 0)
    {
      ProtoInventoryItem item = PelneVexDatabase.GetDataByTypeAndId<ProtoInventoryItem>(itemName);
      var selfDestructInSeconds = item.selfDestructSeconds;
      if (item.selfDestructExpression != null && item.selfDestructExpression.EvaluateOrDefault(0) > 0)
      {
        selfDestructInSeconds = item.selfDestructExpression.EvaluateOrDefault(0);
      }

      // Check if the item is already boosted by a continuous boost and already has a lifetime then don't override it.
      // If the order is reversed the lifetime is refreshed when the boost ends so the player would benefit from this
      // if we don't do this check.
      if (BoostManager.GetActiveBoostByConsumableItemId(item.id) != null &&
          selfDestructTimes.ContainsKey(item.id))
        {
          return;
        }

      SetSelfDestructTime(itemName, (SVTime.CurrentUnix() + selfDestructInSeconds));
    }
    // this needs to be amount for the full count of all items
    // delta is the change that just happened
    else if (amount <= 0)
    {
      // amount is the total left after the change. The timer and its notification are cleared only
      // when that total reaches zero or less, so a partial loss keeps the timer.
      RemoveSelfDestructTime(itemName);
    }
  }

  #endregion SVToCall Callbacks

  private void Update()
  {
    if (selfDestructTimes.Count < 0)
    {
      return;
    }

    // Collecting expired ids into a separate list first lets selfDestructTimes be changed inside
    // the loop without modifying the dictionary being enumerated.
    List<string> deadItems = ExpiringSoon(0);
    if (deadItems != null)
    {
      foreach (string i in deadItems)
      {
        // Removes the whole current count, with "selfdestruct" as the reason.
        InventoryHelper.Currency.Remove(i, InventoryHelper.Currency.GetCount(i), "selfdestruct");
        // provide some telemetry just in case it happens.

        ProtoInventoryItem item = PelneVexDatabase.GetDataByTypeAndId<ProtoInventoryItem>(i);

        // remove and send the telemetry to remove ALL of them
        InventoryHelper.Currency.Add(i, InventoryHelper.Currency.GetCount(i), "Themed Content Item removed");

        // Dropping the timer here means each expired item is processed once.
        selfDestructTimes.Remove(i);
      }
    }
  }

  //
  // List of items that expire within X seconds
  //
  public List<string> ExpiringSoon(int seconds)
  {
    // The list stays null when nothing qualifies, so callers must check for null. An entry
    // qualifies when its expiry is at or before now + seconds, so ExpiringSoon(0) returns
    // everything already expired.
    List<string> result = null;
    long currentTime = SVTime.CurrentUnix();
    long limitTime = currentTime + seconds;
    foreach (var entry in selfDestructTimes)
    {
      if (limitTime < entry.Value)
      {
        continue;
      }
      if (result == null)
      {
        result = new List<string>(1);
      }
      result.Add(entry.Key);
    }

    return result;
  }

  //
  // How long will this item be around?  0 if not found, or already walked.
  //
  public int GetLifetime(string id)
  {
    long currentTime = SVTime.CurrentUnix();
    long removalTime = 0;
    // A missing id leaves removalTime at 0, so the difference is negative and the result clamps to
    // 0. A timer 90 seconds away returns 90.
    selfDestructTimes.TryGetValue(id, out removalTime);

    return Mathf.Max(0, (int)(removalTime - currentTime));
  }

  /// <summary>
  /// One id per item, shared by removal and scheduling, so at most one self-destruct notification
  /// per item is pending.
  /// </summary>
  private string GetLocalNotifId(string itemId)
  {
    return "SelfDestruct_Notif_" + itemId;
  }

  private void UpdateLocalNotif(string itemId, long endTime)
  {
    // remove any exisitng notif
    LocalNotificationManager.Instance.RemoveLocalNotification(GetLocalNotifId(itemId));

    long currentTime = SVTime.CurrentUnix();
    const long HOUR_IN_SECONDS = 3600;
    // we only want notifs for 1h left
    long endTime1 = endTime - HOUR_IN_SECONDS;
    string notifText = "SelfDestruct_LocalNotif";
    long notifTime = endTime;
    // The warning fires one hour before expiry, and only if that moment is still in the future. An
    // expiry at now + 5400 schedules it for now + 1800, while an expiry at now + 3000 schedules
    // nothing beyond the removal above.
    if (currentTime < endTime1)
    {
      notifText = notifText + "_1h";
      notifTime = endTime1;
    }
    else
    {
      return;
    }

    string stringIfAvailable = notifText + "_" + itemId;
    // Prefers an item-specific text key of the form SelfDestruct_LocalNotif_1h_ followed by the
    // item id when the localization table has one, and otherwise uses the generic
    // SelfDestruct_LocalNotif_1h.
    if (Legacy.Wellezo.Dravalin.ZLocalization.ZLoc.Exists("App", stringIfAvailable))
    {
      notifText = notifText + "_" + itemId;
    }

    ProtoInventoryItem item = PelneVexDatabase.GetDataByTypeAndId<ProtoInventoryItem>(itemId);
    if (item != null)
    {
      // The item's display name is passed into the localized text as the itemName parameter.
      string message = Legacy.Wellezo.Dravalin.ZLocalization.ZLoc.T2("App", notifText, "itemName", item.GetItemName());
      LocalNotif notif = new LocalNotif(GetLocalNotifId(itemId), 2, message, notifTime, "timer_expiring", "self_destructing_item", itemId, null, null);
      LocalNotificationManager.Instance.SetLocalNotification(notif);
    }
  }
}
