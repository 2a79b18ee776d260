/// <summary>
/// The member holds a resource path (as Resources.Load takes it). A missing one is an error unless the severity given says warning.
/// </summary>
public class ResourcePathValidator : DataValidatorAttribute
{
	public ResourcePathValidator()
	{
	}

	public ResourcePathValidator(DataValidatorProblemSeverity severity)
		: base(severity)
	{
	}
}
