/*
 * Changes how scene objects render and can put them back. It either swaps renderers' materials for
 * copies on fade, highlight or tint shaders, or swaps meshes for copies with rewritten vertex
 * colors. Static dictionaries remember which material or mesh each renderer or copy came from, so
 * the matching restore call can reinstate the original. Material state is shared: SetTransparency,
 * SetUnhighlighted and SetUntinted all restore the same saved original, whichever effect applied
 * it. Shaders are loaded on first use and then kept.
 */
using UnityEngine;
using System.Collections.Generic;

public class TextureHelper : MonoBehaviour {

	private static Shader transparentShader = null;
	private static Shader normalShader = null;
	private static Shader highlightShader = null;
	private static Shader opaqueHighlightShader = null;
	private static Shader etcHighlightShader = null;
	private static Shader tintShader = null;
	private static Shader opaqueTintShader = null;
	private static Shader etcTintShader = null;
	/// <summary>
	/// Default used by the one-argument SetHighlighted overload.
	/// </summary>
	private static Color highlightColor = new Color(0.1425f, 0.2075f, 0.0525f, 0);

	/// <summary>
	/// Multiplier for vertex colors in GetPollutedMesh; meshes without enough vertex colors get it
	/// as a flat color.
	/// </summary>
	private static Color32 PollutedTint = new Color32(184, 184, 184, 255);
	/// <summary>
	/// Maps a source mesh to its tinted copy, so each distinct mesh is copied and recolored only
	/// once however many objects share it.
	/// </summary>
	private static Dictionary<Mesh, Mesh> _pollutedMeshes = new Dictionary<Mesh, Mesh>();
	/// <summary>
	/// Maps a copy back to its source mesh. ShiftColor and GetPollutedMesh fill it, and RestoreMesh
	/// and UntintObject read it; entries are never removed.
	/// </summary>
	private static Dictionary<Mesh, Mesh> _originalMeshes = new Dictionary<Mesh, Mesh>();
	/// <summary>
	/// Stores the material a renderer had before its first change, only once, so stacked effects
	/// still restore the true original. The entry is removed on restore.
	/// </summary>
	private static Dictionary<Renderer, Material> _originalMaterial = new Dictionary<Renderer, Material>();
	/// <summary>
	/// Per-renderer tint material, reused by repeated SetTinted calls so that only the color
	/// changes instead of a new copy being made each call.
	/// </summary>
	private static Dictionary<Renderer, Material> _tintedMaterial = new Dictionary<Renderer, Material>();

	
	/// <summary>
	/// Each shader loads only while its field is null, so calling this before every operation is
	/// cheap.
	/// </summary>
	private static void LoadShadersIfNeeded()
	{
		if(transparentShader == null)
		{
			transparentShader = SVAssetManager.Load<Shader>("Shaders/AlphaWithFade");
		}
		if (normalShader == null) {
			normalShader = SVAssetManager.Load<Shader> ("Shaders/UnlitTransparentColored");
		}
		if (highlightShader == null) {
			highlightShader = SVAssetManager.Load<Shader> ("Shaders/HighlightSprite");
		}
		if (opaqueHighlightShader == null) {
			opaqueHighlightShader = SVAssetManager.Load<Shader> ("Shaders/UnlitColoredHighlight");
		}
		if (etcHighlightShader == null) {
			etcHighlightShader = SVAssetManager.Load<Shader> ("Shaders/ETCAlpha/HighlightSpriteETCAlpha");
		}
		if (tintShader == null) {
			tintShader = SVAssetManager.Load<Shader>("Shaders/TintSprite");
		}
		if (opaqueTintShader == null) {
			opaqueTintShader = SVAssetManager.Load<Shader> ("Shaders/UnlitColoredTint");
		}
		if (etcTintShader == null) {
			etcTintShader = SVAssetManager.Load<Shader> ("Shaders/ETCAlpha/TintSpriteETCAlpha");
		}
	}

	public static void SetTransparency(GameObject target, float alpha)
	{
		MeshRenderer[] list = target.GetComponentsInChildren<MeshRenderer>();
		
		if(list.Length > 0)
		{
			LoadShadersIfNeeded();
		}
		
		foreach(MeshRenderer m in list)
		{
			// Any alpha below 1 applies the fade shader. An alpha of 1 or more restores the saved
			// material instead of setting a fade of 1.
			if(alpha < 1)
			{
                if (!_originalMaterial.ContainsKey(m))
                {
                    _originalMaterial[m] = m.sharedMaterial;
                }
                // Copies the current shared material, which may already be an earlier fade copy.
                // Each call therefore makes a new material, while the saved original stays
                // untouched.
                Material targetMaterial = Instantiate(m.sharedMaterial) as Material;
                targetMaterial.shader = transparentShader;
                targetMaterial.SetFloat( "_Fade", alpha );
                m.sharedMaterial = targetMaterial;
			}
			else
			{
				if (_originalMaterial.ContainsKey(m))
				{
					m.sharedMaterial = _originalMaterial[m];
					_originalMaterial.Remove(m);
				}
			}
		}
	}

	public static void SetHighlighted(GameObject target) {
		SetHighlighted (target, highlightColor);
	}

