// Stands in for the Unity engine's QualitySettings: the drawing quality, held as set.
namespace UnityEngine
{
	public static class QualitySettings
	{
		public static int antiAliasing { get; set; }
	}
}
