/*
 * A land-expansion toaster that shows what is still needed to unlock an expansion and offers paid
 * buy-throughs. Setup must run first: it caches the manager and expansion, prices the
 * buy-throughs, and then fills the title, requirement rows, custom text and icon. The level
 * buy-through button charges premium currency after a confirmation and then refreshes the rows and
 * the title. The toaster dismisses itself whenever any SVDialog finishes opening. Static events
 * report views and premium buyouts to outside listeners.
 */
using UnityEngine;
using System.Collections.Generic;

public class LandExpansionToaster : MonoBehaviour
{
	public delegate void BuythroughCallback(ProtoLandExpansion expansion);
	public delegate void LandCrownBuyoutHandler(string currency, int amount, ProtoLandExpansion expansion, string resource);
    public delegate void ViewHandler(ProtoLandExpansion expansion);

	/// <summary>
	/// Reads _expansion, so it is valid only after Setup.
	/// </summary>
	public string ExpansionId { get { return _expansion.id; } }
	
	public UILabel Title;
	
	public SVButtonCallDelegate LevelBuythroughButton;
	public SVButtonCallDelegate CoinBuythroughButton;
	
	public UILabel LevelBuythroughAmount;
	public UILabel CoinBuythroughAmount;
	
	public UILabel LevelLabel;
	public UILabel LevelNotEnoughLabel;
	public UILabel CoinLabel;
	public UILabel CoinNotEnoughLabel;
	public UILabel CostLabel;
	public UILabel CostNotEnoughLabel;
	public UILabel MustBeLabel;
	public UILabel MustBeNotEnoughLabel;
	
	public UISprite LevelCheckmark;
	public UISprite CoinCheckmark;
	
	public UILabel CustomTextLabel;
	public UILabel CustomErrorLabel;
	
	public UISprite CustomIcon;
	
	public GameObject CustomIconGroup;
	public GameObject CustomTextGroup;
	
	private LandExpansionManager _manager;
	private LandExpansionToaster.BuythroughCallback _callback;
	private ProtoLandExpansion _expansion;
	private int _unlockLevelBuythrough;
	private int _unlockCoinsBuythrough;
	
	private SVToaster _toaster;

	//events
	public static event LandCrownBuyoutHandler OnLandCrownBuyout;
	public static void RaiseLandCrownBuyout(string currency, int amount, ProtoLandExpansion expansion, string resource)
    {
        if (OnLandCrownBuyout != null)
        {
            OnLandCrownBuyout(currency, amount, expansion, resource);
        }
    }

    public static event ViewHandler OnView;
    public static void RaiseView(ProtoLandExpansion expansion)
    {
        if (OnView != null)
        {
            OnView(expansion);
        }
    }
	
	private void Awake()
	{
		// The SVToaster may sit on this object or on its parent; the parent lookup assumes a
		// parent exists.
		_toaster = GetComponent<SVToaster>();
		if (_toaster == null)
		{
			_toaster = transform.parent.gameObject.GetComponent<SVToaster>();
		}
		// This subscribes to a static event, which keeps a reference to this object until
		// OnDestroy removes it.
		SVDialog.DialogFinishOpening += OnDialogFinishedOpening;
	}
	
	private void OnDestroy()
	{
		SVDialog.DialogFinishOpening -= OnDialogFinishedOpening;
	}
	
	private void OnDialogFinishedOpening()
	{
		if (_toaster != null)
		{
			_toaster.Dismiss();
		}
	}
	
	public void Setup(ProtoLandExpansion expansion, LandExpansionToaster.BuythroughCallback callback)
	{
		_manager = LandExpansionManager.Instance;
		_expansion = expansion;
		_callback = callback;
		// Pricing must come before the requirement rows because LevelRequirementSetup shows
		// _unlockLevelBuythrough, and _manager must already be set because the pricing uses it.
		ComputeBuythroughPricing();
        TitleSetup();
		RequirementSetup();
        CustomTextSetup();
        CustomIconSetup();
        RaiseView(_expansion);
	}

    private void TitleSetup()
    {
        if (Title == null)
        {
            return;
        }
        // The title depends on the manager's CanExpand and is refreshed again after a buy-through.
        if (_manager.CanExpand(_expansion))
        {
            Title.text = Legacy.Wellezo.Dravalin.ZLocalization.ZLoc.T("Dialogs", "Land_Expansion_Toaster_Expand");
        }
        else
        {
            Title.text = Legacy.Wellezo.Dravalin.ZLocalization.ZLoc.T("Dialogs", "Land_Expansion_Toaster_Need_Resource");
        }
    }
	
