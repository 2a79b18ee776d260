/// <summary>
/// Subclass of ProtoQuestValidator that adds no members and so behaves as its base.
/// </summary>
public class ProtoQuestValidator_Game : ProtoQuestValidator
{
}
