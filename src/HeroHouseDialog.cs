/*
 * Lists the heroes of one hero house as cards in a grid, with the house name as title. Start
 * spreads the HUD out and pushes a mini HUD state docked to the left; closing the dialog pops that
 * state and resets the HUD.
 */
using UnityEngine;

[RequireComponent(typeof(SVDialog))]
public class HeroHouseDialog : MonoBehaviour
{
	public CastleKeepCard heroCardPrefab;
	public UIGrid heroGrid;
	public UILabel titleLabel;
	
	void Start()
	{
		HUDTween.RaiseTween(HUDTweenType.disperse);

		var state = MiniHudState.Instance;
		state.SetPosition(MiniHudState.MiniHudPosition.Left, false);
		SVGameStateManager.Instance.PushGameState(state);
	}
	
	private void OnDialogClosing()
	{
		SVGameStateManager.Instance.PopGameState(MiniHudState.Instance);
		HUDTween.RaiseReset(HUDTweenType.disperse);

	}
	
	public void Setup(
		ProtoHeroHouse protoHouse)
	{
		// A hero belongs to the house when its type matches any of the house's hero types. Owned
		// heroes are always listed; the rest are listed when they have no visibility expression or
		// it evaluates to true, which is also the default.
		var heroes = new System.Collections.Generic.List<ProtoHero>(0);
		foreach (ProtoHero hero in PelneVexDatabase.GetDataByType<ProtoHero>(true).Values)
		{
			var isInHouse = false;
			foreach(ProtoHeroHouse.TypeOfHero heroType in protoHouse.heroTypes)
			{
				if (heroType.heroType == hero.heroType)
				{
					isInHouse = true;
					break;	
				}
			}
			
			if (isInHouse)
			{
				var heroBehavior = HeroManager.Instance.GetHero(hero.id);
				if (heroBehavior != null)
				{
					heroes.Add(hero);
					continue;
				}
				
				if (!ProtoExpressionExtensions.IsNullOrEmpty(hero.visibleExpression))
				{
					if (ProtoExpressionExtensions.EvaluateOrDefault(hero.visibleExpression, true)) {
						heroes.Add(hero);
					}
				}
				else
				{
					heroes.Add(hero);	
				}
			}
		}
		
		heroes.Sort(CompareHeroes);
		
		foreach (ProtoHero hero in heroes)
		{
			GameObject heroCardObject = NGUITools.AddChild(heroGrid.gameObject, heroCardPrefab.gameObject);
			CastleKeepCard heroCard = heroCardObject.GetComponent<CastleKeepCard>();
			if (heroCard != null)
			{
				heroCard.Setup(hero, gameObject);
			}
		}
		
		if (titleLabel != null)
		{
			titleLabel.text = protoHouse.GetItemName();
		}
		
		heroGrid.Reposition();
	}
	
	/// <summary>
	/// The sort values are only 0, 1 or 2, so the subtraction can't overflow. List.Sort is not
	/// stable, so the order inside one group is not fixed.
	/// </summary>
	private int CompareHeroes(ProtoHero a, ProtoHero b)
	{
		return GetSortValue(a) - GetSortValue(b);
	}
	
	/// <summary>
	/// 0 means the hero is owned, 1 means the player's level reaches the unlock level and the hero
	/// is shown in the market, and 2 means any other case.
	/// </summary>
	private int GetSortValue(ProtoHero protoHero)
	{
		if (HeroManager.Instance.GetHero(protoHero.id))
		{
			return 0;
		}

		int heroUnlockLevel = HeroManager.Instance.GetLevelUnlock(protoHero.id);
		if (SVLevelManager.Instance.Level >= heroUnlockLevel && protoHero.showInMarket)
		{
			return 1;
		}
		
		return 2;
	}
}
