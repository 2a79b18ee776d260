/// <summary>
/// The float member lies between min and max, both included.
/// </summary>
public class FloatRangeValidator : DataValidatorAttribute
{
	public float min;
	public float max;

	public FloatRangeValidator(float min, float max)
	{
		this.min = min;
		this.max = max;
	}
}
