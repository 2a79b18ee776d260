/*
 * A tab that fills its content area with a locked or an unlocked gifting prefab. Awake spawns the
 * content once. The unlocked prefab is used only when the player is at or above the level gate and
 * socially signed in; otherwise the locked panel is spawned and set up.
 */
using UnityEngine;

[RequireComponent(typeof(SVTab))]
public class GiftingPanelTab : GameSettingsTab
{
	public GameObject TargetLockedPrefab;

	public GameObject TargetUnlockedPrefab;

	protected bool isLocked = true;

	protected virtual void Awake()
	{
		allTabs = base.transform.parent.GetComponentsInChildren<GameSettingsTab>();
		tab = GetComponent<SVTab>();
		SpawnContent();
	}

	public void Update()
	{
		// When gifting unlocks and sign-in happens while this tab and its content are shown, the
		// old children are hidden and the content is spawned again; clearing isLocked makes this
		// happen only once.
		if (FacebookGiftingManager.IsUnlocked && SocialManager.IsFacebookAuthenticated && isLocked && target.activeSelf && tab.IsActive)
		{
			isLocked = false;
			NGUITools.SetActiveChildren(targetPrefabParent, state: false);
			SpawnContent();
		}
	}

	protected virtual void SpawnContent()
	{
		SVLevelManager instance = SVLevelManager.Instance;
		if (instance != null && instance.Level >= FacebookGiftingManager.LevelGate && SocialManager.IsFacebookAuthenticated)
		{
			isLocked = false;
			target = NGUITools.AddChild(targetPrefabParent, TargetUnlockedPrefab);
			return;
		}
		target = NGUITools.AddChild(targetPrefabParent, TargetLockedPrefab);
		target.SetActive(value: true);
		target.GetComponent<GiftingPanelLocked>().Setup();
	}
}
