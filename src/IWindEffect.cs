/// <summary>
/// Wind effect generic interface
/// </summary>
public interface IWindEffect {
	/// <summary>
	/// Start and stop are separate calls; callers pair them.
	/// </summary>
	void StartWindEffect();
	void StopWindEffect();
}
