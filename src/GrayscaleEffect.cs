/*
 * Blends the main camera's rendered frame toward grayscale or sepia by an amount. Static helpers
 * find or add the component, set the amount at once, or tween it. Both materials are static and
 * shared by every instance. They are created on first use and destroyed when any instance is
 * disabled.
 */
using UnityEngine;
using static ZTween;

[ExecuteInEditMode]
[AddComponentMenu("Image Effects/Grayscale Effect")]
public class GrayscaleEffect : MonoBehaviour
{
	[SerializeField]
	public float _Amount;

	[SerializeField]
	public bool _Sepia;

	static Material _graymaterial = null;
	static Material _sepiamaterial = null;

	/// <summary>
	/// Each instance owns one sequence. Set and Begin reset it, so a new value or tween replaces
	/// one already running.
	/// </summary>
	protected Sequence _Tweener = ZTween.CreateSequence();

	protected Material graymaterial
	{
		get
		{
			if (_graymaterial == null) {
				_graymaterial = new Material (Shader.Find ("Hidden/GrayscaleEffect"));
				_graymaterial.hideFlags = HideFlags.DontSave;					
			}
			return _graymaterial;
		}
	}

	protected Material sepiamaterial
	{
		get
		{
			if (_sepiamaterial == null) {
				_sepiamaterial = new Material (Shader.Find ("Hidden/SepiaEffect"));
				_sepiamaterial.hideFlags = HideFlags.DontSave;					
			}
			return _sepiamaterial;
		}
	}
	
	protected Material material
	{
		get
		{
			return _Sepia ? sepiamaterial : graymaterial;
		}
	}
		
	public float Amount
	{
		get { return _Amount; }
		// The setter also switches the component on or off. With an amount of 0 the component is
		// disabled and OnRenderImage stops blitting.
		set { _Amount = value; enabled = _Amount > 0; }
	}

	protected void OnDisable ()
	{
		if (_graymaterial)
		{
			DestroyImmediate (_graymaterial);
		}
		
		if (_sepiamaterial)
		{
			DestroyImmediate(_sepiamaterial);
		}
	}

	protected void Start ()
	{
		if (!SystemInfo.supportsImageEffects)
		{
			enabled = false;
			return;
		}

		// Both materials are built here even if only one is used, and the effect turns off if
		// either shader is unsupported.
		if (!graymaterial.shader.isSupported)
		{
			enabled = false;
			return;
		}

		if (!sepiamaterial.shader.isSupported)
		{
			enabled = false;
			return;
		}
	}

	void OnRenderImage (RenderTexture source, RenderTexture destination)
	{
		material.SetFloat("_Amount", Amount);
		Graphics.Blit (source, destination, material);
	}
	
	public static GrayscaleEffect Apply()
	{
		if (Camera.main != null)
		{
			var effect = Camera.main.gameObject.GetComponent<GrayscaleEffect>();
			if (effect == null)
			{
				effect = Camera.main.gameObject.AddComponent<GrayscaleEffect>();
			}
			return effect;
		}
		return null;
	}

	public static void Set(float value)
	{
		var effect = Apply();
		if (effect != null)
		{
			effect.Amount = value;
			effect._Tweener.Reset();
		}
	}
	
	public static void Begin(float target, float time)
	{
		GrayscaleEffect ge = Apply();
		if (ge != null)
		{
			ge._Tweener.Reset();
			// The setter lambda writes through Amount. A tween that ends at 0 therefore also
			// disables the component.
			ge._Tweener.Custom(ge.gameObject, target, time,
			                           (g, t) => ge.Amount,
			                           (g, f, t, e, r) => { if (ge != null) ge.Amount = e((float)f, (float)t, r); },
			                           Ease.EaseOutExpo);
		}
	}
}
