/// <summary>
/// Checks a PelneVexAction list; adds no checks beyond what DataValidatorAttribute gives.
/// </summary>
public class ProtoActionValidator : DataValidatorAttribute
{
}
