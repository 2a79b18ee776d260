/*
 * Presents one order slot to a cell view. It holds an OrderModel and turns that model's change
 * events, plus the board-wide skip and adjustment events, into property-change notifications. It
 * exposes reward amounts, boost flags and status flags read from the model's CurrentOrder. Every
 * getter falls back to zero or false when no model or no current order is bound, so an empty slot
 * renders blank. Selection is broadcast through a static event shared by all cells.
 */
using UnityEngine;

public class OrderCellViewModel : ViewModelBase
{
    protected const int REQUIRED_ARGUMENT_COUNT = 1;
    protected OrderModel _model;

    protected const string COIN_AMOUNT_PROPERTY = "CoinAmt";
    protected const string XP_AMOUNT_PROPERTY = "XpAmt";
    protected const string HAS_SHELL_PROPERTY = "HasShellReward";
    protected const string COMPLETABLE_PROPERTY = "IsCompletable";
    protected const string SELECTED_PROPERTY = "IsSelected";
    protected const string SKIPPED_PROPERTY = "IsSkipped";
    protected const string RUSHED_PROPERTY = "IsRushed";

    /// <summary>
    /// Static, so one subscriber hears selections from every cell; the arguments are board id, the
    /// current order (possibly null) and slot index.
    /// </summary>
    public static event OrderboardOrderEvent OrderSelected;

    protected void RaiseSelected()
    {
        if (OrderSelected != null && _model != null)
        {
            OrderSelected(_model.OrderboardId, _model.CurrentOrder, _model.Index);
        }
    }

    public override void Initialize(ViewModelBase parent, params object[] models)
    {
        // Missing or wrongly typed arguments leave the cell unchanged and unsubscribed.
        if (models.Length < REQUIRED_ARGUMENT_COUNT || !(models[0] is OrderModel) || models[0] == null)
        {
            return;
        }
        _model = models[0] as OrderModel;
        _model.OrderReplacedHandler += HandleOrderUpdated;
        _model.ItemCountChangedHandler += HandleCompletabilityChanged;
        _model.SelectionChangedHandler += HandleSelectionChanged;
        // These board events are static and fire for every slot; the handlers filter by board id
        // and index.
        AbstractOrderboard.OrderSkipped += HandleOrderSkipped;
        Orderboard.OrdersAdjusted += HandleOrdersAdjusted;
        base.Initialize(parent, models);
        // Raised once the new model is stored, so listeners read values from it.
        NotifyPropertyChanged(COMPLETABLE_PROPERTY);
        NotifyPropertyChanged(SELECTED_PROPERTY);
        NotifyPropertyChanged(SKIPPED_PROPERTY);
        NotifyPropertyChanged(RUSHED_PROPERTY);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        AbstractOrderboard.OrderSkipped -= HandleOrderSkipped;
        Orderboard.OrdersAdjusted -= HandleOrdersAdjusted;
        DeregisterModelCallbacks();
    }

    /// <summary>
    /// Unhooks only the per-model events and clears _model, after which the getters return
    /// defaults; the static board subscriptions stay until OnDestroy.
    /// </summary>
    protected void DeregisterModelCallbacks()
    {
        if (_model != null)
        {
            _model.OrderReplacedHandler -= HandleOrderUpdated;
            _model.ItemCountChangedHandler -= HandleCompletabilityChanged;
            _model.SelectionChangedHandler -= HandleSelectionChanged;
            _model = null;
        }
    }

    private void HandleOrderUpdated()
    {
        NotifyPropertyChanged(HAS_SHELL_PROPERTY);
        NotifyPropertyChanged(COIN_AMOUNT_PROPERTY);
        NotifyPropertyChanged(XP_AMOUNT_PROPERTY);
        NotifyPropertyChanged(SKIPPED_PROPERTY);
        NotifyPropertyChanged(RUSHED_PROPERTY);
    }

    private void HandleCompletabilityChanged()
    {
        NotifyPropertyChanged(COMPLETABLE_PROPERTY);
    }

