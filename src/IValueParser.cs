/// <summary>
/// Allows objects to be parsed from a string delimted representation
/// </summary>
public interface IValueParser
{
	/// <summary>
	/// Returns false when the split values cannot be parsed.
	/// </summary>
	bool Parse( string[] unparsedValues );
}
