/// <summary>
/// Checks a ProtoExpression member; adds no checks beyond what DataValidatorAttribute gives.
/// </summary>
public class ProtoExpressionValidator : DataValidatorAttribute
{
}
