using System;

/// <summary>
/// Base of the data validators: marks a proto class or member for the data checks and says how
/// grave a problem it finds is (an error unless the subclass asks for a warning).
/// </summary>
[AttributeUsage(AttributeTargets.Class | AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = true, Inherited = true)]
public class DataValidatorAttribute : Attribute
{
	public DataValidatorProblemSeverity severity;

	public DataValidatorAttribute()
	{
		severity = DataValidatorProblemSeverity.Error;
	}

	public DataValidatorAttribute(DataValidatorProblemSeverity severity)
	{
		this.severity = severity;
	}
}
