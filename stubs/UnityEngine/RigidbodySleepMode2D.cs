// Stands in for the Unity engine's RigidbodySleepMode2D: how a 2D body starts and sleeps.
namespace UnityEngine
{
	public enum RigidbodySleepMode2D
	{
		StartAwake
	}
}
