/// <summary>
/// Subclass of ProtoInventoryItemValidator that adds no members and so behaves as its base.
/// </summary>
public class ProtoInventoryItemValidator_Game : ProtoInventoryItemValidator
{
}
