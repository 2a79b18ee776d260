// Stands in for the Unity engine's Physics. There is no physics world here: a ray is met with
// every active collider of the loaded objects whose layer is in the mask, each by its own shape
// (Collider.Raycast); spheres meet no collider.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Physics
	{
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			hitInfo = new RaycastHit();
			RaycastHit[] hits = RaycastAll(ray, maxDistance, layerMask);
			foreach (RaycastHit hit in hits)
			{
				if (hitInfo.collider == null || hit.distance < hitInfo.distance)
				{
					hitInfo = hit;
				}
			}
			return hitInfo.collider != null;
		}

		public static RaycastHit[] RaycastAll(Ray ray, float maxDistance, int layerMask)
		{
			List<RaycastHit> hits = new List<RaycastHit>();
			foreach (Collider collider in Object.FindObjectsOfType<Collider>())
			{
				RaycastHit hit;
				if ((layerMask & (1 << collider.gameObject.layer)) != 0 && collider.Raycast(ray, out hit, maxDistance))
				{
					hits.Add(hit);
				}
			}
			return hits.ToArray();
		}

		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask)
		{
			return new Collider[0];
		}
	}
}
