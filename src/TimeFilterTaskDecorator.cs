/// <summary>
/// Removes sources from the pool whose items fall outside a configured time window, then passes the
/// pool to the inner builder.
/// </summary>
public class TimeFilterTaskDecorator : AbstractTaskBuilderDecorator
{
    private int _minTime;
    private int _maxTime;

    public TimeFilterTaskDecorator(ProtoOrderTaskBuilder builderData, AbstractOrderTaskBuilder internalBuilder) :
        base(builderData, internalBuilder)
    {
        // The minimum defaults to 0. A maximum of -1 means there is no upper limit.
        _minTime = builderData.minEligibleTimeExpression.EvaluateOrDefault(0);
        _maxTime = builderData.maxEligibleTimeExpression.EvaluateOrDefault(-1);
    }

    public override OrderTask BuildTask(OrderItemSourcePool sourcePool)
    {
        sourcePool.FilterItems(FilterForTime);

        return _internalBuilder.BuildTask(sourcePool);
    }

    /// <summary>
    /// Items not found in the database are kept. The minimum is checked against the from-scratch
    /// creation time, and the maximum against the plain creation time. For example, with a window
    /// of 60 to 300, an item is dropped if its from-scratch time is 50 or its creation time is 400.
    /// </summary>
    private bool FilterForTime(ProtoOrderItemSource source)
    {
        ProtoInventoryItem item = PelneVexDatabase.GetDataByTypeAndId<ProtoInventoryItem>(source.itemId);

        if (item != null)
        {
            if (item.creationTimeFromScratchSeconds < _minTime)
            {
                return false;
            }

            if (_maxTime >= 0 && item.creationTimeSeconds > _maxTime)
            {
                return false;
            }
        }

        return true;
    }

    public static bool IsDataConfiguredForBuilderType(ProtoOrderTaskBuilder data)
    {
        return (!data.minEligibleTimeExpression.IsNullOrEmpty()
             || !data.maxEligibleTimeExpression.IsNullOrEmpty());
    }
}