	public static void SetHighlighted(GameObject target, Color newColor) {
		LoadShadersIfNeeded ();

		Renderer[] list = target.GetComponentsInChildren<Renderer>();
		
		foreach(Renderer m in list) {
			// Renderers whose name contains Expansion_Grass, and renderers with a ParticleSystem,
			// keep their materials.
			if(m.name.Contains("Expansion_Grass")){
				continue;
			}
			if(m.GetComponent("ParticleSystem") != null){
				continue;
			}

            if(!_originalMaterial.ContainsKey(m))
            {
                _originalMaterial[m] = m.sharedMaterial;
            }
            Material targetMaterial = Instantiate(m.sharedMaterial) as Material;
			// The shader is chosen from the current shader name. Names containing ETCAlpha or
			// "Texture with Vetex Color" get matching highlight variants; everything else gets the
			// sprite highlight.
			if (targetMaterial.shader.name.IndexOf("ETCAlpha") != -1){
				targetMaterial.shader = etcHighlightShader;
			}else if(targetMaterial.shader.name.IndexOf("Texture with Vetex Color") != -1){
				targetMaterial.shader = opaqueHighlightShader;
			}else{
				targetMaterial.shader = highlightShader;
			}
            targetMaterial.SetColor( "_HighlightColor", newColor );
			// Keeps the draw order of the replaced material on the new copy.
			targetMaterial.renderQueue = m.sharedMaterial.renderQueue;
			m.sharedMaterial = targetMaterial;
		}
	}
	
	public static void SetUnhighlighted(GameObject target)	{
		LoadShadersIfNeeded ();

		Renderer[] list = target.GetComponentsInChildren<Renderer>();
		
		foreach(Renderer m in list) {
			if (_originalMaterial.ContainsKey(m)) {
				m.sharedMaterial = _originalMaterial[m];
				_originalMaterial.Remove(m);
			}
		}
	}

	public static void SetTinted(GameObject target, Dictionary<GameObject, Color> newColors){
		LoadShadersIfNeeded ();
		
		Renderer[] list = target.GetComponentsInChildren<Renderer>();
		
		foreach(Renderer m in list) {
			if(m.GetComponent("ParticleSystem") != null){
				continue;
			}
			
			if(!_originalMaterial.ContainsKey(m)) {
				_originalMaterial[m] = m.sharedMaterial;
			}
			Material targetMaterial = null;
			// The first tint of a renderer creates and caches its material; later calls only
			// update _TintColor on that cached copy.
			if(!_tintedMaterial.TryGetValue(m, out targetMaterial)){
				targetMaterial = Instantiate(m.sharedMaterial) as Material;
				if (targetMaterial.shader.name.IndexOf("ETCAlpha") != -1){
					targetMaterial.shader = etcTintShader;
				}else if(targetMaterial.shader.name.IndexOf("Texture with Vetex Color") != -1){
					targetMaterial.shader = opaqueTintShader;
				}else{
					targetMaterial.shader = tintShader;
				}
				targetMaterial.renderQueue = m.sharedMaterial.renderQueue;
				m.sharedMaterial = targetMaterial;
				_tintedMaterial[m] = targetMaterial;		
			}
			m.sharedMaterial = targetMaterial;
			Color tintColor = Color.white;
			// Renderers whose GameObject is not a key in newColors get white.
			if(!newColors.TryGetValue(m.gameObject, out tintColor)){
				tintColor = Color.white;
			}
			targetMaterial.SetColor("_TintColor", tintColor);
		}
	}
	
	public static void SetUntinted(GameObject target) {
		LoadShadersIfNeeded ();
		
		Renderer[] list = target.GetComponentsInChildren<Renderer>();
		
		foreach(Renderer m in list) {
			if (_originalMaterial.ContainsKey(m)) {
				m.sharedMaterial = _originalMaterial[m];
				_originalMaterial.Remove(m);
			}
			// Dropping the cached tint material makes the next SetTinted build a fresh copy from
			// the restored original.
			if(_tintedMaterial.ContainsKey(m)){
				_tintedMaterial.Remove(m);
			}
		}
	}

	public static void RestoreMesh(GameObject target)
	{
		MeshFilter[] list = target.GetComponentsInChildren<MeshFilter>();
		foreach(MeshFilter m in list)
		{
			// Looks up the filter's own mesh instance, which is the key ShiftColor stored after
			// giving the filter that instance.
			if (_originalMeshes.ContainsKey(m.mesh))
			{				
				m.sharedMesh = _originalMeshes[m.mesh];
			}
		}

		SkinnedMeshRenderer[] skinnedList = target.GetComponentsInChildren<SkinnedMeshRenderer>();
		foreach(SkinnedMeshRenderer m in skinnedList)
		{
			if(_originalMeshes.ContainsKey(m.sharedMesh))
			{
				m.sharedMesh = _originalMeshes[m.sharedMesh];
			}
		}
	}

