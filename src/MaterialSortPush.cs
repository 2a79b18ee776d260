/*
 * Sets a renderer's material render queue to sortValue, or to a target widget's draw-call queue
 * plus sortValue. With a target, Awake starts a coroutine that reapplies this at each frame's end
 * whenever the draw call exists and the queue changed; otherwise Init runs once.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class MaterialSortPush : MonoBehaviour
{
	public int sortValue;
	public UIWidget DrawCallTarget;
	int renderQueue;
	// set the render queue on the renderer's shared material itself instead of on a copy
	public bool affectAll = false;
	public bool forceInit = false;

	void Awake ()
	{
		if (DrawCallTarget != null) {
			StartCoroutine(UpdateTargetDrawCall());
		} else {
			Init();
		}
	}
	
	public IEnumerator UpdateTargetDrawCall ()
	{
		while (true) {
			yield return new WaitForEndOfFrame();

			if (DrawCallTarget.drawCall == null) {
				continue;
			}

			// Skips when the queue Init last computed still matches, so a copy is only swapped in
			// after a change.
			if (renderQueue == DrawCallTarget.drawCall.renderQueue + sortValue) {
				continue;
			}

			Init();
		}
	}

	public void Init ()
	{
		renderQueue = sortValue;
		
		if (DrawCallTarget != null) {
			// Needs drawCall to be non-null; the coroutine checks this before calling.
			renderQueue = DrawCallTarget.drawCall.renderQueue + sortValue;
		}
		
		Renderer renderer = GetComponent<Renderer>();

		if (affectAll && renderer != null && renderer.sharedMaterial != null) {
			renderer.sharedMaterial.renderQueue = renderQueue;
		} else if (renderer != null && renderer.sharedMaterial != null) {
			renderer.sharedMaterial = GetNewMaterial(GetComponent<Renderer>().sharedMaterial);
		}
	}

	/// <summary>
	/// Static, so every instance shares copies keyed by material name and queue.
	/// </summary>
	static Dictionary<string, Material> materialList = new Dictionary<string, Material>();

	Material GetNewMaterial (Material curMaterial)
	{
		// Example: material "Mat" at queue 3001 gives the key "Mat3001".
		string materialName = curMaterial.name + WellezoConvert.ToStringInvariant(renderQueue);
		if (!materialList.ContainsKey(materialName)) {
			var m = Material.Instantiate(curMaterial) as Material;
			m.renderQueue = renderQueue;
			materialList[materialName] = m; 
		}
		return materialList[materialName];
	}
}
