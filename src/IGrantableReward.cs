/// <summary>
/// Implements rewards that can be granted
/// </summary>
public interface IGrantableReward : IViewableReward, IReward {
	/// <summary>
	/// Grant this reward to the user
	/// </summary>
	/// <param name="allowMaxOverflow">Restricted mode, won't grant rewards beyond limits</param>
	/// <returns>true if the reward was granted</returns>
	bool Grant(bool allowMaxOverflow = false);
}