	public static void ShiftColor(GameObject target, Color shiftColor)
	{
		MeshFilter[] list = target.GetComponentsInChildren<MeshFilter>();
		foreach(MeshFilter m in list)
		{
			
			// Captured before reading mesh, because reading MeshFilter.mesh gives the filter its
			// own copy of a shared mesh. oldMesh is therefore the shared original to restore.
			Mesh oldMesh = m.sharedMesh;
			
			Mesh mesh = m.mesh;
			Vector3[] vertices = mesh.vertices;
			Color[] colors = new Color[vertices.Length];
			for(int i = 0; i < vertices.Length; i++)
			{
				colors[i] = shiftColor;
			}
			
			mesh.colors = colors;
			// Only the first shift records the original. Later shifts recolor the same instance,
			// which is already a key.
			if (!_originalMeshes.ContainsKey(mesh))
			{
				_originalMeshes[mesh] = oldMesh;
			}
		}
		
		SkinnedMeshRenderer[] skinnedList = target.GetComponentsInChildren<SkinnedMeshRenderer>();
		foreach(SkinnedMeshRenderer m in skinnedList)
		{
			Mesh originalMesh = m.sharedMesh;
			
			// Skinned renderers expose only sharedMesh, so a copy is instantiated explicitly and
			// mapped back to its source.
			Mesh mesh = Instantiate(originalMesh) as Mesh;
			
			Vector3[] vertices = mesh.vertices;
			Color[] colors = new Color[vertices.Length];
			for(int i = 0; i < vertices.Length; i++)
			{
				colors[i] = shiftColor;
			}
			mesh.colors = colors;
			_originalMeshes[mesh] = originalMesh;
			m.sharedMesh = mesh;
		}
	}

	public static void TintObject(GameObject target) {
		if(target == null) {
			return;
		}

		MeshFilter[] meshFilterList = target.GetComponentsInChildren<MeshFilter>();
		foreach(MeshFilter m in meshFilterList) {
			// Meshes without CPU read access are skipped, since their vertices and colors can't be
			// read to build the tinted copy.
			if(m.sharedMesh == null || !m.sharedMesh.isReadable) {
				continue;
			}

			//each distinct mesh in the scene will be instantiated into its own tinted version
			m.sharedMesh = GetPollutedMesh(m.sharedMesh);
		}
		
		SkinnedMeshRenderer[] skinnedMeshRendererList = target.GetComponentsInChildren<SkinnedMeshRenderer>();
		foreach(SkinnedMeshRenderer m in skinnedMeshRendererList) {
			if(m.sharedMesh == null || !m.sharedMesh.isReadable) {
				continue;
			}

			//each distinct mesh in the scene will be instantiated into its own tinted version
			m.sharedMesh = GetPollutedMesh(m.sharedMesh);
		}
	}

	public static void UntintObject(GameObject target) {
		if(target == null) {
			return;
		}

		MeshFilter[] meshFilterList = target.GetComponentsInChildren<MeshFilter>();
		foreach(MeshFilter m in meshFilterList) {
			if(m.sharedMesh == null) {
				continue;
			}

			// Restores copies from both GetPollutedMesh and ShiftColor, since both register
			// copy-to-source entries.
			if (_originalMeshes.ContainsKey(m.sharedMesh))
			{				
				m.sharedMesh = _originalMeshes[m.sharedMesh];
			}
		}
		
		SkinnedMeshRenderer[] skinnedMeshRendererList = target.GetComponentsInChildren<SkinnedMeshRenderer>();
		foreach(SkinnedMeshRenderer m in skinnedMeshRendererList) {
			if(m.sharedMesh == null) {
				continue;
			}

			if(_originalMeshes.ContainsKey(m.sharedMesh))
			{
				m.sharedMesh = _originalMeshes[m.sharedMesh];
			}
		}
	}

	static Mesh GetPollutedMesh(Mesh m) {
		if(!_pollutedMeshes.ContainsKey(m)) {
			Mesh mesh = Instantiate(m) as Mesh;
			Color32[] colors = new Color32[m.vertices.Length];

			// If there are fewer colors than vertices, as with a mesh that has no vertex colors,
			// every vertex gets the flat tint. Otherwise each color is multiplied by PollutedTint
			// channel by channel.
			if(m.colors.Length < colors.Length) {
				for(int i = 0; i < colors.Length; i++) {
					colors[i] = PollutedTint;
				}
			}
			else {
				for(int i = 0; i < colors.Length; i++) {
					Color32 blendedColor = m.colors[i];
					// Example: a channel of 200 gives 184*200/255 = 144, and an alpha of 255 stays
					// 255 because the tint's alpha is 255.
					blendedColor.r = (byte)(PollutedTint.r * blendedColor.r / 255);
					blendedColor.g = (byte)(PollutedTint.g * blendedColor.g / 255);
					blendedColor.b = (byte)(PollutedTint.b * blendedColor.b / 255);
					blendedColor.a = (byte)(PollutedTint.a * blendedColor.a / 255);

					colors[i] = blendedColor;
				}
			}

			mesh.colors32 = colors;
			// Both directions are recorded so UntintObject can find the source mesh from the copy.
			_pollutedMeshes[m] = mesh;
			_originalMeshes[mesh] = m;
		}

		return _pollutedMeshes[m];
	}
}
