using UnityEngine;

/// <summary>
/// Scales a mesh material's alpha by targetAlpha, always relative to the alpha the material had at
/// Awake.
/// </summary>
public class AnimateMaterialAlpha : MonoBehaviour {
	public float targetAlpha = 1f;

	/// <summary>
	/// Because this starts as NaN, which never equals targetAlpha, the first Update always writes the
	/// colour once.
	/// </summary>
	float _lastTargetAlpha = float.NaN;
	float _originalAlpha = 1f;

	MeshRenderer _meshRenderer;
	Material _material;

	void Awake(){
		_meshRenderer = GetComponent<MeshRenderer> ();
		if (_meshRenderer != null) {
			// The material property returns a per-renderer instance, so other renderers are not
			// affected.
			_material = _meshRenderer.material;
			if (_material != null && _material.HasProperty("_Color")) {
				 _originalAlpha = _material.color.a;
			} else {
				enabled = false;
			}
		}
	}
	
	void Update () {
		if (targetAlpha != _lastTargetAlpha) {
			Color color = _material.color;
			// For example, an original alpha of 0.8 with targetAlpha 0.5 gives 0.4. Values outside
			// 0 to 1 are clamped.
			color.a = _originalAlpha * Mathf.Clamp01(targetAlpha);
			_material.color = color;
			_lastTargetAlpha = targetAlpha;
		}
	}
}
