// Stands in for the Unity engine's Collider: a shape of an object that rays can meet. There is no
// physics world here (see Physics); a collider holds whether it is on, and a ray is tested
// against the collider itself by its shape (the plain collider has none: nothing is met).
namespace UnityEngine
{
	public class Collider : Component
	{
		bool m_enabled = true;

		public bool enabled
		{
			get { return m_enabled; }
			set { m_enabled = value; }
		}

		/// <summary>The world box around the shape (a point at the object for the plain collider).</summary>
		public virtual Bounds bounds
		{
			get { return new Bounds(transform.position, Vector3.zero); }
		}

		/// <summary>Whether the ray meets this collider within maxDistance; where it first does.</summary>
		public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			hitInfo = new RaycastHit();
			if (!m_enabled || gameObject == null || !gameObject.activeInHierarchy)
			{
				return false;
			}
			float distance;
			if (!Intersect(ray, out distance) || distance > maxDistance)
			{
				return false;
			}
			hitInfo.distance = distance;
			hitInfo.point = ray.GetPoint(distance);
			hitInfo.collider = this;
			return true;
		}

		internal virtual bool Intersect(Ray ray, out float distance)
		{
			distance = 0f;
			return false;
		}
	}
}
