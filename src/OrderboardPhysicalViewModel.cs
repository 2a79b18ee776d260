/*
 * Drives an in-world orderboard and its delivery vehicle. Start waits for entity chunk loading to
 * finish, then initializes the board from _autoOrderboardId, restores the vehicle state from any
 * pending rewards and raises ModelsUpdated so slot cells bind their models. After that it reacts
 * to static events. A filled order records whether it was rushed in an inventory flag and grants
 * pending rewards right away, while a cooldown ending re-enables interaction. Visit mode changes
 * refresh every property, and waypoint and delivery events from the vehicle's path update sound
 * and delivery state. Several getters return a neutral value during visit mode.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class OrderboardPhysicalViewModel : OrderboardViewModel
{
    /// <summary>
    /// Delivery events count only when the target's name matches this.
    /// </summary>
    private string _vehicleName = "vehicle_speedboat";
    private bool _orderAnimIsDelivered;
    /// <summary>
    /// Inventory flag key storing 1 when the last filled order on this board was rushed and 0
    /// otherwise; HasRushedOrder reads it back.
    /// </summary>
    private string _lastOrderRushedFlag = "Orderboard_LastOrderRushed";

	public string _autoOrderboardId;
    public Transform _rewardDooberLocation;
    public float _rewardDooberUIOffset;
    public float _rewardDelaySeconds;
    public string _rewardTapSoundID;
    public List<GameObject> _soundActivators;
    private GameObject _lastSoundWaypoint;

    private string VEHICLE_DELIVERED_PROPERTY = "didVehicleDeliver";
    private string PENDING_REWARD_PROPERTY = "HasPendingReward";
    private string DELIVERY_COOLDOWN_PROPERTY = "IsInDeliveryCooldown";
    private string IsVisitProperty = "IsVisit";
    private string LAST_SOUND_WAYPOINT_PROPERTY = "getLastSoundWaypointName";
    private string SHOULD_ALLOW_INTERACTION_PROPERTY = "ShouldAllowInteraction";
    private string RUSHED_PROPERTY = "HasRushedOrder";

    /// <summary>
    /// Raised once after initialization and after each orders update; physical order cells rebind
    /// their slot models on it.
    /// </summary>
    public event System.Action ModelsUpdated;
    private void RaiseModelsUpdated()
    {
        if (ModelsUpdated != null)
        {
            ModelsUpdated();
        }
    }

	public override void Awake()
    {
        AbstractOrderboard.OrderFilled += HandleOrderFilled;
        AbstractOrderboard.CooldownEnded += HandleCooldownEnded;
        SVGameManager.VisitModeChanged += OnVisitModeChanged;
        WaypointPathController.WaypointPassed += HandleWaypointPassed;
        WaypointPathController.DeliveryComplete += HandleDeliveryComplete;
        base.Awake();
    }

    public override void OnDestroy()
    {
        AbstractOrderboard.OrderFilled -= HandleOrderFilled;
        AbstractOrderboard.CooldownEnded -= HandleCooldownEnded;
        SVGameManager.VisitModeChanged -= OnVisitModeChanged;
        WaypointPathController.WaypointPassed -= HandleWaypointPassed;
        WaypointPathController.DeliveryComplete -= HandleDeliveryComplete;
        base.OnDestroy();
    }

    public void Start()
    {
        SVEntityChunkManager.LoadAddedEntitiesComplete += OnLoadEntityComplete;
    }

    public void OnLoadEntityComplete()
    {
        // Unsubscribed first so initialization runs only once even if the loader fires again.
        SVEntityChunkManager.LoadAddedEntitiesComplete -= OnLoadEntityComplete;
        Initialize(null, _autoOrderboardId);

        // Set the vehicle reward state
        List<ItemReward> rewards = OrderboardManager.Instance.GetPendingRewards(OrderboardId);
        // A reward still pending when the board loads counts as already delivered, so
        // didVehicleDeliver starts true.
        _orderAnimIsDelivered = rewards != null && rewards.Count > 0;
        NotifyPropertyChanged(PENDING_REWARD_PROPERTY);
        NotifyPropertyChanged(DELIVERY_COOLDOWN_PROPERTY);
        NotifyPropertyChanged(VEHICLE_DELIVERED_PROPERTY);
        NotifyPropertyChanged(RUSHED_PROPERTY);

        RaiseModelsUpdated();
    }

    private void HandleOrderFilled(string orderboardId, Order order, int index)
    {
        // Events for other boards are ignored.
        if (orderboardId == OrderboardId)
        {
            if (order.IsRushed)
            {
                InventoryHelper.SetFlag(_lastOrderRushedFlag, 1);
            }
            else
            {
                InventoryHelper.SetFlag(_lastOrderRushedFlag, 0);
            }
            // Rewards are granted as soon as the fill is seen, which also resets the delivered
            // flag.
            RewardPendingRewards();
            NotifyPropertyChanged(PENDING_REWARD_PROPERTY);
            NotifyPropertyChanged(DELIVERY_COOLDOWN_PROPERTY);
            NotifyPropertyChanged(RUSHED_PROPERTY);
            // Turns per-frame observation back on so ShouldAllowInteraction tracks the new fill
            // cooldown; that getter turns it off again once the cooldown is over.
            observingEnabled = true;
        }
    }

    private void HandleCooldownEnded(string orderboardId)
    {
        if (orderboardId == OrderboardId)
        {
            NotifyPropertyChanged(DELIVERY_COOLDOWN_PROPERTY);
            NotifyPropertyChanged(SHOULD_ALLOW_INTERACTION_PROPERTY);
        }
    }

    private void OnVisitModeChanged(bool isVisit)
    {
        NotifyAllPropertiesChanged();
    }

    protected override void OnOrdersUpdated(string orderboardId)
    {
        // Base processing runs before ModelsUpdated is raised.
        base.OnOrdersUpdated(orderboardId);
        RaiseModelsUpdated();
    }

    private void HandleWaypointPassed(GameObject waypoint, int index, GameObject target)
    {
        // Only waypoints listed in _soundActivators are remembered for sound.
        if (_soundActivators != null && _soundActivators.Contains(waypoint))
        {
            _lastSoundWaypoint = waypoint;
            NotifyPropertyChanged(LAST_SOUND_WAYPOINT_PROPERTY);
        }
    }

    private void HandleDeliveryComplete(GameObject target, bool isComplete)
    {
        if (target.name == _vehicleName)
        {
            _orderAnimIsDelivered = isComplete;
            NotifyPropertyChanged(VEHICLE_DELIVERED_PROPERTY);
        }
    }
    
	protected override void ProcessOrderAtIndex(OrderModel model, Order orderToProcess, int index)
	{
		base.ProcessOrderAtIndex(model, orderToProcess, index);
		NotifyPropertyChanged(PENDING_REWARD_PROPERTY);
		NotifyPropertyChanged(VEHICLE_DELIVERED_PROPERTY);
	}

    private Vector3 DooberPosition
    {
        get
        {
            if (_rewardDooberLocation == null)
            {
                // Falls back to this object's transform and keeps it, so later reads skip the
                // check.
                _rewardDooberLocation = gameObject.transform;
            }
            return _rewardDooberLocation.position;
        }
    }

    public bool didVehicleDeliver
    {
        get
        {
            return _orderAnimIsDelivered;
        }
    }

    public bool HasPendingReward
    {
        get
        {
            List<ItemReward> rewards = OrderboardManager.Instance.GetPendingRewards(OrderboardId);
            // Hidden while visiting, even if rewards are pending.
            return rewards != null && rewards.Count > 0 && !SVGameManager.VisitMode;
        }
    }

    public bool IsInDeliveryCooldown
    {
        get
        {
            bool result = orderboard != null && !orderboard.CanFillOrders() && !SVGameManager.VisitMode;
            return result;
        }
    }

    public bool IsVisit
    {
        get
        {
            return SVGameManager.VisitMode;
        }
    }

    public string getLastSoundWaypointName
    {
        get
        {
            return _lastSoundWaypoint != null ? _lastSoundWaypoint.name : string.Empty;
        }
    }

    [Observe(ObserveFrequency.Frame)]
    public bool ShouldAllowInteraction
    {
        get
        {
            bool result = true;
            bool inCooldown = !orderboard.CanFillOrders();
            if(inCooldown)
            {
                long endTime = orderboard.FillCooldownEndTimeSeconds;
                // Interaction reopens one second before the stored end; with an end of 1000, a
                // current time of 999 already gives true.
                result = SVTime.CurrentUnix() >= (endTime - 1);
            }
            else
            {
                observingEnabled = false;
            }
            return result;
        }
    }

    public bool HasRushedOrder
    {
        get
        {
            return InventoryHelper.GetFlag(_lastOrderRushedFlag) == 1;
        }
    }

    public bool ShowSpecialBoat
    {
        get
        {
            ProtoRealLeague league = null;
            // Uses the player's own league at home, or the neighbor's league looked up by its
            // WCLeagueId when visiting. Only Diamond and Ruby leagues return true.
            if(!SVGameManager.VisitMode)
            {
                league = LeaderboardManager.GetCurrentLeague() as ProtoRealLeague;
            }
            else
            {
                Friend neighbor = NeighborVisitManager.NeighborFriend;
                if(neighbor != null && !string.IsNullOrEmpty(neighbor.WCLeagueId))
                {
                    league = PelneVexDatabase.GetDataByTypeAndId<ProtoRealLeague>(neighbor.WCLeagueId);
                }
            }
            if(league != null)
            {
                if(league.leagueCategory == LeagueCategory.Diamond || league.leagueCategory == LeagueCategory.Ruby)
                {
                    return true;
                }
            }
            return false;
        }
    }

    private void RewardPendingRewards(bool shouldNotify)
    {
        // Cleared before granting, so didVehicleDeliver reads false once rewards are handed out.
        _orderAnimIsDelivered = false;
        OrderboardManager.Instance.GrantPendingRewards(OrderboardId, DooberPosition, _rewardDooberUIOffset, _rewardTapSoundID);
        if (shouldNotify)
        {
            NotifyPropertyChanged(PENDING_REWARD_PROPERTY);
        }
    }

    public void RewardPendingRewards()
    {
        RewardPendingRewards(true);
    }

    public void RewardPendingRewardsWithNotifyDelay()
    {
        StartCoroutine(RewardPendingRewardsCoroutine(_rewardDelaySeconds));
    }

    /// <summary>
    /// Grants at once but delays the HasPendingReward notification by delay seconds, so the view
    /// keeps its pending state during that time.
    /// </summary>
    private IEnumerator RewardPendingRewardsCoroutine(float delay)
    {
        RewardPendingRewards(false);
        yield return new WaitForSeconds(delay);
        NotifyPropertyChanged(PENDING_REWARD_PROPERTY);
    }

    public override void OnOrderSelected(string orderboardId, Order order, int index)
    {
        // Only allow selection; no filling during cooldown.
        if (orderboardId == _orderboardId && index != _selectedOrderIndex && index < _currentOrderModels.Count)
        {
            // Reached only for another slot on this board whose index is within
            // _currentOrderModels.Count.
            _selectedOrderIndex = index; 
        }
    }
}