	private void RequirementSetup()
	{
        LevelRequirementSetup();
        CoinRequirementSetup();
		
		//Disable coin buythrough if player level is not high enough
		if (CoinBuythroughButton != null)
		{
			if (!_manager.IsLevelUnlocked(_expansion))
			{
				CoinBuythroughButton.gameObject.SetActive(false);
				// Clearing the handler as well as hiding the button keeps a reactivated button
				// from firing.
				CoinBuythroughButton.OnActivateMethod = null;
			}
		}
	}

    private void LevelRequirementSetup()
    {
        // The player's level comes from SVLevelManager here, while ComputeBuythroughPricing reads
        // the "level" count from the currency inventory.
        int currLevel = SVLevelManager.Instance.Level;
        if (_manager.IsLevelUnlocked(_expansion))
        {
            if (LevelBuythroughButton != null)
            {
                LevelBuythroughButton.gameObject.SetActive(false);
            }
            if (LevelCheckmark != null)
            {
                LevelCheckmark.gameObject.SetActive(true);
            }
            if (LevelLabel != null)
            {
                LevelLabel.gameObject.SetActive(true);
                LevelLabel.text = Legacy.Wellezo.Dravalin.ZLocalization.ZLoc.T2("Dialogs", "Land_Expansion_Toaster_Level", new object[] { "level", _expansion.unlockLevel });
            }
            if (LevelNotEnoughLabel != null)
            {
                LevelNotEnoughLabel.gameObject.SetActive(false);
            }
            if (MustBeLabel != null)
            {
                MustBeLabel.gameObject.SetActive(true);
            }
            if (MustBeNotEnoughLabel != null)
            {
                MustBeNotEnoughLabel.gameObject.SetActive(false);
            }
        }
        else
        {
            if (LevelCheckmark != null)
            {
                LevelCheckmark.gameObject.SetActive(false);
            }
            if (LevelBuythroughButton != null)
            {
                LevelBuythroughButton.gameObject.SetActive(true);
                LevelBuythroughButton.OnActivateMethod = OnLevelBuythrough;
            }
            if (LevelBuythroughAmount != null)
            {
                // Abs keeps the displayed price non-negative whatever the clamp range produced.
                LevelBuythroughAmount.text = Legacy.Wellezo.Dravalin.ZLocalization.LocaleFormatter.formatNumber(System.Math.Abs(_unlockLevelBuythrough), "number", false);
            }
            if (LevelLabel != null)
            {
                LevelLabel.gameObject.SetActive(false);
            }
            if (LevelNotEnoughLabel != null)
            {
                LevelNotEnoughLabel.gameObject.SetActive(true);
                LevelNotEnoughLabel.text = Legacy.Wellezo.Dravalin.ZLocalization.ZLoc.T2("Dialogs", "Land_Expansion_Toaster_Level", new object[]{"level", _expansion.unlockLevel});
            }
            if (MustBeLabel != null)
            {
                MustBeLabel.gameObject.SetActive(false);
            }
            if (MustBeNotEnoughLabel != null)
            {
                MustBeNotEnoughLabel.gameObject.SetActive(true);
            }
			// A buy-through is offered only when the expansion's minUnlockLevelBuyThrough is zero
			// or more and the player has reached it. A negative value always hides the button. The
			// UIButton is fetched from the button's own object, so its gameObject is the button
			// itself.
			if (currLevel < _expansion.minUnlockLevelBuyThrough || _expansion.minUnlockLevelBuyThrough < 0)
			{
				if (LevelBuythroughButton != null)
				{
					var uibtn = LevelBuythroughButton.GetComponent<UIButton>();
					uibtn.gameObject.SetActive(false);
				}
			}
		}
    }

    private void CoinRequirementSetup()
    {
        // The coin row always shows the satisfied state: the coin buy-through is hidden, the
        // checkmark and the cost label are shown, and the label shows the expansion's unlockCoins.
        if (CoinBuythroughButton != null)
        {
            //hide the buy through button
            CoinBuythroughButton.gameObject.SetActive(false);
        }
        if (CoinCheckmark != null)
        {
            CoinCheckmark.gameObject.SetActive(true);
        }
        if (CoinLabel != null)
        {
            CoinLabel.gameObject.SetActive(true);
        }
        if (CoinNotEnoughLabel != null)
        {
            CoinNotEnoughLabel.gameObject.SetActive(false);
        }
        if (CoinLabel != null)
        {
            CoinLabel.text = Legacy.Wellezo.Dravalin.ZLocalization.LocaleFormatter.formatNumber(_expansion.unlockCoins, "number", false);
        }
        if (CostLabel != null)
        {
            CostLabel.gameObject.SetActive(true);
        }
        if (CostNotEnoughLabel != null)
        {
            CostNotEnoughLabel.gameObject.SetActive(false);
        }
    }
	
