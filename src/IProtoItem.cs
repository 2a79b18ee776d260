public interface IProtoItem
{
	/// <summary>
	/// An icon name string; settable, unlike the get-only reward members.
	/// </summary>
	string icon
	{
		get;
		set;
	}
}
