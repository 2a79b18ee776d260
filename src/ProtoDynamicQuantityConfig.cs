/// <summary>
/// Declares an empty class with no members or serialization attributes.
/// </summary>
public class ProtoDynamicQuantityConfig
{
}
