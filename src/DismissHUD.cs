/*
 * Disperses the HUD while this object exists and resets it when the object is destroyed.
 */
using UnityEngine;

public class DismissHUD : MonoBehaviour
{
	private void Start()
	{
		HUDTween.RaiseTween(HUDTweenType.disperse);
	}

	private void OnDestroy()
	{
		HUDTween.RaiseReset(HUDTweenType.disperse);
	}
}
