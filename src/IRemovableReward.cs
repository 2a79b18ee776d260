/// <summary>
/// Implements rewards that can be removed
/// </summary>
public interface IRemovableReward : IGrantableReward, IPersistableReward, IViewableReward, IReward {

	/// <summary>
	/// Has this reward been granted to the user
	/// </summary>
	/// <returns><c>true</c> if the reward has been granted, <c>false</c> otherwise</returns>
	bool IsGranted();

	/// <summary>
	/// Remove this reward from the user.
	/// </summary>
	/// <returns>true if the reward was removed or already removed</returns>
	bool Remove();	
}
