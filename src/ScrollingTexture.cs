/*
 * Scrolls a material's texture offset every frame. Start takes the material from the Renderer or,
 * if there is none, from a UITexture. Update accumulates the offset, wraps it and shapes it before
 * applying it, and OnDestroy sets the offset back to zero.
 */
using UnityEngine;

public class ScrollingTexture : MonoBehaviour
{
	public bool affectAll = false;
	public Vector2 UVAnimationRate = new Vector2(1.0f, 0.0f);
	public Vector2 UVAnimationThreshold = new Vector2(0.0f, 0.0f);
	public Vector2 SinusoidalAmplitude = Vector2.zero;
	public Vector2 UVOffset = Vector2.zero;
	public string TextureName = "_MainTex";

	private Vector2 _uvOffset = Vector2.zero;
	private Material _material;
	private Renderer _renderer;

	// Use this for initialization
	void Start()
	{
		_renderer = GetComponent<Renderer>();

		if (_renderer != null)
		{
			// With affectAll the shared material is edited, so every renderer using it scrolls
			// together. Otherwise Unity's material property gives this renderer its own instance.
			_material = affectAll ? _renderer.sharedMaterial : _renderer.material;
		}
		else
		{
			UITexture uiTexture = this.GetComponent<UITexture>();
			if(uiTexture != null)
			{
				_material = uiTexture.material;
			}
		}

		if (affectAll && _material != null)
		{
			// A shared material keeps its offset between uses, so it starts again from zero here.
			_material.SetTextureOffset(TextureName, Vector2.zero);
		}
	}
	
	// Update is called once per frame
	void Update()
	{
		if (!Application.isPlaying)
			return;

		_uvOffset += (UVAnimationRate * Time.deltaTime);

		// A positive or negative threshold resets that axis to zero once it is passed in that
		// direction, and zero turns wrapping off. Example: rate 1 and threshold 0.5 give 0.6 after
		// 0.6 s, which drops to 0 rather than 0.1.
		if (UVAnimationThreshold.x > 0.0f)
		{
			if (_uvOffset.x > UVAnimationThreshold.x)
				_uvOffset.x = 0.0f;
		}
		else if (UVAnimationThreshold.x < 0.0f)
		{
			if (_uvOffset.x < UVAnimationThreshold.x)
				_uvOffset.x = 0.0f;
		}
		if (UVAnimationThreshold.y > 0.0f)
		{
			if (_uvOffset.y > UVAnimationThreshold.y)
				_uvOffset.y = 0.0f;
		}
		else if (UVAnimationThreshold.y < 0.0f)
		{
			if (_uvOffset.y < UVAnimationThreshold.y)
				_uvOffset.y = 0.0f;
		}

		Vector2 offset = _uvOffset;
		// With a positive amplitude the accumulated value acts as a phase, so the offset swings
		// between -amplitude and +amplitude instead of scrolling.
		if (SinusoidalAmplitude.x > 0.0f)
			offset.x = SinusoidalAmplitude.x * Mathf.Sin(offset.x);
		if (SinusoidalAmplitude.y > 0.0f)
			offset.y = SinusoidalAmplitude.y * Mathf.Sin(offset.y);
		offset += UVOffset;

		if (_material != null)
			_material.SetTextureOffset(TextureName, offset);
	}

	void OnDestroy()
	{
		if (_material != null)
			_material.SetTextureOffset(TextureName, Vector2.zero);
	}
}
