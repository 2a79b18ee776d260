/// <summary>
/// Validator attribute with no members of its own beyond DataValidatorAttribute.
/// </summary>
public class ProtoRuinValidator : DataValidatorAttribute
{
}
