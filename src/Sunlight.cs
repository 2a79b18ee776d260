/*
 * Turns the camera on this object into a shadow-map renderer and pushes sun lighting values to
 * global shader properties, in edit mode too. Start creates a square depth RenderTexture,
 * publishes it as _ShadowMap and renders into it with a replacement shader. Update sends the
 * camera matrices and lighting values each frame. The static _currentInstance lets only the most
 * recently started instance push values, and a newly started instance first releases the previous
 * one's texture.
 */
using UnityEngine;

[ExecuteInEditMode]
public class Sunlight : MonoBehaviour
{
    public Color color;
    public float DirectLightIntensity;
    public float DirectLightWrap = 0.15f;
    public float HemiAmbientIntensity = 0.65f;
    public float HemiAmbientSqueeze;
    public float shadowBias;
    public int shadowMapSize;
    public Shader replacementShader;

    public Color HemiAmbientSky;
    public Color HemiAmbientGround;
    
    public Vector3 worldCameraPos;

    private Camera renderCamera;

    
    void Start()
    {
        // Start with a fresh state
        if (_currentInstance != null)
        {
            _currentInstance.CleanupRenderTexture();
        }
        
        _currentInstance = this;
        
        // A square depth target with a 24-bit depth buffer, sized by shadowMapSize.
        RenderTexture ShadowTexture = new RenderTexture(shadowMapSize, shadowMapSize, 24, RenderTextureFormat.Depth);
        
        Shader.SetGlobalTexture("_ShadowMap", ShadowTexture);
        
        renderCamera = gameObject.GetComponent<Camera>();

        // Detaches any earlier target before assigning the new one.
        if(renderCamera.targetTexture != null)
        {
            renderCamera.targetTexture.DiscardContents();
            renderCamera.targetTexture = null;
        }
        renderCamera.targetTexture = ShadowTexture;
        renderCamera.SetReplacementShader( replacementShader, null);
    }

    
    /// <summary>
    /// Only the current instance cleans up, so destroying an older instance leaves the live shadow
    /// map in place.
    /// </summary>
    void OnDestroy()
    {
        if (_currentInstance == this)
        {
            CleanupRenderTexture();
        }
    }

    
    
    void CleanupRenderTexture()
    {
        if (renderCamera != null && renderCamera.targetTexture != null)
        {
            RenderTexture oldTexture = renderCamera.targetTexture;
            oldTexture.DiscardContents();
            renderCamera.targetTexture = null;
            oldTexture.Release();
            // Destroy is not allowed outside play mode, so the editor path uses DestroyImmediate.
            if (Application.isPlaying) Destroy(oldTexture); else DestroyImmediate(oldTexture);
            // Disables the camera so that it no longer renders without a target.
            renderCamera.enabled = false;
        }
        Shader.SetGlobalTexture("_ShadowMap", null);
        _currentInstance = null;
    }
    
    private static Sunlight _currentInstance = null;

   
    void Update()
    {
        if(_currentInstance == this && renderCamera != null)
        {
            Shader.SetGlobalMatrix("_WorldToSunlight", renderCamera.worldToCameraMatrix);
            Shader.SetGlobalMatrix("_SunlightProjection", renderCamera.projectionMatrix);
            // Each channel is squared, then scaled: color 0.5 with intensity 2 gives 0.5. The w
            // component carries shadowBias / 100, so a bias of 2 gives 0.02.
            Shader.SetGlobalVector("_LightColor", new Vector4(color.r*color.r*DirectLightIntensity,
                                                              color.g*color.g*DirectLightIntensity,
                                                              color.b*color.b*DirectLightIntensity,
                                                              shadowBias*0.01f));
            Shader.SetGlobalFloat("G_DIRWRAP", DirectLightWrap);
            Shader.SetGlobalFloat("G_HEMIINT", HemiAmbientIntensity);
            Shader.SetGlobalFloat("G_HEMISQZ", HemiAmbientSqueeze);
            Shader.SetGlobalColor("G_HEMICOL1", HemiAmbientSky);
            Shader.SetGlobalColor("G_HEMICOL2", HemiAmbientGround);
            Shader.SetGlobalVector("G_CAMPOS", worldCameraPos);
            Shader.SetGlobalFloat("_ShadMapSize", shadowMapSize);
            // Negating forward gives the direction from a surface toward the light.
            Shader.SetGlobalVector("G_DIRLIGHT1VEC", -transform.forward);
        }
    }
}
