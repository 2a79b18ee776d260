using UnityEngine;

/// <summary>
/// A tab of a tabbed dialog whose content is made from a prefab, under the content parent, when
/// the tab sets up.
/// </summary>
public class GameSettingsTab : ToggleTab
{
	/// <summary>
	/// The content to make, when the tab has no target yet.
	/// </summary>
	public GameObject targetPrefab;

	/// <summary>
	/// Where the content is made.
	/// </summary>
	public GameObject targetPrefabParent;

	public override void SetupContent()
	{
		allTabs = transform.parent.GetComponentsInChildren<GameSettingsTab>(true);
		tab = GetComponent<SVTab>();
		if (target == null && targetPrefab != null)
		{
			target = NGUITools.AddChild(targetPrefabParent != null ? targetPrefabParent : gameObject, targetPrefab);
			target.SetActive(IsActive);
		}
	}
}
