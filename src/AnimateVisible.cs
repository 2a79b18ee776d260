/*
 * Each LateUpdate, sets Target's own active flag to match Visible, calling SetActive only when
 * they differ.
 */
using UnityEngine;

public class AnimateVisible : MonoBehaviour {
    public bool Visible;
    public GameObject Target;

	void LateUpdate ()
	{
	    if (Target != null && Target.activeSelf != Visible)
	    {
	        Target.SetActive(Visible);
	    }
	}
}
