#region Using Directives

using System.Collections.Generic;

#endregion // Using Directives


/// <summary>
/// Values come from position, craft is 0 and misc is 6, so inserting a member renumbers those after
/// it.
/// </summary>
public enum OrderItemSourceType
{
    craft,          // Crafted at a workshop
    poi,            // Collected POI - resulting in a single resource
    poiCraft,       // Collect POI - resulting in all resources required by a crafted good    
    animal,         // Collected animal - resulting in all of the animal's goods
    crop,           // Collected crop - resulting in the crop's harvest goods, or all goods of a group map
    tree,           // Collected tree - resulting in all of the tree's goods
    misc,           // Junk or other items
};

/// <summary>
/// Default is 0, so default(OrderBuilderType) is Default.
/// </summary>
public enum OrderBuilderType
{
    Default,
    TimeLimited,
};

/// <summary>
/// The plain orderboard. After each delivery its truck is away for the board's delivery wait, and
/// no order can be filled until it is back.
/// </summary>
public class Orderboard : AbstractOrderboard
{
    private const string FILL_COOLDOWN_END_KEY = "fillCooldownEnd";

    public static event OrderboardOrderEvent OrdersAdjusted;

    private long _fillCooldownEndTimeSeconds;

    private bool _isInFillCooldown;

    public Orderboard(ProtoOrderboard data) : base(data)
    {
    }

    /// <summary>
    /// When the truck is back; 0 when it is not away.
    /// </summary>
    public long FillCooldownEndTimeSeconds
    {
        get { return _fillCooldownEndTimeSeconds; }
    }

    public override bool CanFillOrders()
    {
        return base.CanFillOrders() && SVTime.CurrentUnix() >= _fillCooldownEndTimeSeconds;
    }

    protected override void OnOrderFilled(int index, Order order)
    {
        base.OnOrderFilled(index, order);
        if (_data.deliveryWaitSeconds > 0f)
        {
            _fillCooldownEndTimeSeconds = SVTime.CurrentUnix() + (long)_data.deliveryWaitSeconds;
            _isInFillCooldown = true;
        }
    }

    public override void UpdateOrderboard()
    {
        base.UpdateOrderboard();
        if (_isInFillCooldown && SVTime.CurrentUnix() >= _fillCooldownEndTimeSeconds)
        {
            EndFillCooldown();
        }
    }

    /// <summary>
    /// Brings the truck back now.
    /// </summary>
    public void EndFillCooldown()
    {
        _fillCooldownEndTimeSeconds = 0;
        if (_isInFillCooldown)
        {
            _isInFillCooldown = false;
            RaiseCooldownEnded(Id);
        }
    }

    public override BlobSaveDictionary GetBlobDataToSave()
    {
        BlobSaveDictionary blob = base.GetBlobDataToSave();
        blob.Add(FILL_COOLDOWN_END_KEY, _fillCooldownEndTimeSeconds);
        return blob;
    }

    public override void RestoreFromBlobData(Dictionary<string, object> membersAndValues)
    {
        base.RestoreFromBlobData(membersAndValues);
        _fillCooldownEndTimeSeconds = membersAndValues.GetOrDefault<long>(FILL_COOLDOWN_END_KEY, 0L);
        _isInFillCooldown = _fillCooldownEndTimeSeconds > 0;
    }
}
