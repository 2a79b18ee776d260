// Stands in for the Unity engine: a coroutine waits for the next fixed update.
namespace UnityEngine
{
	public sealed class WaitForFixedUpdate : YieldInstruction
	{
	}
}
