/*
 * View model for one game slot, built from a ProtoGameOfChance and its index. It exposes the
 * game's name, purchase cost, credit balance, wait timer and unlock state. The purchase cost
 * dictionary is fetched from the manager at Initialize and fetched again when GamePlayed reports
 * this game. ResourceChanged notifications re-raise the affected properties when credits or a cost
 * currency change. Price and item properties read the first cost entry. OnOutOfCurrencyClicked
 * sends the player to the premium, soft-currency or treasure-key flow.
 */
using UnityEngine;
using System.Collections.Generic;


/**
 * Description: Game of Chance game slot view model
 **/
 
public class GameOfChanceGameSlotViewModel : ViewModelBase
{
   	private const int REQUIRED_ARGUMENT_COUNT = 2;
	private ProtoGameOfChance _model = null;
	private GameOfChanceManager _gocManager = null;
	private Dictionary<string, int> _purchaseCost = null;
	private int _index = 0;

   	/// <summary>
    /// Overridden base Initializer to decode the passed arguments into ViewModel slot data.
    /// </summary>
    /// <param name="parent">A reference to our containing ViewModel.</param>
    /// <param name="models">An array to be populated with the expected objects sent by the ViewModel controling the Dialog in which these ViewModels would be placed.</param>
    public override void Initialize(ViewModelBase parent, params object[] models)
	{
		base.Initialize(parent, models);
		
		// Models must be exactly [game, index]. Otherwise it returns early, leaving _model null
		// and skipping the event subscriptions below.
		if (models.Length != 2 || !(models[0] is ProtoGameOfChance))
		{
			return;
		}

		_model = (ProtoGameOfChance)models[0];
		// Convert.ToInt32 accepts any convertible value, such as a boxed int or a numeric string.
		_index = System.Convert.ToInt32(models[1]);
		
		_gocManager = GameOfChanceManager.Instance;
		if (_model != null && _gocManager != null){
			// The cost is cached here and refreshed only in HandleGamePlayed.
			_purchaseCost = _gocManager.GetPurchasePrice(_model);
		}
		
		TormeVexNotifications.ResourceChanged += HandleResourceChanged;
		GameOfChanceManager.GamePlayed += HandleGamePlayed;
	}
	
	/// <summary>
	/// Removes both subscriptions made in Initialize.
	/// </summary>
	void OnDestroy(){
		TormeVexNotifications.ResourceChanged -= HandleResourceChanged;
		GameOfChanceManager.GamePlayed -= HandleGamePlayed;
		base.OnDestroy();
	}
	
	void HandleGamePlayed(string gameId){
		if (gameId.Equals(_model.id)){
			// Playing a game can change its price, so the cost is fetched again before notifying.
			_purchaseCost = _gocManager.GetPurchasePrice(_model);
			NotifyPropertyChanged("isFree");
			NotifyPropertyChanged("getPurchasePrice");
			NotifyPropertyChanged("canPurchase");
			NotifyPropertyChanged("getNumberOfCreditsRemaining");
			NotifyPropertyChanged("hasEnoughCredits");
		}
	}
	
	void HandleResourceChanged(string inventoryName, string itemName, int amount, int delta, bool updateHud = true){
		// A change in "goc_credit" affects only the credit-related properties.
		if (itemName.Equals("goc_credit")){
			NotifyPropertyChanged("isFree");
			NotifyPropertyChanged("hasEnoughCredits");
			NotifyPropertyChanged("getNumberOfCreditsRemaining");
		}
		// A change in any currency that appears in this game's cost affects affordability and the
		// shown price.
		foreach(KeyValuePair<string, int> kvp in _purchaseCost){
			if (itemName.Equals(kvp.Key)){
				NotifyPropertyChanged("canPurchase");
				NotifyPropertyChanged("getPurchasePrice");
			}
		}
	}
	
	public ProtoGameOfChance getProtoGame{
		get{
			return _model;
		}
	}

	public string getGameName{
		get{
			if (_model == null || _gocManager == null){
				return string.Empty;
			}
			
			return _gocManager.GetGameName(_model.id);
		}
	}
	
	public string getGameNameUnlocalized{
		get{
			if (_model == null){
				return string.Empty;
			}
			
			return _model.gameName;
		}
	}
	
	public int getPurchasePrice{
		get{
			if (_model == null || _gocManager == null){
				return 0;
			}
			
			// Returns the first entry's amount, so a cost of {"coins": 50} gives 50 and an empty
			// cost gives 0.
			foreach(KeyValuePair<string, int> kvp in _purchaseCost){
				return kvp.Value;
			}
			return 0;
		}
	}
	
