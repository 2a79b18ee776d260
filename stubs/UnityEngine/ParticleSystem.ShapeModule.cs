// Stands in for the Unity engine's ParticleSystem.ShapeModule: the shape a system emits from.
namespace UnityEngine
{
	public partial class ParticleSystem
	{
		public struct ShapeModule
		{
			readonly ParticleSystem m_system;

			internal ShapeModule(ParticleSystem system)
			{
				m_system = system;
			}

			/// <summary>The size of the box emitted from.</summary>
			public Vector3 box
			{
				get { return m_system.m_shapeBox; }
				set { m_system.m_shapeBox = value; }
			}
		}
	}
}
