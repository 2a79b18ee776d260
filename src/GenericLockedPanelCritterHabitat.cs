/*
 * Drives a locked critter habitat panel. Setup stores the expansion and buy callback, then
 * resolves the habitat data and the live habitat from the expansion. It then exposes the locked
 * critters' visuals, the three sand dollar costs and the level lock to bindings. If the player
 * holds every cost, buying completes at once. Otherwise an out-of-resource dialog charges hard
 * currency, tops up the missing amounts and then calls back.
 */
using System.Collections.Generic;
using UnityEngine;
using Wellezo.Core.Util;
using Legacy.Wellezo.Dravalin.ZLocalization;

public class GenericLockedPanelCritterHabitat : ViewModelBase {
	private ProtoLandExpansion _expansionData;
	private ProtoCritterHabitat _habitatData;
    private CritterHabitat _habitat;
	
	private LandExpansionToaster.BuythroughCallback _buyCallback;
    
    /// <summary>
    /// Builds one entry per locked critter in list order, so index i here matches index i in
    /// VisualBackgrounds.
    /// </summary>
    public string[] Visuals {
        get {
            List<ProtoCritter> lockedCritters = _habitat.GetLockCritters();
            string[] visuals = new string[lockedCritters.Count];
            
            int i = 0;
            foreach (ProtoCritter critter in lockedCritters)
            {
                visuals[i] = critter.visualUI;
                i++;
            }
            
            return visuals;
        }
    }
    
    public string[] VisualBackgrounds {
        get {
            // Returns null until Setup has called Initialize, so bindings that refresh earlier get
            // no array.
            if (IsInitialized)
            {
                List<ProtoCritter> lockedCritters = _habitat.GetLockCritters();
                string[] backgrounds = new string[lockedCritters.Count];
                
                int i = 0;
                foreach (ProtoCritter critter in lockedCritters)
                {
                    backgrounds[i] = critter.visualUIBackground;
                    i++;
                }
                
                return backgrounds;
            }
            
            return null;
        }
    }
    
    public int UnlockLevel {
        get { return _expansionData.unlockLevel; }
    }
    
    /// <summary>
    /// True only while the player's level is below the unlock level; an equal level counts as
    /// unlocked.
    /// </summary>
    public bool IsLevelLocked {
        get { return (UnlockLevel > SVLevelManager.Instance.Level); }
    }
    
    /// <summary>
    /// Each of the three cost getters reads one fixed sand dollar key from the habitat's
    /// expansionCosts.
    /// </summary>
    public int BronzeCost {
        get { return _habitatData.expansionCosts["Sand_Dollar_Common"]; }
    }
    
    public int SilverCost {
        get { return _habitatData.expansionCosts["Sand_Dollar_Uncommon"]; }
    }
    
    public int GoldCost {
        get { return _habitatData.expansionCosts["Sand_Dollar_Rare"]; }
    }
    
    public string DescriptionKey {
        // Example: a habitat id of Reef gives the key Reef_Generic_Locked_Description.
        get { return string.Format("{0}_Generic_Locked_Description", _habitatData.id); }
    }
	
	public SVDialog OORPrefab;
	
	public void Setup(ProtoLandExpansion expansion, LandExpansionToaster.BuythroughCallback callback) {
		_expansionData = expansion;
		_buyCallback = callback;
        // The expansion's hero field is used as the habitat id for both this lookup and the live
        // habitat lookup.
        _habitatData = PelneVexDatabase.GetDataByTypeAndId<ProtoCritterHabitat>(_expansionData.hero);
        _habitat = CritterHabitat.GetById(_habitatData.id);
		
		// Initialize runs before the notification, so the IsInitialized check in VisualBackgrounds
		// passes when bindings refresh.
		Initialize();
		NotifyAllPropertiesChanged();
	}

