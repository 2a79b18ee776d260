/// <summary>
/// Defines common reward object properties
/// </summary>
public interface IViewableReward : IReward {

	/// <summary>
	/// Gets the proto item selected by itemId.
	/// </summary>
	/// <value>The proto item.</value>
	IProtoItem ProtoItem {
		// Lookup from ItemId to its IProtoItem.
		get;
	}
}
