/*
 * Adds a vignette overlay under a dialog and plays its in and out animations. The overlay is
 * created once per dialog and reused on later pushes.
 */
using UnityEngine;

public class Vignette: MonoBehaviour 
{
	public void Start()
	{
		
	}

	/// <summary>
	/// Loaded on first use and shared by every dialog that has no custom prefab.
	/// </summary>
	private static GameObject VignettePrefab;

	public GameObject CustomVignettePrefab;

	private GameObject _vignette;
	
	public static void PushState(GameObject dialog)
	{
		if(dialog == null)
		{
			return;
		}

		Vignette vignette = dialog.GetComponent<Vignette>();

		if(vignette == null)
		{
			vignette = dialog.AddComponent<Vignette>();
		}

		if (vignette == null)
		{
			return;
		}

		// The overlay is built only once, so later pushes just replay the in animation.
		if(vignette._vignette == null)
		{
			if(VignettePrefab == null)
			{
				VignettePrefab = SVAssetManager.Load<GameObject>("UIPrefabFolder/Vignette");
			}

			if(vignette.CustomVignettePrefab != null)
			{
				vignette._vignette = Object.Instantiate(vignette.CustomVignettePrefab, Vector3.zero, Quaternion.identity) as GameObject;
			}
			else
			{
				vignette._vignette = Object.Instantiate(VignettePrefab, Vector3.zero, Quaternion.identity) as GameObject;
			}

			// Parented to the dialog with local position and scale reset, so it follows the
			// dialog's transform.
			vignette._vignette.transform.parent = dialog.transform;
			vignette._vignette.transform.localPosition = Vector3.zero;
			vignette._vignette.transform.localScale = Vector3.one;
		}

		if(vignette._vignette != null)
		{
			vignette._vignette.GetComponent<Animation>().Play("Vignette_In");
		}
	}

	public static void PopState(GameObject dialog)
	{
		if(dialog == null)
		{
			return;
		}

		Vignette vignette = dialog.GetComponent<Vignette>();

		if(vignette == null)
		{
			return;
		}

		// Popping only plays the out animation, and the overlay stays attached for the next push.
		if(vignette._vignette != null)
		{
			vignette._vignette.GetComponent<Animation>().Play("Vignette_Out");
		}
	}

	public void UpdateRenderQueue()
	{
		if(null == _vignette)
		{
			return;
		}

		UIPanel panel = GetComponent<UIPanel>();

		if(null != panel)
		{
			// Example: draw calls at 3000 and 3002 give a minimum of 3000, so the vignette gets
			// 2999. With no draw calls it gets int.MaxValue - 1.
			int minRenderQueue = int.MaxValue;

			foreach(UIDrawCall drawCall in panel.drawCalls)
			{
				if(drawCall.renderQueue < minRenderQueue)
				{
					minRenderQueue = drawCall.renderQueue;
				}
			}

			//apply the vignette's material renderqueue to render before our material's that have the vignette
			Renderer renderer = _vignette.GetComponentInChildren<Renderer>();
			if(null != renderer)
			{
				renderer.material.renderQueue = minRenderQueue - 1;
			}
		}
	}
}
