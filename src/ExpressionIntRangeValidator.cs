/// <summary>
/// The expression member evaluates to a int between min and max, both included; an empty
/// expression counts as defaultValue.
/// </summary>
public class ExpressionIntRangeValidator : DataValidatorAttribute
{
	public int min;
	public int max;
	public int defaultValue;

	public ExpressionIntRangeValidator(int min, int max, int defaultValue)
	{
		this.min = min;
		this.max = max;
		this.defaultValue = defaultValue;
	}
}
