/// <summary>
/// Checks a UI proto entry; adds no checks beyond what DataValidatorAttribute gives.
/// </summary>
public class ProtoUIValidator : DataValidatorAttribute
{
}
