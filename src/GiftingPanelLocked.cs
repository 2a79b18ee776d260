/*
 * Chooses which container a locked gifting panel shows: the post-level container when the player
 * has passed the gifting level gate but is not socially signed in, and the level-lock container
 * otherwise.
 */
using UnityEngine;

public class GiftingPanelLocked : MonoBehaviour
{
	public GameObject LevelLockContainer;

	public GameObject PostLevelContainer;

	public GameObject FBConnectButton;

	public void Setup()
	{
		SVLevelManager instance = SVLevelManager.Instance;
		if (instance != null && instance.Level >= FacebookGiftingManager.LevelGate && !SocialManager.IsFacebookAuthenticated)
		{
			if (LevelLockContainer != null)
			{
				LevelLockContainer.SetActive(value: false);
				PostLevelContainer.SetActive(value: true);
			}
		}
		else
		{
			PostLevelContainer.SetActive(value: false);
			LevelLockContainer.SetActive(value: true);
		}
	}
}
