/*
 * Builds the HUD strip of active social boosts. It fills a sorted list of active boosts, derives
 * the visible cells from the collapsed state, and sizes the container from the visible count. It
 * refreshes on boost activation and expiry, new alliance trades and cheater checks, and
 * re-evaluates visibility on level-up. Visibility also depends on holding the bottom HUD region
 * lock, which is claimed in Initialize and released on destroy along with the event handlers.
 */
using UnityEngine;
using System.Collections.Generic;

public class SocialBoostBarViewModel : ViewModelBase
{
    /// <summary>
    /// Width added per visible cell; this and the two fields below feed ContainerSize.
    /// </summary>
    public float containerWidthPerBoost = 0;
    public float containerWidthBuffer = 0;
    public float containerHeight = 0;
    /// <summary>
    /// Maximum number of cells when expanded; below it an empty add cell is appended.
    /// </summary>
    public const int NUM_SLOTS = 5;

    /// <summary>
    /// A single placeholder cell reused across refreshes, so its creation time, and therefore
    /// IsNew, comes from its first use.
    /// </summary>
    private SocialBoostBarCellModel _cachedEmptyCell = null;
    /// <summary>
    /// Filled in place by SocialBoostsViewModel.UpdateListOfActiveBoosts and sorted by end time.
    /// </summary>
    private List<SocialBoostBarCellModel> _actualActiveBoosts = null;
    public List<SocialBoostBarCellModel> VisibleActiveBoosts { get; set; }
    public List<SocialBoostBarCellModel> ActualActiveBoosts
    {
        get { return _actualActiveBoosts; }
    }
    public LockManager.PriorityLock hudRegionLock = null;
    //  this lock exists because you cannot lock unless a current scene is created for
    //  certain devices.  The problem this solves is from start up the dialog appears
    //  over the loading screen
    public bool isHudRegionLocked = true;

    public bool HasActiveBoosts
    {
        get
        {
            // The bar shows only when the HUD region is held, the feature is on, at least one
            // boost is active and the level lock does not apply.
            return (!isHudRegionLocked &&
                SocialBoostManager.IsFeatureOn() &&
                ActualActiveBoosts != null && ActualActiveBoosts.Count > 0 &&
                !SocialBoostManager.Instance.IsLevelLocked());
        }
    }

    public Vector2 ContainerSize { get; set; }

    public bool IsCollapsed { get; set; }

    public SocialBoostBarViewModel()
    { }

    public override void Initialize(ViewModelBase parent, params object[] models)
    {
        base.Initialize(parent, models);
        // Starts locked until the lock manager calls back with the claim.
        isHudRegionLocked = true;
        // Claimed at int.MaxValue priority; the claim and release callbacks toggle
        // isHudRegionLocked.
        hudRegionLock = LockManager.Instance.Claim("UI_HUD_BOTTOM", int.MaxValue, OnHudRegionClaimed, OnHudRegionReleased);
        Refresh();
        SVLevelManager.LevelUp += OnLevelUp;
        BoostManager.OnBoostActivated += OnBoostActivated;
        BoostManager.OnBoostExpired += OnBoostExpired;
        AllianceMarketV2Manager.NewTrade += AllianceMarketV2Manager_NewTrade;
        SVGameNotifications.CheckMarkedAsCheater += OnCheckMarkedAsCheater;
    }

    protected override void OnDestroy()
    {
        LockManager.Instance.Release(hudRegionLock);        
        SVLevelManager.LevelUp -= OnLevelUp;
        BoostManager.OnBoostActivated -= OnBoostActivated;
        BoostManager.OnBoostExpired -= OnBoostExpired;
        AllianceMarketV2Manager.NewTrade -= AllianceMarketV2Manager_NewTrade;
        SVGameNotifications.CheckMarkedAsCheater -= OnCheckMarkedAsCheater;
    }

    void Start()
    {
        // hack to get around UI manager issue
        Initialize(null, null);
    }

    void Refresh()
    {
        RefreshActiveBoosts();
    }

