/*
 * On Awake, replaces the renderer's shared material slots by index with materials loaded from
 * materialsList. Empty paths, failed loads and indexes past the renderer's slot count keep the
 * existing material.
 */
using UnityEngine;

public class DynamicMaterialLoader : MonoBehaviour
{
	public string[] materialsList;

	private Renderer _rendererComponent;

	private void Awake()
	{
		_rendererComponent = GetComponent<Renderer>();
		if(_rendererComponent != null)
		{
			Material[] sharedMaterials = _rendererComponent.sharedMaterials;
			for(int i = 0; i < materialsList.Length; i++)
			{
				string materialPath = materialsList[i];
				if(!string.IsNullOrEmpty(materialPath))
				{
					Material newMaterial = SVAssetManager.Load<Material>(materialPath);
					if(newMaterial != null)
					{
						if(i < sharedMaterials.Length)
						{
							sharedMaterials[i] = newMaterial;
						}
					}
				}
			}
			// The edited array must be assigned back for the changes to reach the renderer.
			_rendererComponent.sharedMaterials = sharedMaterials;
		}
	}
}
