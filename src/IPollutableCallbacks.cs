/// <summary>
/// Notified when pollution state changes, with the new state passed as a bool.
/// </summary>
public interface IPollutableCallbacks
{
	void OnPolluteChange(bool isPollute);
}
