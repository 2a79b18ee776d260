/// <summary>
/// Implements minimal interface for reward objects
/// </summary>
public interface IReward {
	/// <summary>
	/// Gets the itemId of the reward.
	/// </summary>
	/// <value>The item identifier.</value>
	string ItemId {
		// Read-only, like Quantity; every reward interface here extends IReward.
		get;
	}

	/// <summary>
	/// Gets the quantity of the reward.
	/// </summary>
	/// <value>The item identifier.</value>
	int Quantity {
		get;
	}
}