    void RefreshActiveBoosts()
    {
        // The helper's return value decides whether the bar is forced to expand.
        bool hadBoost = SocialBoostsViewModel.UpdateListOfActiveBoosts(ref _actualActiveBoosts);
		ActualActiveBoosts.Sort(SocialBoostsViewModel.SortSlotByEndTime);

        if (hadBoost)
        {
            // new boost can appear
            IsCollapsed = false;
            this.NotifyPropertyChanged("IsCollapsed");
        }
        // Visible cells are rebuilt after sorting, so the collapsed view shows the first boost in
        // sorted order.
        RefreshVisibleActiveBoosts();
        NotifyPropertyChanged("HasActiveBoosts");
    }

    void RefreshVisibleActiveBoosts()
    {
        if (VisibleActiveBoosts == null)
        {
            VisibleActiveBoosts = new List<SocialBoostBarCellModel>();
        }

        VisibleActiveBoosts.Clear();

        if (IsCollapsed)
        {
            // Collapsed shows exactly one cell: the first active boost, or null when none are
            // active.
            VisibleActiveBoosts.Add((ActualActiveBoosts != null && ActualActiveBoosts.Count > 0) ? ActualActiveBoosts[0] : null);
        }
        else
        {
            VisibleActiveBoosts.AddRange(ActualActiveBoosts);
            // Expanded shows every active boost, plus one empty add cell when fewer than NUM_SLOTS
            // are shown and the player is not marked as a cheater.
            if (VisibleActiveBoosts.Count < NUM_SLOTS && !PlayerPurchaseTracker.IsMarkedAsCheater())
            {
                VisibleActiveBoosts.Add(GetCachedEmptyCell());
            }
        }

        // For example, 3 boosts plus the empty cell, with 100 per boost and a buffer of 20, gives
        // a width of 420.
        ContainerSize = new UnityEngine.Vector2(VisibleActiveBoosts.Count * containerWidthPerBoost + containerWidthBuffer, containerHeight);

        NotifyPropertyChanged("VisibleActiveBoosts");
        NotifyPropertyChanged("ContainerSize");
    }

    SocialBoostBarCellModel GetCachedEmptyCell()
    {
        if (_cachedEmptyCell == null)
        {
            _cachedEmptyCell = new SocialBoostBarCellModel();
        }
        return _cachedEmptyCell;
    }

    public void OnClickCollapse()
    {
        if (!IsCollapsed)
        {
            IsCollapsed = true;
            this.NotifyPropertyChanged("IsCollapsed");
            RefreshVisibleActiveBoosts();
        }
    }

    public void OnClickExpand()
    {
        if (IsCollapsed)
        {
            IsCollapsed = false;
            this.NotifyPropertyChanged("IsCollapsed");
            RefreshVisibleActiveBoosts();
        }
    }

    void OnBoostExpired(Boost boost)
    {
        RefreshActiveBoosts();
    }

    void OnBoostActivated(Boost boost)
    {
        RefreshActiveBoosts();
    }

    void AllianceMarketV2Manager_NewTrade(Legacy.Wellezo.Dravalin.MarketV2Entity.MarketV2EntityType type, Legacy.Wellezo.Dravalin.MarketV2Entity.MarketV2EntityBase entity)
    {
        RefreshActiveBoosts();
    }

    void OnLevelUp(SVLevelManager levelManager, ProtoLevel protoLevel)
    {
        // Only visibility is re-evaluated here, since the level lock is part of HasActiveBoosts.
        NotifyPropertyChanged("HasActiveBoosts");
    }

    void OnHudRegionClaimed(LockManager.PriorityLock priorityLock)
    {
        isHudRegionLocked = false;
		NotifyPropertyChanged("HasActiveBoosts");
    }

    void OnHudRegionReleased(LockManager.PriorityLock priorityLock, LockManager.PriorityLock newPriorityLock)
    {
        isHudRegionLocked = true;
        NotifyPropertyChanged("HasActiveBoosts");
    }

    void OnCheckMarkedAsCheater()
    {
        RefreshActiveBoosts();
    }
}
