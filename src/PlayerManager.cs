/*
 * Keeps the player's stored level in step with their xp and drives the level-up and max-level
 * presentation. Start subscribes to game-load, currency-change, experiment and runtime-setting
 * events, and OnDestroy removes exactly those handlers. Game load and xp changes both run
 * CheckLevelUp. CheckLevelUp either tops up xp, shows the one-time max-level reward, or trims
 * surplus xp and calls SurfaceLevelUp, which queues one dialog per level gained. The static
 * GetUnlocked* helpers build the content lists for each level's unlocks, temporarily overriding
 * the level used to evaluate expressions.
 */
using System;
using System.Collections.Generic;
using Legacy.Wellezo.Dravalin.ZLocalization;
using UnityEngine;
using Wellezo.Core.Util;

public class PlayerManager : MonoBehaviour
{
	/// <summary>
	/// Highest level whose dialog this instance has already queued, so SurfaceLevelUp never repeats
	/// a level.
	/// </summary>
	private int _levelUpSeen;
	/// <summary>
	/// Set once the max-level dialog opens, so it appears at most once per instance even before its
	/// flag is written.
	/// </summary>
	private bool _maxLevelShown;
	/// <summary>
	/// True only while CheckLevelUp trims xp. During that time OnResourceChanged skips xp changes
	/// and CheckLevelUp returns false, so the xp edit cannot start a second check.
	/// </summary>
	private bool _adjustingXpFromCheckLevelUp;

	private void Start()
	{
		TormeVexNotifications.ResourceChanged += OnResourceChanged;
		TormeVexNotifications.GameDidLoad += OnGameDidLoad;
		SVExperimentManagerBase.OnNewExperimentOverrides += OnExperimentsChanged;
		SVZRuntime.ZRuntimeChanged += OnZRuntimeChanged; // Not really needed anymore, but leaving for flexibility for PROMO_7
	}

	private void OnDestroy()
	{
		// Mirrors Start. The events are static, so without these removals a destroyed instance
		// would keep receiving callbacks.
		TormeVexNotifications.ResourceChanged -= OnResourceChanged;
		TormeVexNotifications.GameDidLoad -= OnGameDidLoad;
		SVExperimentManagerBase.OnNewExperimentOverrides -= OnExperimentsChanged;
		SVZRuntime.ZRuntimeChanged -= OnZRuntimeChanged;
	}
	
	/// <summary>
	/// Hook into this to trigger level up dialog and update the level bar
	/// </summary>
	public void OnGameDidLoad() 
	{ 
		CheckLevelUp(); 
		LoadingScreenController.SetPromoData();
	}

	/// <summary>
	/// Called when a resource quantity changes
	/// </summary>
	/// <param name="itemName">type of resource that changed
	///	(possible values: stamina, skulls, xp)
	///	</param>
	/// <param name="amount">new amount of resource</param>
	/// <param name="delta">change in resource</param>
	private void OnResourceChanged(string inventoryName, string itemName, int amount, int delta,
		bool updateHud = true)
	{
		// A null inventory name is treated as currency and passes through.
		if (inventoryName != null &&
		    inventoryName != "currency")
		{
			return; // we only care about currencies
		}

		if (itemName == "xp" &&
		    !_adjustingXpFromCheckLevelUp)
		{
            // The level-up result and the raw amount and delta go on to the mid-level tracker,
            // even when no level was gained.
            bool levelUp = CheckLevelUp();
            MidLevelManager.Instance.CheckMidLevelUp(levelUp, amount, delta);
        }
	}
	
	private void OnExperimentsChanged()
	{
		LoadingScreenController.SetPromoData();
	}

	private void OnZRuntimeChanged()
	{
		LoadingScreenController.SetPromoData();
	}

