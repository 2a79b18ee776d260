/// <summary>
/// Checks a whole ProtoQuest; adds no checks beyond what DataValidatorAttribute gives.
/// </summary>
public class ProtoQuestValidator : DataValidatorAttribute
{
}
