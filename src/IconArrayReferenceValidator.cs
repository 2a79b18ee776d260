/// <summary>
/// Checks that each entry of an array names an icon; adds no checks beyond what DataValidatorAttribute gives.
/// </summary>
public class IconArrayReferenceValidator : DataValidatorAttribute
{
}
