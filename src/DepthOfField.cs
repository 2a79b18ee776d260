/*
 * A camera image effect that blurs a quarter-resolution copy of the frame and blends it back by
 * depth, with an optional radial tint. OnEnable builds three materials from hidden shaders and
 * disables the component if any shader is unsupported; OnDisable destroys them and clears the
 * camera's depth-texture flag. OnRenderImage downsamples with material 0, then runs horizontal and
 * vertical blur passes with material 1, ping-ponging between two temporary textures. It then
 * composites with pass 0 of material 2, using packed near/far and radial vectors. With no blur it
 * runs pass 1 for radial only, or pass 2 as a plain copy, after which InputChanged disables the
 * component until a setter re-enables it.
 */
using UnityEngine;

/// Depth of Field effect as quad post-process effect.
[ExecuteInEditMode]
[AddComponentMenu ("Image Effects/Depth of Field")]
public class DepthOfField : MonoBehaviour {
	[SerializeField] private float _BlurAmount = 1.0f;
	[SerializeField] private int _BlurIterations = 1;
	[SerializeField] private float _BlurSpread = 1.0f;

	/// <summary>
	/// Each A/B pair marks the start and end of a ramp. DofParam packs A and 1/(B-A), so near
	/// 650/700 gives 650 and 0.02.
	/// </summary>
	[SerializeField] private float _DofNearA = 650; // pixel dist.
	[SerializeField] private float _DofNearB = 700; // pixel dist.
	[SerializeField] private float _DofFarA = 1000; // pixel dist.
	[SerializeField] private float _DofFarB = 1100; // pixel dist.

	[SerializeField] private float	_RadialSizeA = 0.0f; // pixel dist
	[SerializeField] private float	_RadialSizeB = 0.0f; // pixel dist
	[SerializeField] private Vector2 _RadialCenter = new Vector2(0.0f, 0.0f); // 0.0, 0.0 == middle of screen
	[SerializeField] private Color _RadialColor = new Color(0.0f, 0.0f, 0.0f, 0.0f); // 0,0,0,0 == disabled

	private Vector2[] _quadUV;
	private Material[] _material;
	private Camera _camera;

	/// <summary>
	/// Every setter calls InputChanged, so changing any value can enable or disable the component.
	/// </summary>
	public float BlurAmount { get {
			return _BlurAmount; 
		} set {
			_BlurAmount = value; InputChanged(); } 
	}

	public int BlurIterations { get {
			return _BlurIterations; 
		} set {
			_BlurIterations = value; InputChanged(); 
		} 
	}

	public float BlurSpread { get {
			return _BlurSpread; 
		} set {
			_BlurSpread = value; InputChanged(); 
		} 
	}

	public float DofNearA { get {
			return _DofNearA; 
		} set {
			_DofNearA = value; InputChanged(); 
		} 
	}

	public float DofNearB { get {
			return _DofNearB; 
		} set {
			_DofNearB = value; InputChanged(); 
		} 
	}

	public float DofFarA { get {
			return _DofFarA; 
		} set {
			_DofFarA = value; InputChanged(); 
		} 
	}

	public float DofFarB { get {
			return _DofFarB; 
		} set {
			_DofFarB = value; InputChanged(); 
		} 
	}

	public float RadialSizeA { get {
			return _RadialSizeA; 
		} set {
			_RadialSizeA = value; InputChanged(); 
		} 
	}

	public float RadialSizeB { get {
			return _RadialSizeB; 
		} set {
			_RadialSizeB = value; InputChanged(); 
		} 
	}

	public Vector2 RadialCenter { get {
			return _RadialCenter; 
		} set {
			_RadialCenter = value; InputChanged(); 
		} 
	}

	public Color RadialColor { get {
			return _RadialColor; 
		} set {
			_RadialColor = value; InputChanged(); 
		} 
	}

	protected Material material(int i)
	{ 
		// Returns null before the materials are built or for an index past the array.
		return ((_material == null || i >= _material.Length) ? null : _material[i]); 
	}

	void Awake() {
		_camera = GetComponent<Camera>();
	}

	protected void OnEnable() {
		// build resources lazily
		if (_material == null) {
			// The materials are rebuilt on each enable because OnDisable destroys them and nulls
			// the array. DontSave keeps them out of saved scenes.
			_material = new Material[3];
			_material[0] = new Material(Shader.Find("Hidden/DepthOfField0")); _material[0].hideFlags = HideFlags.DontSave;
			_material[1] = new Material(Shader.Find("Hidden/DepthOfField1")); _material[1].hideFlags = HideFlags.DontSave;
			_material[2] = new Material(Shader.Find("Hidden/DepthOfField2")); _material[2].hideFlags = HideFlags.DontSave;
		}

		for (int i = 0; i < _material.Length; i++)
			if (!material(i).shader.isSupported) {
				base.enabled = false;
				return;
			}

		if (_camera != null)
			_camera.depthTextureMode |= DepthTextureMode.Depth;
	}

	protected void OnDisable() {
		if (_material != null)
			for (int i = 0; i < _material.Length; i++)
				DestroyImmediate(_material[i]);

		_material = null;

		if (_camera != null)
			_camera.depthTextureMode &= ~DepthTextureMode.Depth;
	}

	protected void Start() {
		if (!SystemInfo.supportsImageEffects) {
			base.enabled = false;
			return;
		}
		// QuadUV writes into this one array on every call, so each returned array is overwritten
		// by the next call.
		_quadUV = new Vector2[4];
	}

