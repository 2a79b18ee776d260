/// <summary>
/// The expression member evaluates to a float between min and max, both included; an empty
/// expression counts as defaultValue.
/// </summary>
public class ExpressionFloatRangeValidator : DataValidatorAttribute
{
	public float min;
	public float max;
	public float defaultValue;

	public ExpressionFloatRangeValidator(float min, float max, float defaultValue)
	{
		this.min = min;
		this.max = max;
		this.defaultValue = defaultValue;
	}
}
