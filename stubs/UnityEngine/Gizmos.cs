// Stands in for the Unity engine's Gizmos: editor-only drawing aids. There is no editor here.
namespace UnityEngine
{
	public static class Gizmos
	{
		public static void DrawLine(Vector3 from, Vector3 to)
		{
		}

		public static void DrawWireSphere(Vector3 center, float radius)
		{
		}
	}
}
