public enum HeroState 
{
	/// <summary>
	/// Values run 0 to 4 in order, and IDLE, at 0, is the default state.
	/// </summary>
	IDLE = 0,			// Idle, available to be sent out
	BUSY,				// Busy, on a job, shouldn't be sent on another one
	EXPIRED,			// Expired, on mission too long, its earnings have been stolen, and no hero should be able to overwrite it
	DISPATCHED,			// Was idle, then dispatched by player intervention. In most cases we abuse this state to reduce complexity (no need to wait for response from server before hiding it from stable)
	SAD,				// Hero is sad :(
}
