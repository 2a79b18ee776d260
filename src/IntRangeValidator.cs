/// <summary>
/// The int member lies between min and max, both included.
/// </summary>
public class IntRangeValidator : DataValidatorAttribute
{
	public int min;
	public int max;

	public IntRangeValidator(int min, int max)
	{
		this.min = min;
		this.max = max;
	}
}
