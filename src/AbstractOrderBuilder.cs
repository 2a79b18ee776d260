/// <summary>
/// Abstract base for order builders: the static factory picks a concrete subclass from schema
/// flags, CreateOrderItemDictionary assembles the item pool, and subclasses turn that pool into an
/// Order.
/// </summary>
public abstract class AbstractOrderBuilder
{
    protected readonly ProtoOrderSchema _schema;
    public AbstractOrderBuilder(ProtoOrderSchema schema)
    {
        _schema = schema;
    }
    public OrderItemSourcePool CreateOrderItemDictionary(ProtoOrderItemSource[] defaultSources)
    {
        // When useItemsAsOverride is set, the default sources are skipped and the pool holds only
        // the schema's extra sources.
        var itemPool = new OrderItemSourcePool();

        // Add Generic input
        if (!_schema.useItemsAsOverride)
            itemPool.AddAllItemSources(defaultSources);
        
        // Add schema overrides at the end
        itemPool.AddAllItemSources(_schema.extraItemSources);

        return itemPool;
    }
    public static AbstractOrderBuilder InitializeOrderBuilderFromSchema(ProtoOrderSchema schema)
    {
        AbstractOrderBuilder orderBuilder = null;
        
        // The checks run in priority order. A schema with both a target expression and
        // maxCraftTimeSeconds of 30 gets a TargetValueOrderBuilder.
        if (!schema.targetValueExpression.IsNullOrEmpty())
            orderBuilder = new TargetValueOrderBuilder(schema);
        else if (schema.maxCraftTimeSeconds > 0)
            orderBuilder = new TimeLimitedOrderBuilder(schema);
        else if (schema.shouldShareFirstQuantityChosen)
            orderBuilder = new SharedQuantityOrderBuilder(schema);
        else
            orderBuilder =  new DefaultOrderBuilder(schema);

        return orderBuilder;
    }
    protected void TryRandomizeOrderTasks(Order order)
    {
        if (!_schema.skipRandomizeTasks)
        {
            // The loop bound is re-read on each pass and falls back to 5 shuffles. A value of zero
            // or less leaves the tasks in order.
            for (var i = 0; i < PelneVexDatabase.GetSettingOrDefault("OrderboardTasksNumTimesToShuffle", 5); i++)
                order.Tasks.InPlaceShuffle();
        }
    }

    public abstract Order BuildOrder(OrderItemSourcePool itemPool);
    protected abstract void ResetBuilder();
}
