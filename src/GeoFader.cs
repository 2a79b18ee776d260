using UnityEngine;

/// <summary>
/// Fades an object's geometry while it is busy (a ruin being explored): faded, its renderers are
/// drawn at FadedAlpha; unfaded, at full alpha.
/// </summary>
public class GeoFader : MonoBehaviour
{
	public float FadedAlpha = 0.5f;

	private bool _isFaded = false;

	public bool isFaded
	{
		get { return _isFaded; }
		set
		{
			_isFaded = value;
			float alpha = _isFaded ? FadedAlpha : 1f;
			foreach (Renderer renderer in GetComponentsInChildren<Renderer>(true))
			{
				foreach (Material material in renderer.sharedMaterials)
				{
					if (material != null)
					{
						Color color = material.color;
						color.a = alpha;
						material.color = color;
					}
				}
			}
		}
	}
}
