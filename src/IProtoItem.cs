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
	/// The item's id: the public id field every game data entry has (ProtoData.id).
	/// </summary>
	string id
	{
		get { return (this as ProtoData)?.id; }
	}
}
