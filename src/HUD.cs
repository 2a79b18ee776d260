using UnityEngine;

/// <summary>
/// The play HUD's root: the visited neighbour's card and speed seeds (shown while visiting) and
/// the drop panel display, and lookup of the HUD's elements by name.
/// </summary>
public class HUD : MonoBehaviour
{
	/// <summary>
	/// The neighbour being visited.
	/// </summary>
	public FriendCell friendCell;

	/// <summary>
	/// The player's speed seeds while visiting.
	/// </summary>
	public UILabel speedSeedVisit;

	/// <summary>
	/// Shows the drop panel expanded (with room for pickups) or compact.
	/// </summary>
	public void SetDPExpanded(bool expand)
	{
		foreach (HudDPDisplay display in GetComponentsInChildren<HudDPDisplay>(true))
		{
			display.SetExpanded(expand);
		}
	}

	/// <summary>
	/// The element of the current HUD with this name, null when there is none.
	/// </summary>
	public static GameObject getHUDElementByName(string name)
	{
		if (SVUIManager.Instance == null || SVUIManager.Instance.CurrentHud == null)
		{
			return null;
		}
		Transform found = FindInChildren(SVUIManager.Instance.CurrentHud.transform, name);
		return found != null ? found.gameObject : null;
	}

	private static Transform FindInChildren(Transform parent, string name)
	{
		foreach (Transform child in parent)
		{
			if (child.name == name)
			{
				return child;
			}
			Transform found = FindInChildren(child, name);
			if (found != null)
			{
				return found;
			}
		}
		return null;
	}
}
