// Stands in for the Unity engine's LineRenderer: holds its points, widths and colors (draws nothing).
namespace UnityEngine
{
	public class LineRenderer : Renderer
	{
		Vector3[] m_positions = new Vector3[2];

		public bool useWorldSpace { get; set; }

		float startWidth;

		float endWidth;

		Color startColor;

		Color endColor;

		public void SetPosition(int index, Vector3 position)
		{
			// Replaced, never changed in place: a copy of this line may share the array.
			Vector3[] positions = (Vector3[])m_positions.Clone();
			if (index >= positions.Length)
			{
				System.Array.Resize(ref positions, index + 1);
			}
			positions[index] = position;
			m_positions = positions;
		}

		public void SetWidth(float start, float end)
		{
			startWidth = start;
			endWidth = end;
		}

		public void SetColors(Color start, Color end)
		{
			startColor = start;
			endColor = end;
		}
	}
}
