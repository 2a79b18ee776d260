using UnityEngine;

/// <summary>
/// A prized animal card of the castle keep dialog: the animal's icon and name, and whether the
/// player reached its unlock level.
/// </summary>
public class CastleKeepAnimalCard : MonoBehaviour
{
	public UISprite icon;

	public UILabel nameLabel;

	/// <summary>
	/// Shown while the animal is still locked.
	/// </summary>
	public GameObject lockedGroup;

	public ProtoRuin Ruin { get; private set; }

	public CastleKeepDialog Dialog { get; private set; }

	public void Setup(ProtoRuin ruin, CastleKeepDialog dialog)
	{
		Ruin = ruin;
		Dialog = dialog;
		if (icon != null)
		{
			icon.SetSprite(ruin.icon);
		}
		if (nameLabel != null)
		{
			nameLabel.text = ruin.GetItemName();
		}
		if (lockedGroup != null)
		{
			lockedGroup.SetActive(SVLevelManager.Instance == null || SVLevelManager.Instance.Level < ruin.levelUnlock);
		}
	}
}
