/*
 * Disperses the HUD while this dialog exists. After waiting one frame it optionally swaps in
 * hudPrefab, then resets the tween. On destroy it restores the current game state's HUD, hides it
 * during an active FTUE when shouldHideHUDinFTUE is set, and resets the disperse tween.
 */
using System.Collections;
using UnityEngine;

public class DialogHUDHandler : MonoBehaviour
{
	public GameObject hudPrefab;

	public bool shouldHideHUDinFTUE;

	private void Start()
	{
		HUDTween.RaiseTween(HUDTweenType.disperse);
		StartCoroutine(SwitchHudAndTween(hudPrefab, HUDTweenType.disperse));
	}

	private IEnumerator SwitchHudAndTween(GameObject prefab, HUDTweenType tweenType)
	{
		yield return null;
		if (prefab != null)
		{
			SVUIManager.Instance.SwitchHUD(prefab);
		}
		HUDTween.RaiseReset(tweenType);
	}

	private void OnDestroy()
	{
		if (SVGameStateManager.Instance != null)
		{
			SVUIManager.Instance.SwitchHUD(SVGameStateManager.Instance.CurrentState().HudPrefab);
		}
		if (shouldHideHUDinFTUE && FTUEManager.IsFTUEActive())
		{
			SVUIManager.Instance.CurrentHud.gameObject.SetActive(value: false);
		}
		HUDTween.RaiseReset(HUDTweenType.disperse);
	}
}
