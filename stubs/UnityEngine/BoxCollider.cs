// Stands in for the Unity engine's BoxCollider: a box (center and size in the object's space)
// that rays are tested against for real.
namespace UnityEngine
{
	public class BoxCollider : Collider
	{
		public BoxCollider()
		{
			size = Vector3.one;
		}

		public Vector3 center { get; set; }

		public Vector3 size { get; set; }

		public override Bounds bounds
		{
			get { return WorldBounds.Of(transform, new Bounds(center, size)); }
		}

		/// <summary>The ray taken into the box's space and met with the box slab by slab.</summary>
		internal override bool Intersect(Ray ray, out float distance)
		{
			distance = 0f;
			Vector3 origin = transform.InverseTransformPoint(ray.origin);
			Vector3 along = transform.InverseTransformPoint(ray.origin + ray.direction) - origin;
			Vector3 min = center - size * 0.5f;
			Vector3 max = center + size * 0.5f;
			float enter = 0f;
			float exit = float.PositiveInfinity;
			for (int axis = 0; axis < 3; axis++)
			{
				float o = origin[axis];
				float d = along[axis];
				if (Mathf.Abs(d) < 1e-8f)
				{
					if (o < min[axis] || o > max[axis])
					{
						return false;
					}
					continue;
				}
				float t1 = (min[axis] - o) / d;
				float t2 = (max[axis] - o) / d;
				if (t1 > t2)
				{
					float swap = t1;
					t1 = t2;
					t2 = swap;
				}
				enter = Mathf.Max(enter, t1);
				exit = Mathf.Min(exit, t2);
				if (enter > exit)
				{
					return false;
				}
			}
			// The parameter counts in lengths of the ray's direction, which is a unit vector in the world.
			distance = enter * ray.direction.magnitude;
			return true;
		}
	}
}
