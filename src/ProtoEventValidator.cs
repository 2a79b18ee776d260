/// <summary>
/// Checks a whole ProtoEvent; adds no checks beyond what DataValidatorAttribute gives.
/// </summary>
public class ProtoEventValidator : DataValidatorAttribute
{
}
