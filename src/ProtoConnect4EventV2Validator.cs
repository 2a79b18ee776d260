/// <summary>
/// Event validator that inherits everything from ProtoEventV2Validator and adds nothing.
/// </summary>
public class ProtoConnect4EventV2Validator : ProtoEventV2Validator
{
}
