/// <summary>
/// Uses the same building path as the random weighted builder, but always takes the pool's
/// highest-weighted item instead of a random one.
/// </summary>
public class MaxWeightTaskBuilder : RandomWeightedTaskBuilder
{
    public MaxWeightTaskBuilder(ProtoOrderTaskBuilder builderData) : base(builderData)
    {
    }

    protected override ProtoOrderItemSource ChooseItem(OrderItemSourcePool sourcePool)
    {
        return sourcePool.GetHighestWeightedItem();
    }
}
