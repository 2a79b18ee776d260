/*
 * Keeps a 3D mesh renderer that sits inside a UI panel clipped and sorted with that panel by
 * writing shader parameters on its materials. Start swaps in the chosen shader, and in play mode
 * it first copies each material into a suffixed instance with a fixed center, size and radius; it
 * then runs Update once at once. Update runs every frame, and in edit mode too. It swaps shaders
 * to or from their soft-clip variants and pushes scale, tint and render queue only when they
 * change. It also writes the panel clip rectangle in viewport terms and a matrix into
 * ClippingSpace.
 */
using System;
using UnityEngine;

[RequireComponent (typeof(Renderer))]
[ExecuteInEditMode]
public class Clipped3DModel : MonoBehaviour
{
    /// <summary>
    /// Opaque white by default. _previousTint starts as all-zero, so the first Update always pushes
    /// this value to _Tint.
    /// </summary>
    public Color tint = new Color(1.0f, 1.0f, 1.0f, 1.0f);
    
    [SerializeField]
    public string shaderNameOverride;
    
    /// <summary>
    /// Written to _Center once in Start; Update overwrites _Center while ClippingSpace has a
    /// UIWidget.
    /// </summary>
    public Vector3 CenterPos;

    public float Radius;
    
    public bool UseRect;

    /// <summary>
    /// Written to _Size once in Start; with a widget clip space, half of it scales the widget size
    /// instead.
    /// </summary>
    public Vector2 RectSize;
    
    public Transform ClippingSpace;
    
    /// <summary>
    /// Together with _clipSpaceWidget, this lets GetComponent run only when the ClippingSpace
    /// reference changes.
    /// </summary>
    private Transform _previousClipSpace;
    
    private UIWidget _clipSpaceWidget;
    
    /// <summary>
    /// When set and it has a draw call, the model's render queue follows that draw call instead of
    /// the panel's end.
    /// </summary>
    public UIWidget DrawCallTarget;
    
    public int RenderQueueAddAmount = 1;
    
    private UIPanel _panel;
    
    private Material[] _materials;
    
    private Transform _cachedTransform;
    
    private Renderer _renderer;
    
    private Color _previousTint;
    
    private Vector3 _previousScale;
    
    /// <summary>
    /// Starts at 0, so the first Update always assigns a render queue to every material.
    /// </summary>
    private int _previousRenderQueue;
    
    private int _panelSizeXProperty;
    
    private int _panelSizeYProperty;
    
    private int _panelOffsetProperty;
    
    private int _panelSharpnessProperty;

    private int _scaleProperty;
    
    private int _tintProperty;
    
    private int _spaceMatrixProperty;

    /// <summary>
    /// Pixel size adjustment times screen pixels, read once in Start; used to turn the clip size
    /// into a fraction of the screen.
    /// </summary>
    private float _virtualScreenWidth;
    
    private float _virtualScreenHeight;

    public int framesSinceNewMaterial = 0;

    /// <summary>
    /// Static, so the last instance to run Update sets both debug values for all instances.
    /// </summary>
    public static Vector2 debugBottomLeft;

    public static Vector2 debugSharpness;

    /// <summary>
    /// Null until Start has run, since only Start fills _renderer.
    /// </summary>
    public Renderer renderer { get { return _renderer; } }
    private Transform cachedTransform { get { if (_cachedTransform == null) _cachedTransform = transform; return _cachedTransform; } }

    /// <summary>
    /// Shader.Find returns null when no shader has the name, and that null is assigned to each new
    /// instance in Start.
    /// </summary>
    public Shader GetShaderToUse()
    {
        string nameToLoad = shaderNameOverride;
        if (string.IsNullOrEmpty(nameToLoad))
        {
            if (UseRect)
            {
                nameToLoad = "StoryVille/UI/RectUnlitModel";
            }
            else
            {
                nameToLoad = "StoryVille/UI/UnlitModel";
            }
        }
        
        return Shader.Find(nameToLoad);
    }

