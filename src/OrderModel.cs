using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Simple model that represents an order list. The crux of this
/// model is that it represents an ORDERLIST, not an actual order.
/// The CurrentOrder field can be null, so it must be
/// checked when displaying information.
/// 
/// If this object has no valid ORDER, but is in an ORDERLIST,
/// it should be displayed as 'empty'.
/// </summary>
public class OrderModel
{
    public readonly string OrderboardId;
    public readonly int Index;
    private List<string> _presentItems;

    public List<string> PresentItems
    {
        get { return _presentItems; }
    }

    private Order _currentOrder;

    public Order CurrentOrder
    {
        get
        {
            return _currentOrder;
        }
        set
        {
            _currentOrder = value;
            // PresentItems is rebuilt only for a non-null order with tasks; assigning null keeps
            // the previous list.
            if (_currentOrder != null && _currentOrder.Tasks != null)
            {
                _presentItems = new List<string>(_currentOrder.Tasks.Count);
                for (int i = 0; i < _currentOrder.Tasks.Count; ++i)
                {
                    OrderTask task = _currentOrder.Tasks[i];
                    _presentItems.Add(task.ItemId);
                }
            }
            // Listeners are told of every assignment, even when the same order is set again.
            if (OrderReplacedHandler != null)
            {
                OrderReplacedHandler();
            }
        }
    }
    public event System.Action OrderReplacedHandler;

    private bool _isSelected;

    public bool IsSelected
    {
        get
        {
            return _isSelected;
        }
        set
        {
            _isSelected = value;
            if (SelectionChangedHandler != null)
            {
                SelectionChangedHandler();
            }
        }
    }
    public event System.Action SelectionChangedHandler;

    private bool _hasEnoughItems;

    public bool HasEnoughItems
    {
        get
        {
            return _hasEnoughItems;
        }
        // The handler runs on every set, even when the value is unchanged, so views refresh each
        // time.
        set
        {
            _hasEnoughItems = value;
            if (ItemCountChangedHandler != null)
            {
                ItemCountChangedHandler();
            }
        }
    }
    public event System.Action ItemCountChangedHandler;

    public OrderModel(string orderboardId, int index)
    {
        OrderboardId = orderboardId;
        Index = index;
    }
}