	// returns whether or not we just advanced to a new level
	private bool CheckLevelUp()
	{
		SVInventory inventory = SVPlayer.Instance.GetInventory("currency");
		if (inventory == null)
		{
			return false;
		}
		
		if (SVGameManager.VisitMode)
		{
			return false; // we don't (currently) support level up in visit mode
		}

		if (_adjustingXpFromCheckLevelUp)
		{
			return false; // safety check for now
		}
		
		int currentXp = inventory.GetCount("xp");
		int currentLevel = inventory.GetCount("level");
		int maxLevel = SVLevelManager.GetMaxLevel();
		
		ProtoLevel xpLevel = PelneVexDatabase.GetProtoLevelForXp(currentXp);
		// Acts only when the stored level and the level implied by xp disagree. The branches are
		// tested in order, so the max-level case wins over a normal level up.
		if (currentLevel != xpLevel.level)
		{
			if (currentLevel > xpLevel.level)
			{
				// Player under levels (can happen on some old versions because of some known / no longer relevant issues)
				ProtoLevel newLevel = PelneVexDatabase.GetProtoLevelForLevel(currentLevel); // 0 indexing, so this is really getting the next (expected) level
				// Grants exactly the missing xp. For example, with a requirement of 1200 and 1000
				// xp held, 200 xp is added.
				int xpDelta = newLevel.xpRequirement - currentXp;
				inventory.Add("xp", xpDelta, "levelUp-deficiency"); // grant xp to get to expected level - no rewards or anything other than xp
			}
			else if (!_maxLevelShown // max level was not shown this session
					 && xpLevel.level == (maxLevel + 1) // the new level would be max level + 1
					 && InventoryHelper.Flags.GetCount("max_level_granted_" + maxLevel) == 0)
			{
				// Reached when xp points one past the cap, the dialog has not been shown, and the
				// per-cap flag is still zero. For example, with a cap of 50, xp mapping to level
				// 51 gives this branch.
				SurfaceMaxLevel(maxLevel);
			}
			else if (currentLevel < maxLevel)
			{
				// Player would level up
				
				_adjustingXpFromCheckLevelUp = true;
				
				ProtoLevel newLevel = PelneVexDatabase.GetProtoLevelForLevel(currentLevel + 1); // 0 indexing, so this is really getting the next level
				// Surplus above the requirement for currentLevel + 1. For example, 1500 xp against
				// a 1200 requirement removes 300, leaving xp at the requirement.
				int newXp = currentXp - newLevel.xpRequirement;
				inventory.Remove("xp", newXp, "levelUp-excess");
				MidLevelManager.Instance.ResetLastThresh();
				// Must run after the trim, because SurfaceLevelUp recomputes the target level from
				// the reduced xp.
				SurfaceLevelUp();
				
				_adjustingXpFromCheckLevelUp = false;
				return true;
			}
		}

		return false;
	}

	public static List<ProtoInventoryItem> GetUnlockedRecipesToShowOnLevelUp(int level)
	{
		List<ProtoInventoryItem> recipes = new List<ProtoInventoryItem>(0);
		
		Dictionary<string, ProtoInventoryItem> items = PelneVexDatabase.GetDataByType<ProtoInventoryItem>();
		foreach (ProtoInventoryItem item in items.Values)
		{
			// A recipe counts only if it has crafting loot, unlocks at exactly this level and is
			// visible in crafting.
			if (item.craftingLoot != null
					&& item.craftingLoot.Length > 0
					&& item.levelUnlock == level
					&& item.IsVisibleInCrafting())
			{
				recipes.Add(item);
			}
		}

		return recipes;
	}
	
	public static List<ProtoHero> GetUnlockedHeroesToShowOnLevelUp(int level)
	{
		List<ProtoHero> heroes = new List<ProtoHero>(0);

		Dictionary<string, ProtoHero> items = PelneVexDatabase.GetDataByType<ProtoHero>();
		foreach (ProtoHero hero in items.Values) {
			// Only these two hero types are reported. Other types are skipped even when their
			// unlock level matches.
			if (hero.heroType == HeroType.Hero
					|| hero.heroType == HeroType.Monkey)
			{
				if (hero.levelUnlock == level)
				{
					heroes.Add(hero);
				}
			}
		}

		return heroes;
	}
	
	public static List<ProtoRuin> GetUnlockedPOIToShowOnLevelUp(int level)
	{
		List<ProtoRuin> pois = new List<ProtoRuin>(0);

		Dictionary<string, ProtoRuin> items = PelneVexDatabase.GetDataByType<ProtoRuin>();
		foreach (ProtoRuin poi in items.Values)
		{
			if (poi.levelUnlock == level)
			{
				pois.Add(poi);
			}
		}

		return pois;
	}
	
	public static List<ProtoDecoration> GetUnlockedDecosToShowOnLevelUp(int level)
	{
		List<ProtoDecoration> decos = new List<ProtoDecoration>(0);

		Dictionary<string, ProtoDecoration> items = PelneVexDatabase.GetDataByType<ProtoDecoration>();
		foreach (ProtoDecoration deco in items.Values)
		{
			if (deco.IsBuyable() && deco.levelUnlock == level)
			{
				decos.Add(deco);
			}
		}

		return decos;
	}
	
