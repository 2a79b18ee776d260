// Stands in for the Unity engine's ParticleSystem.MinMaxCurve: a particle setting's value (here a
// constant).
namespace UnityEngine
{
	public partial class ParticleSystem
	{
		public struct MinMaxCurve
		{
			public MinMaxCurve(float constant)
			{
				this.constant = constant;
			}

			internal float constant { get; set; }

			public float constantMax
			{
				get { return constant; }
				set { constant = value; }
			}
		}
	}
}