	/// <summary>
	/// For each cost currency, tracks the player's current count as an outflow and then adds only
	/// the shortfall, so afterwards every count is at least its cost. Example: with a cost of 10
	/// and 4 held, it grants 6; with 12 held, it grants nothing.
	/// </summary>
	private void GrantRemainingCostAndPurchase() {
		foreach (KeyValuePair<string, int> cost in _habitatData.expansionCosts)
		{
			int currentCount = InventoryHelper.Currency.GetCount(cost.Key);
			int expansionCost = cost.Value;
						
			StatManager.Instance.TrackEconomy(-currentCount, cost.Key, "outflow", "buythrough_resources", "critters", _habitatData.id, expansionCost.ToString());
			
			if (expansionCost > currentCount)
			{
				InventoryHelper.Currency.Add(cost.Key, (expansionCost - currentCount), "GenericLockedPanelCritterHabitat.GrantRemainingCostAndPurchase");
			}
		}
		
		// This closes all other dialogs
		SVUIManager.Instance.CloseAllDialogs();
		
		// Runs after all dialogs close and hands the expansion to the caller's purchase callback.
		_buyCallback(_expansionData);
	}

	public void OnBuyClicked() {
		if (!IsLevelLocked) {
			// The player has enough of every currency, so the out-of-resource dialog is skipped.
			if (InventoryHelper.CheckItems(_habitatData.expansionCosts, InventoryHelper.Currency)) {
				GrantRemainingCostAndPurchase();
			} else {
				string chosenCurrency = (string) PelneVexDatabase.GetSetting("HardCostCurrency");
                
                Dictionary<string, int> remainingItems = InventoryHelper.GetRemainingItems(_habitatData.expansionCosts, InventoryHelper.Currency);
                int remainingItemCost = InventoryHelper.GetRemainingItemsCost(_habitatData.expansionCosts, InventoryHelper.Currency);
				// gemCost is the hard-currency price of the missing sand dollars; it is shown on
				// the dialog's buy button and charged in the callback.
				int gemCost = remainingItemCost;
				
				if (OORPrefab != null) {
					GameObject oorGameObj = SVUIManager.Instance.OpenDialog(OORPrefab);
					OutOfResourceDialog oorScript = oorGameObj.GetComponent<OutOfResourceDialog>();
					if (oorScript != null) {
						string OOSHardTitle = ZLoc.T("Dialogs", "Orderboard_OORMany_Title");
						string OOSHardDescription = ZLoc.T("Dialogs", "Critter_SandDollars_OORMany_Description");
						
						string yesButton = ZLoc.T("App", "BuyEm");
						// Runs when the player accepts. With enough hard currency, it asks for
						// confirmation before the buy flow; otherwise it goes straight to the buy
						// flow. Both paths track the spend and finish through
						// GrantRemainingCostAndPurchase.
						oorScript.Setup(OOSHardTitle, OOSHardDescription, _habitatData.expansionCosts, yesButton, gemCost.ToStringInvariant(), delegate() {
							string trackInfo = _habitatData.id + "_expansion_buy";
							if (InventoryHelper.Currency.GetCount(chosenCurrency) >= gemCost) {
                                InventoryHelper.ConfirmCurrencyDeduction(chosenCurrency, gemCost, InventoryHelper.Currency, trackInfo, delegate() {
									InventoryHelper.PerformBuyFlow(chosenCurrency, gemCost, InventoryHelper.Currency, delegate {
										StatManager.Instance.TrackEconomy(-gemCost, chosenCurrency, "outflow", "buythrough_resources", "critters", _habitatData.id, string.Empty);
										GrantRemainingCostAndPurchase();
									}, trackInfo);    
								}, null, false, null);
							} else {
								InventoryHelper.PerformBuyFlow(chosenCurrency, gemCost, InventoryHelper.Currency, delegate {
									StatManager.Instance.TrackEconomy(-gemCost, chosenCurrency, "outflow", "buythrough_resources", "critters", _habitatData.id, string.Empty);
									GrantRemainingCostAndPurchase();
								}, trackInfo);
							}
						}, null);
					}
				}
			}
		}
	}
}
