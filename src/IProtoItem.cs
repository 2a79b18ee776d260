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

	/// <summary>
	/// The item's id: the id field of the game data entry behind it.
	/// </summary>
	string id
	{
		get { return (this as ProtoData)?.id; }
	}
}
