/// <summary>
/// Listener told, through a ReparentMessenger, when a child is added or removed.
/// </summary>
public interface IReparentedChildListener
{
	void OnChildAdded(ReparentMessenger messenger);
	void OnChildRemoved(ReparentMessenger messenger);
}
