/*
 * Shows or hides the seafarer boat and keeps its for-sale and sold badges in step with
 * SeafarerManager's offer state. Start hides the boat, registers it as SeafarerManager.Boat and
 * subscribes to quest, level, trading and blob-restore events, and OnDestroy removes the same
 * seven handlers. Boat visibility is decided in RefreshVisibility, which runs when quests load or
 * when a level-up passes its check. Trade events and offer syncs only re-evaluate the two badges.
 */
using UnityEngine;

public class SeafarerVisualIndicator : MonoBehaviour
{
  public GameObject UpForSaleVisual;
  public GameObject SoldVisual;

  #region GameObject Callbacks

  void Start()
  {
    // The boat starts hidden. The static event handlers subscribed below still fire while it is
    // inactive, which is how RefreshVisibility can switch it back on.
    gameObject.SetActive(false);
    // if we're starting a tutorial quest, we don't want the "enter" WaypointPathController to start playing
    // its path on enable.
    _enterWPC = GetComponentInChildren<WaypointPathControllerTrigger>();
    if (_enterWPC != null)
    {
      _enterWPC._startOnEnable = false;
    }

    // Publishes this object as the seafarer boat through a static field on SeafarerManager.
    SeafarerManager.Boat = gameObject;

    TormeVexNotifications.QuestsLoaded += RefreshVisibility;
    SVLevelManager.LevelUp += HandleLevelUp;
    TradingNotifications.SyncedNotification += OnSyncOffers;
    SVGameNotifications.TradingSellItem += OnSeafarerSell;
    SVGameNotifications.SeafarerBuy += OnSeafarerBuy;
    SVGameNotifications.TradingCollectSale += OnSeafarerCollect;
    SeafarerManager.SeafarerRestoredFromBlob += OnSeafarerRestoredFromBlob;
    // Sets both badges once from the current offer state, so they are right before any trading
    // event arrives.
    SetUpForSaleVisualVisibilty();
    SetSoldVisualVisibility();
  }

  private void HandleLevelUp(SVLevelManager levelManager, ProtoLevel protoLevel)
  {
    // if the seafarer is unlcoked through leveling then we dont need to check with the quest manager.
    if (SVLevelManager.Instance.Level > SeafarerManager.Instance.UnlockLevel || SVQuestManager.IsFTUEDisabled || SVActionManager.IsSkipMode)
    {
      // With an UnlockLevel of 5, a level-up to 6 refreshes here. Lower levels refresh only when
      // the FTUE is disabled or skip mode is on, and otherwise quest loading decides.
      RefreshVisibility();
    }
  }

  private void RefreshVisibility()
  {
    // The cheater check runs first and wins over both the level rule and the quest rule.
    if (PlayerPurchaseTracker.IsMarkedAsCheater())
    {
      gameObject.SetActive(false);
      return;
    }

    if (SVLevelManager.Instance.Level >= SeafarerManager.Instance.UnlockLevel)
    {
      gameObject.SetActive(true);
    }
    else
    {
      // new player that starts the FTUE on level 1 should still see the seafarer boat

      // FTUE version 2
      string questId = "FTUEv2_05_Trading_1";
      // Below the unlock level, either FTUE version's trading quest counting as started, active or
      // complete is enough to show the boat. When neither matches, nothing here hides it, so the
      // boat keeps its current state.
      if (SVQuestManager.isQuestStarted(questId) || SVQuestManager.Instance.GetState(questId) == ProtoQuestState.Complete || SVQuestManager.Instance.GetState(questId) == ProtoQuestState.Active)
      {
        gameObject.SetActive(true);
      }

      // FTUE version 1
      questId = "FTUE_Trading_1";
      if (SVQuestManager.isQuestStarted(questId) || SVQuestManager.Instance.GetState(questId) == ProtoQuestState.Complete || SVQuestManager.Instance.GetState(questId) == ProtoQuestState.Active)
      {
        gameObject.SetActive(true);
      }
    }
  }

  void OnDestroy()
  {
    TormeVexNotifications.QuestsLoaded -= RefreshVisibility;
    SVLevelManager.LevelUp -= HandleLevelUp;
    TradingNotifications.SyncedNotification -= OnSyncOffers;
    SVGameNotifications.TradingSellItem -= OnSeafarerSell;
    SVGameNotifications.SeafarerBuy -= OnSeafarerBuy;
    SVGameNotifications.TradingCollectSale -= OnSeafarerCollect;
    SeafarerManager.SeafarerRestoredFromBlob -= OnSeafarerRestoredFromBlob;
  }

  #endregion // GameObject Callbacks

  private void OnSeafarerRestoredFromBlob()
  {
    SetUpForSaleVisualVisibilty();
    SetSoldVisualVisibility();
  }

  private void OnSeafarerBuy(string id)
  {
    // A purchase can change whether sold offers wait to be collected, so only the sold badge is
    // re-evaluated. A sale changes only the for-sale badge.
    SetSoldVisualVisibility();
  }

  private void OnSeafarerCollect(string itemId, int amount, bool allianceOnly)
  {
    SetSoldVisualVisibility();
  }

  private void OnSeafarerSell(string itemId, int amount, bool allianceOnly)
  {
    SetUpForSaleVisualVisibilty();
  }

  private void OnSyncOffers()
  {
    SetUpForSaleVisualVisibilty();
    SetSoldVisualVisibility();
  }

  /// <summary>
  /// Each badge is optional and a missing reference is skipped. The badge is active exactly while
  /// HasOffersForSale is true.
  /// </summary>
  private void SetUpForSaleVisualVisibilty()
  {
    if (UpForSaleVisual != null)
    {
      UpForSaleVisual.SetActive(SeafarerManager.Instance.HasOffersForSale());
    }
  }

  private void SetSoldVisualVisibility()
  {
    if (SoldVisual != null)
    {
      SoldVisual.SetActive(SeafarerManager.Instance.HasSoldOffersToCollect());
    }
  }

  private WaypointPathControllerTrigger _enterWPC;
}
