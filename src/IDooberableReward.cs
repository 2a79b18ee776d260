using UnityEngine;

/// <summary>
/// Implements rewards that can spawn doobers or burst objects after being granted
/// </summary>
public interface IDooberableReward : IGrantableReward, IViewableReward, IReward {
	/// <summary>
	/// Grants the reward and spawns the doobers. 
	/// </summary>
	/// <param name="uiPosition">Coordinates of our UI nub.</param>
	/// <param name="index">optional, the index of the doober</param>
	void GrantWithDoobers( Vector3 uiPosition, int index = 0);
}
