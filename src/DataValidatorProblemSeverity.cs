/// <summary>
/// Two severities for data validation problems: Warning is 0 and Error is 1.
/// </summary>
public enum DataValidatorProblemSeverity
{
	Warning,
	Error
}