    private void HandleSelectionChanged()
    {
        NotifyPropertyChanged(SELECTED_PROPERTY);
    }

    /// <summary>
    /// Both skipped and rushed are refreshed because IsRushed depends on the skip cooldown.
    /// </summary>
    private void HandleOrderSkipped(string orderboardId, Order order, int index)
    {
        if (_model != null && orderboardId == _model.OrderboardId && index == _model.Index)
        {
            NotifyPropertyChanged(SKIPPED_PROPERTY);
            NotifyPropertyChanged(RUSHED_PROPERTY);
        }
    }

    private void HandleOrdersAdjusted(string orderboardId, Order order, int index)
    {
        if (_model != null && orderboardId == _model.OrderboardId && index == _model.Index)
        {
            // Setting HasEnoughItems fires ItemCountChangedHandler, so IsCompletable is announced
            // through HandleCompletabilityChanged as well as by the next line.
            _model.HasEnoughItems = true;
            NotifyPropertyChanged(COMPLETABLE_PROPERTY);
        }
    }

    private void HandleRushedChanged()
    {
        NotifyPropertyChanged(RUSHED_PROPERTY);
    }

    public int CoinAmt
    {
        get
        {
            int result = 0;
            if (_model != null && _model.CurrentOrder != null)
            {
                result = _model.CurrentOrder.CoinAmt;
            }
            return result;
        }
    }

    /// <summary>
    /// True whenever the unboosted coin amount differs from CoinAmt; for example, 100 unboosted and
    /// 150 shown gives true, and with no order both are 0, giving false.
    /// </summary>
    public bool IsCointAmtBoosted
    {
        get
        {
            int unboosted = 0;
            if (_model != null && _model.CurrentOrder != null)
            {
                unboosted = _model.CurrentOrder.UnboostedCoinAmt;
            }
            if (unboosted != CoinAmt)
            {
                return true;
            }
            return false;
        }
    }

    public int XpAmt
    {
        get
        {
            int result = 0;
            if (_model != null && _model.CurrentOrder != null)
            {
                result = _model.CurrentOrder.XpAmt;
            }
            return result;
        }
    }

    /// <summary>
    /// Same comparison for XP.
    /// </summary>
    public bool IsXpAmtBoosted
    {
        get
        {
            int unboosted = 0;
            if (_model != null && _model.CurrentOrder != null)
            {
                unboosted = _model.CurrentOrder.UnboostedXpAmt;
            }
            if (unboosted != XpAmt)
            {
                return true;
            }
            return false;
        }
    }

    public bool HasShellReward
    {
        get
        {
            bool result = false;
            if (_model != null && _model.CurrentOrder != null)
            {
                result = _model.CurrentOrder.HasSpecialReward;
            }
            return result;
        }
    }

    /// <summary>
    /// Reads the flag held on the model rather than the order, so it is only as current as the last
    /// HasEnoughItems assignment.
    /// </summary>
    public bool IsCompletable
    {
        get
        {
            return _model != null ? _model.HasEnoughItems : false;
        }
    }

    public bool IsSelected
    {
        get
        {
            return _model != null ? _model.IsSelected : false;
        }
    }

    public bool IsSkipped
    {
        get
        {
            bool result = false;
            if (_model != null && _model.CurrentOrder != null)
            {
                result = _model.CurrentOrder.IsInSkipCooldown;
            }
            return result;
        }
    }

    /// <summary>
    /// An order in skip cooldown never reports rushed, even if its IsRushed flag is still set.
    /// </summary>
    public bool IsRushed
    {
        get
        {
            bool result = false;
            if (_model != null && _model.CurrentOrder != null)
            {
                result = _model.CurrentOrder.IsRushed && !_model.CurrentOrder.IsInSkipCooldown;
            }
            return result;
        }
    }

    /// <summary>
    /// Notifies subscribers that this order was selected; allows views to transition to the order 
    /// detail window.
    /// </summary>
    public void NotifyOrderSelected()
    {
        RaiseSelected();
    }
}