	private void OnLevelBuythrough(SVButtonCallDelegate d)
	{
		// Buying is refused while any dialog is queued, so the confirmation does not compete with
		// queued dialogs.
		if (DialogManager.Instance.AnyQueuedDialogs())
		{
			return;
		}
		
		SVPlayer player = SVPlayer.Instance;
		SVInventory inventory = player.GetInventory("currency");
		string costCurrency = (string)PelneVexDatabase.GetSetting("HardCostCurrency");
        // The check uses the price computed at Setup; it is not recomputed here.
        if (inventory.GetCount(costCurrency) >= _unlockLevelBuythrough)
        {
            // After the player confirms, the buyout event fires before the currency is removed.
            // The requirement rows and the title are then rebuilt from the manager's current
            // answers.
            InventoryHelper.ConfirmCurrencyDeduction(costCurrency, _unlockLevelBuythrough, inventory, "LandExpansionLevelBuyThrough",() =>
            {
                RaiseLandCrownBuyout(costCurrency, _unlockLevelBuythrough, _expansion, "level");
                inventory.Remove(costCurrency, _unlockLevelBuythrough, "LandExpansionLevelBuyThrough", "expansion- " + _expansion.GetItemName());
                RequirementSetup();
                TitleSetup();
            }, null, false, null);
        }
        else
        {
            // When the balance is too low, the shortfall path is raised with the full price, not
            // the missing amount.
            TormeVexNotifications.RaiseNeedMorePremiumCurrency("land_expansion_level", _expansion.id, _unlockLevelBuythrough);
        }
	}
	
	private void OnCoinBuythrough(SVButtonCallDelegate d)
	{
		if (DialogManager.Instance.AnyQueuedDialogs())
		{
			return;
		}
		
		SVPlayer player = SVPlayer.Instance;
		SVInventory inventory = player.GetInventory("currency");
		string costCurrency = (string)PelneVexDatabase.GetSetting("HardCostCurrency");
        if (inventory.GetCount(costCurrency) >= _unlockCoinsBuythrough)
        {
            InventoryHelper.ConfirmCurrencyDeduction(costCurrency, _unlockCoinsBuythrough, inventory, "LandExpansionCoinBuyThrough", () =>
            {
                RaiseLandCrownBuyout(costCurrency, _unlockCoinsBuythrough, _expansion, (string)PelneVexDatabase.GetSetting("SoftCostCurrency"));
                inventory.Remove(costCurrency, _unlockCoinsBuythrough, "LandExpansionCoinBuyThrough", "expansion- " + _expansion.GetItemName());
                string coinName = GameProtoDatabase.GetSoftCostCurrencyName();
                // Adds exactly enough soft currency to reach unlockCoins: with 3000 held and 5000
                // needed, 2000 are added.
                inventory.Add(coinName, _expansion.unlockCoins - inventory.GetCount(coinName), "LandExpansionCoinBuyThrough", false, _expansion.GetItemName(), true);
                RequirementSetup();
                TitleSetup();
            }, null, false, null);
        }
        else
        {
            TormeVexNotifications.RaiseNeedMorePremiumCurrency("land_expansion_coin", _expansion.id, _unlockCoinsBuythrough);
        }
	}
	
