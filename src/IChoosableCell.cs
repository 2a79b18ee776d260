/// <summary>
/// Cell that reports whether it applies to a given index and data object.
/// </summary>
public interface IChoosableCell
{
	bool DoesApply( int index, object data );
}
