/// <summary>
/// Enums naming which parameter a choice fills, how the choice is made, and which proto class
/// localizes it.
/// </summary>
public enum ParamChoiceTarget
{
    None,
    param,
    param2,
};

public enum ParamChoiceType
{
    None,
    RandomWeightedList,
    InventoryDensity,
};

public enum ParamLocClass
{
    None,
    ProtoRuin,
    ProtoHero,
    ProtoInventoryItem,
    ProtoCrop,
    ProtoMillGroup,
    ProtoWorkshopGroup,
};
