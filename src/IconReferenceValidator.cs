/// <summary>
/// The member holds the name of an icon. A missing one is an error unless the severity given says warning.
/// </summary>
public class IconReferenceValidator : DataValidatorAttribute
{
	public IconReferenceValidator()
	{
	}

	public IconReferenceValidator(DataValidatorProblemSeverity severity)
		: base(severity)
	{
	}
}
