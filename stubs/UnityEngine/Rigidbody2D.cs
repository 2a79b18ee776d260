// Stands in for the Unity engine's Rigidbody2D. There is no physics world here: a body holds its
// settings and nothing moves it.
namespace UnityEngine
{
	public class Rigidbody2D : Component
	{
		public Rigidbody2D()
		{
			mass = 1f;
			simulated = true;
			angularDrag = 0.05f;
			gravityScale = 1f;
		}

		public float mass { get; set; }

		public bool simulated { get; set; }

		public float drag { get; set; }

		public float angularDrag { get; set; }

		public float gravityScale { get; set; }

		public RigidbodySleepMode2D sleepMode { get; set; }

		public RigidbodyInterpolation2D interpolation { get; set; }

		public RigidbodyConstraints2D constraints { get; set; }

		/// <summary>Turns the body: nothing moves here.</summary>
		public void AddTorque(float torque)
		{
		}
	}
}
