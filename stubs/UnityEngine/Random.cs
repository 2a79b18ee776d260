// Stands in for the Unity engine: the shared random number generator.
namespace UnityEngine
{
	public static class Random
	{
		static System.Random s_random = new System.Random();
		static int s_seed;

		public static int seed
		{
			get { return s_seed; }
			set
			{
				s_seed = value;
				s_random = new System.Random(value);
			}
		}

		/// <summary>A float in [0, 1].</summary>
		public static float value
		{
			get { return (float)(s_random.Next(0, 16777217) / 16777216.0); }
		}

		/// <summary>A float in [min, max].</summary>
		public static float Range(float min, float max)
		{
			return min + (max - min) * value;
		}

		/// <summary>An int in [min, max); min when max is not above min.</summary>
		public static int Range(int min, int max)
		{
			return max > min ? s_random.Next(min, max) : min;
		}

		/// <summary>A point inside the circle of radius 1, evenly spread.</summary>
		public static Vector2 insideUnitCircle
		{
			get
			{
				float angle = Range(0f, 2f * Mathf.PI);
				float r = Mathf.Sqrt(value);
				return new Vector2(Mathf.Cos(angle) * r, Mathf.Sin(angle) * r);
			}
		}

		/// <summary>A point inside the sphere of radius 1, evenly spread.</summary>
		public static Vector3 insideUnitSphere
		{
			get
			{
				float z = Range(-1f, 1f);
				float angle = Range(0f, 2f * Mathf.PI);
				float r = Mathf.Sqrt(1f - z * z);
				Vector3 onSphere = new Vector3(r * Mathf.Cos(angle), r * Mathf.Sin(angle), z);
				return onSphere * Mathf.Pow(value, 1f / 3f);
			}
		}
	}
}
