/*
 * Shows the hero being replaced and the hero replacing it, each in its own item cell.
 */
using UnityEngine;

[RequireComponent(typeof(SVDialog))]
public class HeroOverrideDialog : MonoBehaviour
{
	public ItemUICell oldHeroCell;
	public ItemUICell newHeroCell;
	
	public void Setup(ProtoHero oldHero, ProtoHero newHero)
	{
		if (oldHeroCell != null)
		{
			oldHeroCell.Setup(oldHero.id);
		}
		
		if (newHeroCell != null)
		{
			newHeroCell.Setup(newHero.id);
		}
	}
}
