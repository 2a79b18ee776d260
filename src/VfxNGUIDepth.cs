/*
 * Keeps this renderer's material render queue in step with the NGUI panel above it, so the effect
 * sorts among UI widgets by its depth. Start waits one frame before finding the renderer and
 * panel. Update then works again only when the panel's starting render queue or its draw call
 * count changes. If no draw call's depth range holds the depth, it goes one queue above the
 * highest draw call below it, or else one below the first draw call. The queue is set on a cloned
 * material that all instances share through a static cache.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class VfxNGUIDepth : MonoBehaviour
{
	public int depth = 0;
	
	private Renderer rend;
	private UIPanel uiPanel;

	/// <summary>
	/// The key is the source material name plus the depth, so every object with the same material
	/// and depth shares one clone and one render queue.
	/// </summary>
	private static Dictionary<string,Material> materialList = new Dictionary<string, Material>();

	void Start ()
	{
		//wait until next frame in case UIPanel hasn't been awoken and set yet
		StartCoroutine( InitNextFrame() );
	}

	private IEnumerator InitNextFrame()
	{
		yield return null;
		init();
	}

	public void init()
	{
		rend = GetComponent<Renderer>();

		uiPanel = GetComponentInParent<UIPanel>();
	}
	
	private int panelPrevStartingRenderQueue = -1;
	private int panelPrevRenderQueueCount = -1;
	
	public void Update()
	{
		if(uiPanel == null || rend == null) return;
		
		// The cached values start at -1, so the first call after init always runs the search.
		if(panelPrevStartingRenderQueue == uiPanel.startingRenderQueue && panelPrevRenderQueueCount == uiPanel.drawCalls.Count) return;
		panelPrevStartingRenderQueue = uiPanel.startingRenderQueue;
		panelPrevRenderQueueCount = uiPanel.drawCalls.Count;		
		
		bool renderedOnPanel = false;
		int lowerRenderQueue = -1;
		int lowerDepth = -1;
		
		foreach(UIDrawCall drawCall in uiPanel.drawCalls)
		{
			if(depth >= drawCall.depthStart)
			{
				if(depth <= drawCall.depthEnd)
				{
					renderedOnPanel = true;
					SetRenderQueue(drawCall.finalRenderQueue);
					return;
				}
				else if(lowerDepth < drawCall.depthEnd)
				{
					lowerDepth = drawCall.depthEnd;
					lowerRenderQueue = drawCall.finalRenderQueue;
				}
			}
		}
		
		if(!renderedOnPanel)
		{
			if(lowerRenderQueue >= 0)
			{
				SetRenderQueue(lowerRenderQueue+1);
			}
			else if(uiPanel.drawCalls.Count > 0) //we are the first
			{
				// Reached when no draw call starts at or below the depth, so the effect sorts just
				// before the first draw call.
				SetRenderQueue( uiPanel.drawCalls[0].finalRenderQueue - 1);
			}
		}
	}
	
	private void SetRenderQueue(int renderQueue)
	{

		if(rend.sharedMaterial != null)
		{
			var materialName = rend.sharedMaterial.name + WellezoConvert.ToStringInvariant(depth);
			Material newMaterial = null;
			var materialFound = materialList.TryGetValue(materialName, out newMaterial);
			// The null check also catches a cached clone that has been destroyed, and replaces it.
			if(!materialFound || newMaterial == null)
			{
				//this is not synonymous with material = material; material is the ONLY
				//way to break from the shared material...
				newMaterial = (Material)Material.Instantiate(rend.sharedMaterial);
				// The clone keeps the source name, so later calls build the same key from it and
				// reuse it rather than cloning a clone.
				newMaterial.name = rend.sharedMaterial.name;
				materialList[materialName] = newMaterial;
			}

			rend.sharedMaterial = newMaterial;
			newMaterial.renderQueue = renderQueue;
		}
	}

}
