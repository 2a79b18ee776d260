/*
 * Removes any UIPanel component from its object when it starts.
 */
using UnityEngine;

public class SVRemoveUIPanel : MonoBehaviour
{
	public SVRemoveUIPanel ()
	{
	}
	
	// Use this for initialization
	void Start ()
	{
		UIPanel panel = GetComponent<UIPanel>();
		if (panel != null)
			Destroy(panel);
	}
}