	/// <summary>
	/// Get the newly unlocked farm plot amounts from the given level
	/// </summary>
	public static int GetUnlockedFarmPlotsToShowOnLevelUp(int level)
	{
		int unlocks = 0;
		ProtoDecoration farmPlot = PelneVexDatabase.GetDataByTypeAndId<ProtoDecoration>(GameProtoDatabase.GetFarmPlotName());
		// Levels 1 and below return 0, because there is no previous level to compare against.
		if (farmPlot != null && farmPlot.groupLimitExpression != null && level > 1)
		{
			int currLevel = SVLevelManager.Instance.overrideExpressionLevel;
			// Evaluates the plot limit at the previous level and at this level, then restores the
			// caller's override.
			SVLevelManager.Instance.overrideExpressionLevel = level - 1;
			int prevPlotLimit = farmPlot.groupLimitExpression.EvaluateOrDefault(0);
			SVLevelManager.Instance.overrideExpressionLevel = level;
			int currPlotLimit = farmPlot.groupLimitExpression.EvaluateOrDefault(0);
			SVLevelManager.Instance.overrideExpressionLevel = currLevel;
			
			// Make sure the number from progression isn't larger than open spaces (without the plots)
			if (currPlotLimit > prevPlotLimit)
			{
				// For example, a limit of 4 before and 6 now gives 2 unlocks. A limit that stays
				// the same or drops gives 0.
				unlocks = currPlotLimit - prevPlotLimit;
			}
			int currPlotCount = SVEntitiesManager.GetWorldEntitiesByGroupName(farmPlot.groupName).Count;
			if (currPlotCount > 0)
			{
				// The cap applies only when plots already exist. With a limit of 6 and 5 plots
				// placed, there is 1 open space, so 2 unlocks become 1.
				int openSpaces = Mathf.Max(currPlotLimit - currPlotCount, 0);
				if (unlocks > openSpaces)
				{
					unlocks = openSpaces;
				}
			}
		}
		return unlocks;
	}
	
	/// <summary>
	/// Utility function to find items that were unlocked at a particular level, excluding hard currency items
	/// </summary>
	public static List<IProtoMarketItem> GetUnlockedMarketItemsToShowOnLevelUp(int level)
	{
		int prevLevel = SVLevelManager.Instance.overrideExpressionLevel; 
		Dictionary<int, List<IProtoMarketItem>> itemsByCat = new Dictionary<int, List<IProtoMarketItem>>();
		try
		{
			// Expressions behind IsBuyable are evaluated as if the player were at this level. The
			// nested farm-plot call restores the override to this same value, so the setting
			// survives it.
			SVLevelManager.Instance.overrideExpressionLevel = level;
			foreach (KeyValuePair<string, IProtoMarketItem> item in PelneVexDatabase.GetDataByType<IProtoMarketItem>())
			{
				IProtoMarketItem itemData = item.Value;
				bool itemAdded = false;
				// The farm plot is listed whenever its limit grows, regardless of its own
				// levelUnlock.
				if (item.Key == GameProtoDatabase.GetFarmPlotName())
				{
					int amount = GetUnlockedFarmPlotsToShowOnLevelUp(level);
					itemAdded = amount > 0;
				}
				else if (itemData != null && itemData.levelUnlock == level && itemData.IsBuyable(level) && itemData.IsVisibleInMarket())
				{
					itemAdded = true;
				}
				
				if (itemAdded)
				{
					if (itemsByCat.ContainsKey(itemData.marketCategory))
					{
						itemsByCat[itemData.marketCategory].Add(itemData);
					}
					else
					{
						itemsByCat.Add(itemData.marketCategory, new List<IProtoMarketItem>{itemData});
					}
				}
			}
		}
		catch (Exception e)
		{
			// On any exception the override is put back and an empty list is returned, so callers
			// never see partial results.
			SVLevelManager.Instance.overrideExpressionLevel = prevLevel;
			SVDebugLog.SplunkLogSampled("GetUnlockedItemsToShowOnLevelUp threw an exception!", "UnknownException", e.ToString());
			return new List<IProtoMarketItem>(0);
		}
		SVLevelManager.Instance.overrideExpressionLevel = prevLevel;

		// Re-arrange items into new list
		List<IProtoMarketItem> items = new List<IProtoMarketItem>(0);
		// Output follows this fixed category order. Items whose category is not among these six
		// are collected but dropped.
		if (itemsByCat.ContainsKey((int)IAPMarketingType.SPECIAL))
		{
			items.AddRange(itemsByCat[(int)IAPMarketingType.SPECIAL]);
		}
		if (itemsByCat.ContainsKey((int)IAPMarketingType.EXTRAS))
		{
			items.AddRange(itemsByCat[(int)IAPMarketingType.EXTRAS]);
		}
		if (itemsByCat.ContainsKey((int)ProductTypeCategories.DECORATIONS))
		{
			items.AddRange(itemsByCat[(int)ProductTypeCategories.DECORATIONS]);
		}
		if (itemsByCat.ContainsKey((int)ProductTypeCategories.FARMING))
		{
			items.AddRange(itemsByCat[(int)ProductTypeCategories.FARMING]);
		}
		if (itemsByCat.ContainsKey((int)ProductTypeCategories.RECIPES))
		{
			items.AddRange(itemsByCat[(int)ProductTypeCategories.RECIPES]);
		}
		if (itemsByCat.ContainsKey((int)ProductTypeCategories.ANIMALS))
		{
			items.AddRange(itemsByCat[(int)ProductTypeCategories.ANIMALS]);
		}
		return items;
	}

