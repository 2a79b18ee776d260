// Stands in for the Unity engine's ParticleSystem.EmitParams: the values of particles emitted by
// hand; those not set come from the system.
namespace UnityEngine
{
	public partial class ParticleSystem
	{
		public struct EmitParams
		{
			float m_startSize;
			float m_startLifetime;

			public Vector3 position { get; set; }

			public float startSize
			{
				get { return m_startSize; }
				set
				{
					m_startSize = value;
					startSizeSet = true;
				}
			}

			public float startLifetime
			{
				get { return m_startLifetime; }
				set
				{
					m_startLifetime = value;
					startLifetimeSet = true;
				}
			}

			internal bool startSizeSet { get; private set; }

			internal bool startLifetimeSet { get; private set; }
		}
	}
}
