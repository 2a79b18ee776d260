/*
 * Shows a hero's icon, name and description in a cell, and links the cell to the hero's id through
 * ItemUICell. Each label or sprite is optional.
 */
using UnityEngine;

public class HeroOverrideCell : MonoBehaviour
{
	
	public UISprite heroIconSprite;
	public UILabel heroNameLabel;
	public UILabel heroDescriptionLabel;
	
	private ProtoHero _hero;
	
	public void Setup(ProtoHero hero)
	{
		_hero = hero;
		
		ItemUICell.Setup(gameObject, hero.id);
		
		if (heroIconSprite != null)
		{
			heroIconSprite.SetSprite(_hero.icon);
		}

		if (heroNameLabel != null)
		{
			heroNameLabel.text = _hero.GetItemName();
		}
		
		if (heroDescriptionLabel != null)
		{
			heroDescriptionLabel.text = _hero.GetItemDescription();
		}
	}
}
