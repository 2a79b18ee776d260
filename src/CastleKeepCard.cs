using UnityEngine;

/// <summary>
/// A hero (farmhand) card of the castle keep and hero house dialogs: the hero's icon and name.
/// </summary>
public class CastleKeepCard : MonoBehaviour
{
	public UISprite icon;

	public UILabel nameLabel;

	public ProtoHero Hero { get; private set; }

	/// <summary>
	/// The dialog the card is in.
	/// </summary>
	public GameObject ParentDialog { get; private set; }

	public void Setup(ProtoHero hero, GameObject parentDialog)
	{
		Hero = hero;
		ParentDialog = parentDialog;
		if (icon != null)
		{
			icon.SetSprite(hero.marketIcon);
		}
		if (nameLabel != null)
		{
			nameLabel.text = hero.GetItemName();
		}
	}
}
