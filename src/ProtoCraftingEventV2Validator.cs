/// <summary>
/// Subclass of ProtoEventV2Validator with an empty body, relying entirely on its base.
/// </summary>
public class ProtoCraftingEventV2Validator : ProtoEventV2Validator
{
}
