/// <summary>
/// The member holds a Range whose bounds are of the given type; its Min must not exceed its Max.
/// </summary>
public class RangeValidator : DataValidatorAttribute
{
	public enum RangeType
	{
		intType,
		floatType,
	}

	public RangeType rangeType;

	public RangeValidator(RangeType rangeType)
	{
		this.rangeType = rangeType;
	}
}
