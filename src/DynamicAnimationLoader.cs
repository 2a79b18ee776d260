/*
 * On Awake, loads the prefab at prefabPath and copies each of its Animation clips onto this
 * object's Animation component, adding one if absent. originalClip becomes the default clip.
 * Nothing changes if the prefab fails to load or has no Animation.
 */
using UnityEngine;

public class DynamicAnimationLoader : MonoBehaviour
{
	public string prefabPath;
	public string originalClip;

	private void Awake()
	{
		GameObject prefab = SVAssetManager.Load<GameObject>(prefabPath);
		if (prefab != null)
		{
			Animation prefabAnimation = prefab.GetComponent<Animation>();
			Animation componentAnimation = GetComponent<Animation>();

			if (componentAnimation == null)
			{
				componentAnimation = gameObject.AddComponent<Animation>();
			}

			if (prefabAnimation != null && componentAnimation != null)
			{
				componentAnimation.clip = prefabAnimation.GetClip(originalClip);
				foreach (AnimationState state in prefabAnimation)
				{
					componentAnimation.AddClip(state.clip, state.clip.name);
				}
			}
		}
	}
}