    /// <summary>
    /// Example: draw call queue 3000 with add amount 1 gives 3001. Without a target, a start of
    /// 3000 with 2 panel draw calls gives 3003, after every panel draw call.
    /// </summary>
    private int GetRenderQueue()
    {
        if (DrawCallTarget != null && DrawCallTarget.drawCall != null)
        {
            return DrawCallTarget.drawCall.renderQueue + RenderQueueAddAmount;
        }
        else
        {
            return _panel.startingRenderQueue + _panel.drawCalls.Count + RenderQueueAddAmount;
        }
    }
    
    public void Start()
    {
        _panel = UIPanel.Find(transform);
        _renderer = GetComponent<Renderer>();

        framesSinceNewMaterial = 0;
        _materials = _renderer.sharedMaterials;
        _cachedTransform = transform;
        _virtualScreenWidth = UIRoot.GetPixelSizeAdjustment(gameObject) * Screen.width;
        _virtualScreenHeight = UIRoot.GetPixelSizeAdjustment(gameObject) * Screen.height;
        // Property IDs are cached so the per-frame setters skip string lookups.
        _scaleProperty = Shader.PropertyToID("_Scale");
        _tintProperty = Shader.PropertyToID("_Tint");
        _panelSizeXProperty = Shader.PropertyToID("_PanelSizeX");
        _panelSizeYProperty = Shader.PropertyToID("_PanelSizeY");
        _panelOffsetProperty = Shader.PropertyToID("_PanelOffset");
        _panelSharpnessProperty = Shader.PropertyToID("_PanelSharpness");
        _spaceMatrixProperty = Shader.PropertyToID("_ClipMatrix");

        int centerHash = Shader.PropertyToID("_Center");
        int radiusHash = Shader.PropertyToID("_Radius");
        int sizeHash = Shader.PropertyToID("_Size");

        // In edit mode nothing is instanced, so the per-frame updates change the shared materials
        // themselves.
        if (Application.isPlaying)
        {
            for (int matIndex = 0; matIndex < _materials.Length; ++matIndex)
            {
                // The suffix marks a material that is already an instance, so it is not copied
                // again.
                if (_materials[matIndex] != null && !_materials[matIndex].name.EndsWith("_headShader"))
                {
                    Material materialInstance = Instantiate(_materials[matIndex]) as Material;
                    materialInstance.name = _materials[matIndex].name + "_headShader";
                    materialInstance.shader = GetShaderToUse();
                    // The w component is 0 here, and RectSize gets zero z and w.
                    materialInstance.SetVector(centerHash, new Vector4(CenterPos.x, CenterPos.y, CenterPos.z));
                    materialInstance.SetVector(sizeHash, new Vector4(RectSize.x, RectSize.y));
                    materialInstance.SetFloat(radiusHash, Radius);
                    _materials[matIndex] = materialInstance;
                }
            }
            // Assigning the array back is what makes the renderer use the instances.
            _renderer.sharedMaterials = _materials;
        }
        
        // Running Update at once means the first frame is drawn with tint, queue and clip values
        // already set.
        Update();
    }
    
