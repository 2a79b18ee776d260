// Stands in for the Unity engine: whether SendMessage wants a receiver.
namespace UnityEngine
{
	public enum SendMessageOptions
	{
		RequireReceiver = 0,
		DontRequireReceiver = 1
	}
}