	private void ComputeBuythroughPricing()
	{
        SVInventory inventory = SVPlayer.Instance.GetInventory("currency");
        if (inventory == null)
        {
            return;
        }

        int playerCoins = inventory.GetCount((string)PelneVexDatabase.GetSetting("SoftCostCurrency"));
        int playerXP = inventory.GetCount("xp");
        int playerLevel = inventory.GetCount("level");
		
        // An already unlocked level costs nothing. Otherwise the price comes from the play time
        // still needed to reach unlockLevel.
        if (_manager.IsLevelUnlocked(_expansion))
		{
			_unlockLevelBuythrough = 0;
		}
		else
		{
			// The time is weighted by the plot type: 1 by default, 2 when dc_plotContains holds
			// "Royal:", and 4 when it holds "POI:". "Royal:" is checked first.
			int tolerance = 1;
			if (_expansion.dc_plotContains != null)
			{
				if (_expansion.dc_plotContains.Contains("Royal:"))
				{
					tolerance = 2;
				}
				else if (_expansion.dc_plotContains.Contains("POI:"))
				{
					tolerance = 4;
				}
			}
			
			int requiredMinutes = 0;
			// Sums each level's desiredMins from the player's level up to, but not including,
			// unlockLevel, and skips levels that have no ProtoLevel.
			for (int i = playerLevel; i < _expansion.unlockLevel; i++)
			{
				ProtoLevel protoLevel = PelneVexDatabase.GetProtoLevelForLevel(i);
				if (protoLevel == null)
				{
					continue;
				}
				// For the current level only the unearned share counts. If level 3 needs 100 xp,
				// level 4 needs 200 and the player has 150 xp, then 0.5 of 60 desired minutes is
				// done, so 30 minutes are added. When no next level exists, the current level adds
				// nothing.
				if (i == playerLevel)
				{
					ProtoLevel nextLevelProtoLevel = PelneVexDatabase.GetProtoLevelForLevel(i + 1);
					if (nextLevelProtoLevel != null)
					{
						int currentLevelDiff = playerXP - protoLevel.xpRequirement;
						int nextLevelDiff = nextLevelProtoLevel.xpRequirement - protoLevel.xpRequirement;
						float percentLeftToLevel = (float)currentLevelDiff / nextLevelDiff;
						requiredMinutes += protoLevel.desiredMins - Mathf.RoundToInt(percentLeftToLevel * protoLevel.desiredMins);
					}
				}
				else
				{
					requiredMinutes += protoLevel.desiredMins;
				}
			}
			float multiplier = (float)PelneVexDatabase.GetSetting("LandExpansionLevelBuythroughMultiplier");
			int min = (int)PelneVexDatabase.GetSetting("LandExpansionLevelBuythroughMin");
			int max = (int)PelneVexDatabase.GetSetting("LandExpansionLevelBuythroughMax");
			// Continuing the example with level 4 at 90 minutes and unlockLevel 5: 30 + 90 = 120
			// minutes. A "Royal:" plot and a multiplier of 0.1 give round(120 * 2 * 0.1) = 24,
			// which is then clamped to the configured min and max.
			int cost = Mathf.RoundToInt(requiredMinutes * tolerance * multiplier);
			_unlockLevelBuythrough = Mathf.Clamp(cost, min, max);
		}
		
        if (playerCoins >= _expansion.unlockCoins)
		{
			_unlockCoinsBuythrough = 0;
		}
		else
		{
            // Coin pricing scales only the shortfall: 5000 needed with 3000 held gives 2000 times
            // the multiplier, rounded and clamped.
            int requiredCoins = _expansion.unlockCoins - playerCoins;
			float multiplier = (float)PelneVexDatabase.GetSetting("LandExpansionCoinBuythroughMultiplier");
			int min = (int)PelneVexDatabase.GetSetting("LandExpansionCoinBuythroughMin");
			int max = (int)PelneVexDatabase.GetSetting("LandExpansionCoinBuythroughMax");
			int cost = Mathf.RoundToInt(requiredCoins * multiplier);
			_unlockCoinsBuythrough = Mathf.Clamp(cost, min, max);
		}
	}
	
	private void CustomTextSetup()
	{
		// The custom label shows the purchase text when the expansion is possible and the error
		// text otherwise; both are localization keys.
		string tmpLKey = _manager.IsExpansionPossible(_expansion) ? _expansion.customPurchaseText : _expansion.customErrorText;
		string locString = Legacy.Wellezo.Dravalin.ZLocalization.ZLoc.T2("Dialogs", tmpLKey);
		if (CustomTextLabel != null)
		{
			CustomTextLabel.text = locString;
		}
		// The error label is always filled. It shows the locked-level message when unlockLevel is
		// above the player's level, and the adjacency message otherwise.
		if (_expansion.unlockLevel > SVLevelManager.Instance.Level)
		{
			locString = Legacy.Wellezo.Dravalin.ZLocalization.ZLoc.T2("App", "explore_adjacentLevelLocked", new object[]{"level", _expansion.unlockLevel});
		}
		else
		{
			locString = Legacy.Wellezo.Dravalin.ZLocalization.ZLoc.instance.T("App", "explore_adjacent");
		}
		if (CustomErrorLabel != null)
		{
			CustomErrorLabel.text = locString;
		}
	}
	
	private void CustomIconSetup()
	{
		if (CustomIconGroup != null && _expansion != null)
		{
			// Without a custom icon, the icon group shows only when the expansion is not possible.
			// With one, the group always shows, the text group is hidden and the icon is loaded.
			if (string.IsNullOrEmpty(_expansion.customIcon))
			{
				CustomIconGroup.SetActive(!_manager.IsExpansionPossible(_expansion));
			}
			else
			{
				CustomIconGroup.SetActive(true);
				if (CustomTextGroup != null)
				{
					CustomTextGroup.SetActive(false);
				}
				if (CustomIcon != null)
				{
					UIHelper.SetIcon(_expansion.customIcon, CustomIcon, true);
				}
			}
		}
	}
}