    private void Update()
    {
        framesSinceNewMaterial++;
        // With no panel, nothing is updated, not even the ClippingSpace matrix.
        if (_panel == null) return;
        
        if (_materials != null)
        {
            // remove or add soft clip code to material shader name in lieu of 
            // reimplimenting the clipping logic in the shader code
			for(int i=0; i<_materials.Length; ++i)
			{
	            // Example: "Foo" becomes "Foo (SoftClip)" while clipping is on and returns to
	            // "Foo" when it is off. The Contains check stops the suffix from being added
	            // twice.
	            if (_panel.clipping != UIPanel.ClippingStyle.None && _materials[i] != null)
	            {
	                if(!_materials[i].shader.name.Contains(" (SoftClip)"))
	                    _materials[i].shader = Shader.Find(_materials[i].shader.name + " (SoftClip)");
	            }
	            else if (_materials[i] != null && _materials[i].shader.name.Contains(" (SoftClip)"))
	            {
	                _materials[i].shader = Shader.Find(_materials[i].shader.name.Replace(" (SoftClip)", string.Empty));
	            }
			}
			// Only skinned renderers get _Scale, and only when the world scale has changed.
			if(renderer is SkinnedMeshRenderer && _previousScale != cachedTransform.lossyScale)
			{
				_previousScale = cachedTransform.lossyScale;

				for(int i=0; i<_materials.Length; ++i)
				{
					if(_materials[i] != null)
						_materials[i].SetVector(_scaleProperty, _previousScale);
				}
			}
            if (_previousTint != tint)
            {
                _previousTint = tint;
                for (int i = 0; i < _materials.Length; ++i)
                {
                    if (_materials[i] != null)
                        _materials[i].SetColor(_tintProperty, _previousTint);
                }
            }
            if (_previousRenderQueue != GetRenderQueue())
            {
                _previousRenderQueue = GetRenderQueue();
                for (int i = 0; i < _materials.Length; ++i)
                {
                    if (_materials[i] != null)
                        _materials[i].renderQueue = _previousRenderQueue;
                }
            }
        }
        
        if (_panel.clipping != UIPanel.ClippingStyle.None)
        {
            // The region is center x, center y, width, height. Width 400 with softness 20 gives
            // 20; softness 0 keeps 1000.
            Vector2 sharpness = _panel.clipSoftness;
            Vector2 v = new Vector2(1000f, 1000f);  // never fade
            if (sharpness.x > 0.0f)
                v.x = _panel.finalClipRegion.z / sharpness.x;
            if (sharpness.y > 0.0f)
                v.y = _panel.finalClipRegion.w / sharpness.y;
            
            // These are the left and bottom edges. Center 0 with width 400 gives -200.
            float u = _panel.finalClipRegion.x - 0.5f * _panel.finalClipRegion.z;
            float u2 = _panel.finalClipRegion.y - 0.5f * _panel.finalClipRegion.w;
			
            // Maps the bottom-left corner from panel space to world space, then to the main UI
            // camera's 0 to 1 viewport.
            Vector2 offset = UICamera.mainCamera.WorldToViewportPoint(_panel.cachedTransform.TransformPoint(u, u2, 0));
            
			debugBottomLeft = offset;
			debugSharpness = v;
			
			for(int i=0; i<_materials.Length; ++i)
			{
	            if (_materials[i] != null)
	            {
	                // Example: width 400 on an 800-wide virtual screen gives 0.5.
	                _materials[i].SetFloat(_panelSizeXProperty, _panel.finalClipRegion.z / _virtualScreenWidth);
	                _materials[i].SetFloat(_panelSizeYProperty, _panel.finalClipRegion.w / _virtualScreenHeight);
	                _materials[i].SetVector(_panelOffsetProperty, offset);
	                _materials[i].SetVector(_panelSharpnessProperty, v);
	            }
			}
        }
        
        if (ClippingSpace != _previousClipSpace)
        {
            _clipSpaceWidget = ClippingSpace != null ? ClippingSpace.GetComponent<UIWidget>() : null;
            _previousClipSpace = ClippingSpace;
        }

        if (ClippingSpace != null)
        {
            for(int i=0; i<_materials.Length; ++i)
            {
                if (_materials[i] != null)
                {
                    Transform ourTransform = cachedTransform;
                    
                    // Maps this object's local space into the local space of ClippingSpace.
                    Matrix4x4 spaceMatrix = ClippingSpace.worldToLocalMatrix * ourTransform.localToWorldMatrix;
                    _materials[i].SetMatrix(_spaceMatrixProperty, spaceMatrix);
                    
                    if (_clipSpaceWidget != null)
                    {
                        // Only the world x and y gap from this object to the clip space counts;
                        // the gap is then turned into this object's local axes.
                        Vector2 spacePosition = new Vector2(ClippingSpace.position.x, ClippingSpace.position.y);
                        Vector2 ourPosition = new Vector2(cachedTransform.position.x, cachedTransform.position.y);
                        Vector3 positionDiff = new Vector3(spacePosition.x - ourPosition.x, spacePosition.y - ourPosition.y);
                        
                        Vector3 adjustedCenter = cachedTransform.InverseTransformVector(positionDiff);
                        // _Size becomes the widget size times half of RectSize.
                        Vector2 halfRectSize = RectSize * 0.5f;
                        
                        _materials[i].SetVector("_Center", adjustedCenter);
                        // Example: widget size (200,100) with RectSize (1,1) gives (100,50).
                        _materials[i].SetVector("_Size", Vector2.Scale(_clipSpaceWidget.localSize, halfRectSize));
                    }
                }
            }

        }
    }
}
