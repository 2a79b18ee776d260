#region Using Directives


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