	protected void InputChanged() {
		// enable/disable effect based on input
		if (_BlurAmount > 0)
			base.enabled = true;
		else if (_RadialColor.a > 0)
			base.enabled = true;
		else
			base.enabled = false;
	}

	// Generate vertexes in one dimension from an offset and translation.
	// (Note: Using offset of 0.5 and translation of 1.0 results in a smoothly
	//  transfering blend from one copy to the other.)
	protected Vector2[] QuadUV(float off, float xlate) {
		// With off 0.5 and xlate 0 the corners are (-0.5,-0.5), (-0.5,0.5), (0.5,0.5) and
		// (0.5,-0.5). With xlate 1 every coordinate shifts into the range 0.5 to 1.5.
		_quadUV[0].Set(-off + xlate, -off + xlate);
		_quadUV[1].Set(-off + xlate, off + xlate);
		_quadUV[2].Set(off + xlate, off + xlate);
		_quadUV[3].Set(off + xlate, -off + xlate);
		return _quadUV;
	}

	// a and b should be in texel values
	protected Vector4 RadialParam(int tw, int th)
	{
		// See: DepthOfField1.shader : _RadialParam
		// first two: start and inverse time for in-flight pixels
		// second two: x offset, and y offset

		// NOTE: this is within RadialCenter space, not in pixel space

		float a = Mathf.Max(_RadialSizeA, 0.0f);
		// b is clamped to at least a. When they are equal, 1e20 stands in for an infinite slope so
		// there is no division by zero. For A 10 and B 30 this gives 10 and 0.05, and the third
		// value is the aspect ratio, for example 180/320 = 0.5625.
		float b = Mathf.Max(a, _RadialSizeB);
		float ib = (a == b ? 1e20f : 1f / (b - a));

		return new Vector4(a, ib, (float) th / (float) tw, 1);
	}

	protected Vector4 DofParam()
	{
		// See: DepthOfField1.shader : _DofParam
		// first two: start and inverse distance for near direction
		// second two: start and inverse time for far direction

		float nd = _DofNearA,
		nid = 1f / (_DofNearB - _DofNearA);
		float fs = _DofFarA,
		fid = 1f / (_DofFarB - _DofFarA);

		// With the defaults this packs (650, 0.02, 1000, 0.01).
		return new Vector4(nd, nid, fs, fid);
	}

	void OnRenderImage(RenderTexture source, RenderTexture destination) {
		if (_BlurAmount > 0) { // _BlurAmount = 0 for radial-only access
			// Shifting by 2 quarters each dimension, so 1920x1080 becomes 480x270.
			int width = source.width >> 2;
			int height = source.height >> 2;
			RenderTexture rt = RenderTexture.GetTemporary(width, height, 0);
			RenderTexture rt2 = RenderTexture.GetTemporary(width, height, 0);

			// One full-resolution texel in each direction, for the downsampling taps.
			material(0).SetVector("_tcOffset", new Vector4(-1.0f / (float) source.width, -1.0f / (float) source.height, 1.0f / (float) source.width, 1.0f / (float) source.height));
			Graphics.BlitMultiTap(source, rt, material(0), QuadUV(0.5f, 0.0f));

			// The spread is expressed in quarter-resolution texel units.
			float bs = _BlurSpread / (float) width;
			float bs2 = _BlurSpread / (float) height;

			for (int i = 0; i < _BlurIterations; ++i) {
				material(1).SetVector("offset1", new Vector2(1.3846153846f * bs, 0));
				material(1).SetVector("offset2", new Vector2(3.2307692308f * bs, 0));
				Graphics.BlitMultiTap(rt, rt2, material(1), QuadUV(0.5f, 0.0f));

				material(1).SetVector("offset1", new Vector2(0, 1.3846153846f * bs2));
				material(1).SetVector("offset2", new Vector2(0, 3.2307692308f * bs2));
				// rt2 holds the horizontal result and rt is about to be overwritten, so rt holds
				// the finished blur when the loop ends.
				rt.DiscardContents();
				Graphics.BlitMultiTap(rt2, rt, material(1), QuadUV(0.5f, 1.0f));
			}

			material(2).SetVector("_DofParam", DofParam());
			material(2).SetVector("_RadialParam", RadialParam(width, height));
			material(2).SetVector("_RadialCenter", _RadialCenter);
			material(2).SetVector("_RadialColor", _RadialColor);
			material(2).SetFloat("_BlurAmount", _BlurAmount);
			material(2).SetTexture("_BlurTex", rt);

			Graphics.Blit(source, destination, material(2), 0);
			// The temporaries are released only after the final blit, because _BlurTex refers to
			// rt.
			RenderTexture.ReleaseTemporary(rt);
			RenderTexture.ReleaseTemporary(rt2);
		}else if (_RadialColor.a > 0) {
			// The radial-only path uses the full source size for its aspect ratio.
			material(2).SetVector("_RadialParam", RadialParam(source.width, source.height));
			material(2).SetVector("_RadialCenter", _RadialCenter);
			material(2).SetVector("_RadialColor", _RadialColor);
			Graphics.Blit(source, destination, material(2), 1);
		}else {
			// nothing to apply - just copy buffer
			Graphics.Blit(source, destination, material(2), 2);

			// disable until settings changed
			InputChanged();
		}
	}

	/// <summary>
	/// Finds or adds the effect on the main camera, and returns null when there is no main camera.
	/// </summary>
	public static DepthOfField Apply() {
		if (Camera.main != null) {
			DepthOfField cmd = Camera.main.gameObject.GetComponent<DepthOfField>();
			if (cmd == null)
				cmd = Camera.main.gameObject.AddComponent<DepthOfField>();
			return cmd;
		}
		return null;
	}


}
