/// <summary>
/// Checks a whole ProtoInventoryItem; adds no checks beyond what DataValidatorAttribute gives.
/// </summary>
public class ProtoInventoryItemValidator : DataValidatorAttribute
{
}
