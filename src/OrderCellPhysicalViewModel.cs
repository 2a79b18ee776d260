/*
 * Binds one fixed slot of a physical orderboard to an order cell. Awake subscribes to the parent's
 * ModelsUpdated, and Start gives the cell a placeholder OrderModel for its slot. Each later update
 * swaps in the parent's real model at _orderIndex. OrderExists stays false until such an update
 * supplies a model for the slot.
 */
using UnityEngine;

public class OrderCellPhysicalViewModel : OrderCellViewModel
{
    public OrderboardPhysicalViewModel _parentModel;
    public int _orderIndex;

    private bool _orderExists;

    protected string ORDER_EXISTS_PROPERTY = "OrderExists";

    public void Awake()
    {
        if (_parentModel != null)
        {
            _parentModel.ModelsUpdated += HandleModelsUpdated;
        }
    }

    public void Start()
    {
        // Runs only when nothing has bound a model yet; the placeholder has no CurrentOrder, so
        // the cell shows as empty.
        if (_parentModel != null && _model == null && !IsInitialized)
        {
            OrderModel orderModel = new OrderModel(_parentModel.OrderboardId, _orderIndex);
            Initialize(_parentModel, orderModel);
            NotifyPropertyChanged(ORDER_EXISTS_PROPERTY);
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        if (_parentModel != null)
        {
            _parentModel.ModelsUpdated -= HandleModelsUpdated;
        }
        _parentModel = null;
    }

    public void HandleModelsUpdated()
    {
        OrderModel[] orderModels = _parentModel.CurrentOrderModels;
        // Slots past the parent's current model count keep their previous binding.
        if (_orderIndex < orderModels.Length)
        {
            DeregisterModelCallbacks();

            _orderExists = true;
            Initialize(_parentModel, orderModels[_orderIndex]);
            NotifyPropertyChanged(COMPLETABLE_PROPERTY);
            NotifyPropertyChanged(SKIPPED_PROPERTY);
            NotifyPropertyChanged(ORDER_EXISTS_PROPERTY);
            NotifyPropertyChanged(RUSHED_PROPERTY);
        }
    }

    public bool OrderExists
    {
        get
        {
            return _orderExists;
        }
    }
}