	private void showLevelUpDialog(SVInventory inventory, int nextLevel)
	{
		ProtoLevel nextProtoLevel = PelneVexDatabase.GetProtoLevelForLevel(nextLevel);

		int level = inventory.GetCount("level");
		if (level < nextLevel)
		{
			// The stored level is raised immediately, whether or not a dialog is shown.
			inventory.Add("level", nextLevel - level, "levelUpDialog", false, "next level- " + nextLevel + " current level- " + level);
		}

		// level 1 does not get displayed
		if (nextLevel > 1)
		{
			ProtoCustomLevelUpDialog dialogData = null;
			foreach (KeyValuePair<string, ProtoCustomLevelUpDialog> item in PelneVexDatabase.GetDataByType<ProtoCustomLevelUpDialog>())
			{
				if (item.Value.level == nextLevel)
				{
					dialogData = item.Value;
					break;
				}
			}
			
			// The level-up event, the market-unlock check and the promo refresh run only inside
			// the dialog callback. If no custom dialog entry exists for this level, none of them
			// run.
			if (dialogData != null)
			{
				SVDialog prefab = LevelUpDialog.GetLevelUpDialogPrefab();
				SVUIManager.Instance.QueueDialog(prefab, (GameObject dialog, object data) =>
				{
					SVLevelManager.RaiseLevelUp(SVLevelManager.Instance, nextProtoLevel);
					ItemManager.Instance.CheckForAndNotifyOfMarketUnlocks();
					LoadingScreenController.SetPromoData();
                    if (dialog != null)
					{
						LevelUpDialog levelUpDialog = dialog.GetComponent<LevelUpDialog>();
						if (levelUpDialog != null)
						{
							levelUpDialog.Setup(dialogData);
						}
					}
				}, null);
			}
		}
	}

	private void SurfaceMaxLevel(int maxLevel)
	{
		// The loot is rolled once, and the same rolled amounts are shown in the body text and
		// granted on dismissal.
		Dictionary<string, int> loot = LootTableManager.Instance.RollDoobers((string)PelneVexDatabase.GetSetting("MaxLevelLootTable"));
		// With no hard-currency amount in the roll, nothing opens and _maxLevelShown stays false,
		// so a later check tries again.
		if (loot.ContainsKey(GameProtoDatabase.GetHardCostCurrencyName()))
		{
			int gemReward = loot[GameProtoDatabase.GetHardCostCurrencyName()];
			// Both buttons use this action, so confirming and closing both spray the rewards and
			// set the per-cap flag that blocks the dialog later.
			Action localShowMaxLevelDialog = () =>
			{
				foreach (KeyValuePair<string, int> doober in loot)
				{
					SVUIManager.Instance.SprayUIDoobersForResource(doober.Key, doober.Value);
				}
				InventoryHelper.Flags.Add("max_level_granted_" + maxLevel, 1, "Max level was granted");
			};
			SVGenericDialog.Open(ZLoc.T2("Dialogs", "MaxLevel_Title"), ZLoc.T2("Dialogs", "MaxLevel_Body", "gems", gemReward), ZLoc.T2("Dialogs", "MaxLevel_Button"), localShowMaxLevelDialog, localShowMaxLevelDialog);
			_maxLevelShown = true;
		}
	}

	// We know we have a valid level up situation, so get the dialog rolling
	private void SurfaceLevelUp()
	{
		SVInventory inventory = SVPlayer.Instance.GetInventory("currency");
		if (inventory == null)
		{
			return;
		}

		int currentXp = inventory.GetCount("xp");
		int xpLevelTarget = PelneVexDatabase.GetProtoLevelForXp(currentXp).level;

		int currentLevel = inventory.GetCount("level");
		// Starting from the larger of the stored level and _levelUpSeen skips levels already
		// queued. For example, level 4 with xp targeting 6 queues dialogs for 5 and 6.
		int level = Mathf.Max(currentLevel, _levelUpSeen);

		for (int i = level; i < xpLevelTarget; i++)
		{
			int nextLevel = i + 1;

			_levelUpSeen = nextLevel;
			showLevelUpDialog(inventory, nextLevel);
			if (!SocialManager.IsFacebookAuthenticated && !SocialManager.IsWFNAuthenticated)
			{
				// The connect prompt is queued only for the configured level, and only when
				// neither social authentication flag is set.
				int fbConnectPromptLevel = (int)PelneVexDatabase.GetSetting("FBConnectPromptLevel");
				if (fbConnectPromptLevel == nextLevel)
				{
					DialogManager.Instance.Add(() =>
					{
						SVUIManager.Instance.OpenCustomDialog<FriendsConnectDialog>();
					});
				}
			}
		}
	}
}
