/// <summary>
/// Subclass of ProtoEventV2Validator that declares no members of its own.
/// </summary>
public class ProtoLeaderboardEventV2Validator : ProtoEventV2Validator
{
}