	public bool canPurchase{
		get{
			SVInventory inv = InventoryHelper.Currency;	
			// True when the currency inventory holds every item and amount in the cost.
			return InventoryHelper.CheckItems(_purchaseCost, inv);
		}
	}
	
	public string getPurchaseItemSprite{
		get{
			if (_model == null || _gocManager == null){
				return string.Empty;
			}
			
			foreach(KeyValuePair<string, int> kvp in _purchaseCost){
				ProtoInventoryItem item = PelneVexDatabase.GetDataByTypeAndId<ProtoInventoryItem>(kvp.Key);
				if (item != null){
					return item.icon;
				}
			}
			
			return string.Empty;
		}	
	}
	
	public string getPurchaseItem{
		get{
			if (_model == null || _gocManager == null){
				return string.Empty;
			}

			foreach(KeyValuePair<string, int> kvp in _purchaseCost){
				return kvp.Key;
			}
			return string.Empty;
		}	
	}
	
	[Observe(ObserveFrequency.Second)]
	public bool isFree{
		get{
			// Asks the manager whether any fresh games exist, without passing this slot's game.
			return _gocManager.HasFreshGames();
		}
	}
	
	[Observe(ObserveFrequency.Second)]
	public long timeToFree{
		get{
			if (_gocManager == null || _model == null){
				return 0L;
			}
			
			// Remaining wait for this game id, as reported by the manager.
			return _gocManager.GetWaitTimeRemaining(_model.id);
		}	
	}
	
	public bool canUseCredits{
		get{
			if (_model == null){
				return false;
			}
			
			return _model.canUseCredits;
		}
	}

	public bool hasEnoughCredits{
		get{
			if (_model == null || _gocManager == null){
				return false;
			}
			
			Dictionary<string, int> creditPrice = _gocManager.GetCreditPrice();
			SVInventory inv = InventoryHelper.Currency;	
			return InventoryHelper.CheckItems(creditPrice, inv);
		}
	}
	
	public bool isUnlocked{
		get{
			// Evaluates the game's unlock expression, falling back to false.
			return _model.enabledExpression.EvaluateOrDefault(false);
		}
	}
	
	public int getNumberOfCreditsRemaining{
		get{
			SVInventory inv =  InventoryHelper.Currency;
			if (inv != null) {
                return inv.GetCount("goc_credit");

            }
			
			return 0;
		}
	}
	
	public bool canBuyCredits{
		get{
			ProtoGameOfChanceGlobalSettings setting = _gocManager.GetSettings();
			if (setting == null){
				return false;
			}
			
			bool canBuy = false;
			SVInventory invent = InventoryHelper.Currency;
			// True as soon as any credit package with a non-null price is affordable. Packages
			// with a null price never count.
			foreach(ProtoGameOfChanceGlobalSettings.CreditPackage package in setting.creditPackages){
				canBuy = (package.price != null && InventoryHelper.CheckItems(package.price, invent));
				if (canBuy){
					break;
				}
			}
			
			return canBuy;
		}	
	}
	
	public int getIndex{
		get{
			return _index;
		}
	}
	
	//handle when the user clicks on a game and is out of that currency, open the associated TormeVexNotification
	public void OnOutOfCurrencyClicked(){
		string currencyNeeded = string.Empty;
		int amountNeeded = getPurchasePrice;
		string gameName = getGameName;
		// The loop leaves the last key in currencyNeeded; with a single-entry cost, that is the
		// only currency.
		foreach(KeyValuePair<string, int> kvp in _purchaseCost){
			currencyNeeded = kvp.Key;
		}
		// The currency is compared to the hard- and soft-cost names and then to "treasure_key".
		// Any other currency opens nothing.
		if (currencyNeeded.Equals(GameProtoDatabase.GetHardCostCurrencyName())){
			TormeVexNotifications.RaiseNeedMorePremiumCurrency("game_of_chance", gameName, amountNeeded, null);
		} else if (currencyNeeded.Equals(GameProtoDatabase.GetSoftCostCurrencyName())){
			TormeVexNotifications.RaiseNeedMoreSoftCurrency("game_of_chance", gameName, amountNeeded, null);
		} else if (currencyNeeded.Equals("treasure_key")){
			TreasureKeyPopUp.OpenDialogStatic();
		}
	}

}
