// Part of the Unity engine stand-in: the world box around a local box under a transform (used by
// Renderer.bounds and Collider.bounds).
namespace UnityEngine
{
	internal static class WorldBounds
	{
		public static Bounds Of(Transform transform, Bounds local)
		{
			Vector3 min = local.min;
			Vector3 max = local.max;
			Bounds result = new Bounds(transform.TransformPoint(min), Vector3.zero);
			for (int i = 1; i < 8; i++)
			{
				Vector3 corner = new Vector3((i & 1) != 0 ? max.x : min.x, (i & 2) != 0 ? max.y : min.y, (i & 4) != 0 ? max.z : min.z);
				result.Encapsulate(transform.TransformPoint(corner));
			}
			return result;
		}
	}
}
