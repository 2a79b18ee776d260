/// <summary>
/// Checks that each entry of an array names a resource path; adds no checks beyond what DataValidatorAttribute gives.
/// </summary>
public class ResourcePathArrayValidator : DataValidatorAttribute
{
}
