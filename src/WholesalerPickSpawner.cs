/*
 * Shows two markers over the wholesaler object: a request pick that starts hidden and is shown
 * through help badging, and a ready marker made from a prefab. The ready marker appears while the
 * linked timed orderboard is active and has a completable order outside visit mode. Start hooks
 * static events to handlers, and OnDestroy removes each of them. Order, resource and load events
 * re-run the readiness check, while help and visit-mode events drive badging.
 */
using UnityEngine;

[RequireComponent(typeof(WholesalerPhysicalViewModel))]
public class WholesalerPickSpawner : MonoBehaviour {
    public string _pickImage = "megaphone_icon.psd";
    public float _pickOffset = 0.0f;

    /// <summary>
    /// Spawned in Start before any handler is subscribed, so the handlers can use it without a null
    /// check.
    /// </summary>
    private SVGuitarPick _requestPick = null;

    public SVUIFollowTarget _readyPickPrefab = null;
    /// <summary>
    /// Holds at most one marker, because SpawnReadyPick destroys the old one before instantiating a
    /// new one.
    /// </summary>
    private SVUIFollowTarget _readyPick = null;

    private WholesalerPhysicalViewModel _wholesalerModel = null;
    private TimedOrderboard _orderboard = null;

    void Start() {
        _requestPick = SVGuitarPickManager.Instance.SpawnPick(transform, _pickOffset, _pickImage);
        _requestPick.HidePick = true;
        _requestPick.SetStayOnScreen(true);
        _requestPick.ForceHidePick = false;

        _wholesalerModel = GetComponent<WholesalerPhysicalViewModel>();
        if (null != _wholesalerModel) {
            // Null when the board is missing or not a TimedOrderboard; CheckSpawnReadyPick repeats
            // this lookup on later events.
            _orderboard = OrderboardManager.Instance.GetOrderboard(_wholesalerModel._autoOrderboardId) as TimedOrderboard;
            if (null != _orderboard) {
                CheckSpawnReadyPick();
            }
        }

        SocialHelpManager.HelpRequestsChanged += SocialHelpManager_HelpRequestsChanged;
        SVGameManager.VisitModeChanged += SVGameManager_VisitModeChanged;

        TormeVexNotifications.ResourceChanged += TormeVexNotifications_ResourceChanged;
        // Lets a board that loads after Start still be found and checked.
        OrderboardManager.OrderboardsLoaded += CheckSpawnReadyPick;
        TimedOrderboard.OrderDismissedOrCollected += TimedOrderboard_OrderDismissedOrCollected;
        TimedOrderboard.OrdersExpired += TimedOrderboard_OrderDismissedOrCollected;
        TimedOrderboard.OrderSeen += TimedOrderboard_OrderDismissedOrCollected;
        TimedOrderboard.OrderFilled += TimedOrderboard_OrderFilled;
        TimedOrderboard.CooldownEnded += TimedOrderboard_OrderDismissedOrCollected;
    }

    /// <summary>
    /// The events are static, so a handler left subscribed would keep calling into this destroyed
    /// component.
    /// </summary>
    void OnDestroy() {
        SocialHelpManager.HelpRequestsChanged -= SocialHelpManager_HelpRequestsChanged;
        SVGameManager.VisitModeChanged -= SVGameManager_VisitModeChanged;

        TormeVexNotifications.ResourceChanged -= TormeVexNotifications_ResourceChanged;
        OrderboardManager.OrderboardsLoaded -= CheckSpawnReadyPick;
        TimedOrderboard.OrderDismissedOrCollected -= TimedOrderboard_OrderDismissedOrCollected;
        TimedOrderboard.OrdersExpired -= TimedOrderboard_OrderDismissedOrCollected;
        TimedOrderboard.OrderSeen -= TimedOrderboard_OrderDismissedOrCollected;
        TimedOrderboard.OrderFilled -= TimedOrderboard_OrderFilled;
        TimedOrderboard.CooldownEnded -= TimedOrderboard_OrderDismissedOrCollected;
    }

    void SocialHelpManager_HelpRequestsChanged(string playerId) {
        UpdateBadging();
    }

    void SVGameManager_VisitModeChanged(bool visitMode) {
        UpdateBadging();
    }

    private void UpdateBadging() {
        // Outside visit mode, or without the help feature, the request pick stays hidden.
        if (!SVGameManager.VisitMode || !SocialHelpManager.Instance.IsFeatureAvailable()) {
            _requestPick.HidePick = true;
            return;
        }

        bool hide;
        // If badging does not apply, the pick's visibility is left as it was; if hide is set, the
        // ready marker takes the pick's place.
        if (SocialHelpManager.Instance.ShouldShowBadgingForPlayer(NeighborVisitManager.NeighborFriend, out hide)) {
            if (hide) {
                SpawnReadyPick(_readyPickPrefab);
                _requestPick.HidePick = true;
            }
            else {
                _requestPick.HidePick = false;
                _requestPick.gameObject.SetActive(true);
            }
        }
    }

    void TormeVexNotifications_ResourceChanged(string inventoryName, string itemName, int amount, int delta, bool updateHud = true) {
        // Only changes to an item some order on this board uses can change whether an order is
        // completable.
        if (null != _orderboard && _orderboard.HasOrderWithItem(itemName)) {
            CheckSpawnReadyPick();
        }
    }

    void TimedOrderboard_OrderDismissedOrCollected(string orderboardId) {
        CheckSpawnReadyPick();
    }

    void TimedOrderboard_OrderFilled(string orderboardId, Order order, int index) {
        CheckSpawnReadyPick();
    }

    private void CheckSpawnReadyPick() {
        if (null == _orderboard && null != _wholesalerModel) {
            _orderboard = OrderboardManager.Instance.GetOrderboard(_wholesalerModel._autoOrderboardId) as TimedOrderboard;
        }
        // A check made in visit mode removes any ready marker, including one that UpdateBadging
        // spawned.
        if (null != _orderboard && _orderboard.IsActive && _orderboard.HasCompletableOrder() && !SVGameManager.VisitMode) {
                SpawnReadyPick(_readyPickPrefab);
        }
        else {
            DestroyReadyPick();
        }
    }

    private SVUIFollowTarget SpawnReadyPick(SVUIFollowTarget prefab) {
        DestroyReadyPick();
        _readyPick = (SVUIFollowTarget)Instantiate(prefab);
        if (_readyPick != null) {
            _readyPick.Target = gameObject.transform;
            // Uses the pick's offset so both markers sit at the same height above the object.
            _readyPick.UIOffsetY = _pickOffset;
        }

        return _readyPick;
    }

    private void DestroyReadyPick() {
        if (_readyPick != null) {
            Destroy(_readyPick.gameObject);
            _readyPick = null;
        }
    }
}
