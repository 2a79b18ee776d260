// Stands in for the Unity engine's Handheld: the phone's own functions. There is no phone here.
namespace UnityEngine
{
	public static class Handheld
	{
		public static void Vibrate()
		{
		}
	}
}
