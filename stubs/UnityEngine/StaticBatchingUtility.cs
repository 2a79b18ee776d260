// Stands in for the Unity engine's StaticBatchingUtility: joins the meshes under an object into
// one batch for drawing. Nothing is drawn here, so there is nothing to join.
namespace UnityEngine
{
	public static class StaticBatchingUtility
	{
		public static void Combine(GameObject staticBatchRoot)
		{
		}
	}
}
