/*
 * Shows the skinned object only while the animation plays and the static object otherwise, calling
 * SetActive only when a state has to change.
 */
using UnityEngine;

public class SkinnedMeshAnimation : MonoBehaviour
{
	public GameObject skinnedObject;
	public GameObject staticObject;
	public Animation animComponent;
	
	private void Update()
	{
		if (skinnedObject.activeSelf != animComponent.isPlaying)
		{ skinnedObject.SetActive(animComponent.isPlaying); }
		
		if (staticObject.activeSelf == animComponent.isPlaying)
		{ staticObject.SetActive(!animComponent.isPlaying); }
	}
}
