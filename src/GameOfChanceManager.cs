/*
 * Runs the game-of-chance feature as a Unity component: it picks which games are visible, prices
 * each play from tiered costs, tracks free-play cooldowns and play counts per game, sells and
 * spends credits, reports economy events, schedules local notifications and feeds a rotating
 * social ticker from leaderboard scores. Per-game state lives in the _persistence dictionary keyed
 * by game id, which is saved and restored through the user blob callbacks. Each play goes through
 * NotifyOfGamePlayed, which first writes an inventory flag and then advances the persistence. If a
 * play is left unfinished, the next OpenGameOfChanceDialog finds that flag, rolls the counters
 * back, refunds the cost and clears the flags through ClearIncompleteGameData.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Legacy.Wellezo.Dravalin;
using Legacy.Wellezo.Dravalin.ZLocalization;
using Legacy.Wellezo.Dravalin.LeaderboardsV2Model;
using Legacy.Wellezo.Dravalin.ZMiniJSON;

public class GameOfChanceManager  : MonoBehaviour, IUserBlobCallbacks2
{
	/// <summary>
	/// Currency bought with credit packages; every credit-enabled play costs one unit of it,
	/// matching the price set in Awake and deducted in DeductCredits.
	/// </summary>
	public const string CREDIT_CURRENCY_NAME = "goc_credit";
	public const string GAME_OF_CHANCE_DIALOG_SETTING_KEY = "GameOfChanceDialog";
	public const string PREMIUM_GAME_TOKEN_KEY = "treasure_key";
	public const string TREASURE_KEY_POPUP_PREFAB_NAME = "TreasureKeyPopUp";
	public static event Action<string> GamePlayed;
	public static event Action<string, ProtoInAppPurchase> GameOfChanceInAppPurchase;

	/// <summary>
	/// Set only in Awake and only for an exact GameOfChanceManager, so it stays null until such a
	/// component has awoken.
	/// </summary>
	private static GameOfChanceManager _instance = null;

	public static GameOfChanceManager Instance
	{
		get
		{
			return _instance;
		}
	}

	#region my queries

	/// <summary>
	/// -1 means not yet read. If the setting itself is -1, the database is queried again on every
	/// call.
	/// </summary>
	int _featureUnlockLevel = -1;
	public int GetFeatureUnlockLevel()
	{
		if(_featureUnlockLevel == -1)
		{
			_featureUnlockLevel = (int)PelneVexDatabase.GetSetting("GameOfChanceUnlockLevel");
		}
		return _featureUnlockLevel;
	}

	/// <summary>
	/// Filled with a single goc_credit entry of 1 in Awake; callers get the live dictionary, not a
	/// copy.
	/// </summary>
	Dictionary<string, int> _gameCreditPrice = new Dictionary<string, int>();
	public Dictionary<string, int> GetCreditPrice()
	{
		return _gameCreditPrice;
	}

	ProtoGameOfChanceGlobalSettings _globalSettings;
	public ProtoGameOfChanceGlobalSettings GetSettings()
	{
		// Only a non-null result is cached, so a missing settings record is looked up again on
		// each call.
		if(_globalSettings == null)
		{
			_globalSettings = PelneVexDatabase.GetDataByTypeAndId<ProtoGameOfChanceGlobalSettings>("game_of_chance_global_settings");
		}
		return _globalSettings;
	}

	public void OpenGameOfChanceDialog()
	{
		//refund for games that we press "x" button while opening
		if(RefundPurchaseCostFromFlags())
		{
			return;
		}

		// Any other open dialogs are closed first, then the dialog whose name comes from the
		// GameOfChanceDialog setting is opened.
		SVUIManager.Instance.CloseAllDialogs();
		SVUIManager.Instance.OpenDialogByName((string)PelneVexDatabase.GetSetting(GAME_OF_CHANCE_DIALOG_SETTING_KEY));
	}

	public List<ProtoGameOfChance> GetGames()
	{
		// Only games whose visible expression evaluates true are returned; an expression that
		// cannot be evaluated counts as visible. The order follows the dictionary returned by the
		// database, and a null dictionary yields an empty list.
		Dictionary<string, ProtoGameOfChance> gameData = PelneVexDatabase.GetDataByType<ProtoGameOfChance>();
		List<ProtoGameOfChance> visibleGameData = new List<ProtoGameOfChance>(0);
		if(gameData != null)
		{
			foreach(KeyValuePair<string, ProtoGameOfChance> kvp in gameData)
			{
				//evaluate visible expression for multiple games
				if(kvp.Value.visibleExpression.EvaluateOrDefault(true))
				{
					visibleGameData.Add(kvp.Value);
				}
			}
		}
		return visibleGameData;
	}

	public string GetGameName(string protoId)
	{
		// The key is the proto id plus "_name" in the Item table, and the result is wrapped by the
		// ItemNameToFriendlyItemName template.
		string itemNameKey = protoId + "_name";
		ILocalizerToken gameNameToken = ZLoc.TK("Item", itemNameKey);
		return ZLoc.T2("App", "ItemNameToFriendlyItemName", new object[] { "itemName", gameNameToken });
	}

	int GetNumPlayedSinceReset(ProtoGameOfChance gameOfChance)
	{
		// Returns -1 when the game has no persistence entry yet, so callers adding 1 get 0.
		int numPlayed = -1;
		GameOfChancePersistence persistence = null;
		if(_persistence.TryGetValue(gameOfChance.id, out persistence))
		{
			numPlayed = persistence.numPlayedSinceReset;
		}

		return numPlayed;
	}

	public Dictionary<string,int> GetPurchasePrice(ProtoGameOfChance gameOfChance)
	{
		// The price comes from the persisted cost tier, clamped to the last tier, plus a modifier
		// share. For example, costs of 10 and 20 gems, a stored index of 5 and a modifier of 0.5
		// give index 1, added (int)(20*0.5)=10, and a price of 30 gems. A game with no persistence
		// uses tier 0.
		int purchaseCostIndex = 0;
		Dictionary<string, int> purchasePrice = new Dictionary<string, int>();

		GameOfChancePersistence persistence = null;
		if(_persistence.TryGetValue(gameOfChance.id, out persistence))
		{
			// GetPlayCostIndex may reset the tier to 0 as a side effect when the reset timer has
			// run out.
			purchaseCostIndex = persistence.GetPlayCostIndex();
		}
		if(purchaseCostIndex >= gameOfChance.purchaseCosts.Count)
		{
			purchaseCostIndex = gameOfChance.purchaseCosts.Count - 1;
		}

		// A modifier of 0, the default when the expression can't be evaluated, leaves the base
		// price. The int cast truncates toward zero, so 15*0.5 adds 7.
		var purchageCostModifier = gameOfChance.costModifierExpression.EvaluateOrDefault(0f);		
		ProtoGameOfChance.PurchaseCost purchaseCost = gameOfChance.purchaseCosts[purchaseCostIndex];		
		var addedAmount = (int)(purchaseCost.itemAmount * purchageCostModifier);		
		purchasePrice.Add(purchaseCost.itemName, purchaseCost.itemAmount + addedAmount);

		return purchasePrice;
	}

	/// <summary>
	/// Same pricing as GetPurchasePrice but for an explicit tier, used by the refund path to price
	/// the play being undone.
	/// </summary>
	public Dictionary<string,int> GetPurchasePriceAtIndex(ProtoGameOfChance gameOfChance, int index)
	{
		Dictionary<string, int> purchasePrice = new Dictionary<string, int>();

		var purchageCostModifier = gameOfChance.costModifierExpression.EvaluateOrDefault(0f);
		if(index >= gameOfChance.purchaseCosts.Count)
		{
			index = gameOfChance.purchaseCosts.Count-1;
		}
		ProtoGameOfChance.PurchaseCost purchaseCost = gameOfChance.purchaseCosts[index];
		var addedAmount = (int)(purchaseCost.itemAmount * purchageCostModifier);	
		purchasePrice.Add(purchaseCost.itemName, purchaseCost.itemAmount + addedAmount);

		return purchasePrice;
	}

	public bool HasFreshGames()
	{		
		// True means the feature is unlocked and no non-credit game has been played inside its
		// current cooldown window. A player with no persistence at all counts as fresh.
		bool hasFreshGames = true;
		if(SVLevelManager.Instance.Level < GetFeatureUnlockLevel())
		{
			hasFreshGames = false;
			return hasFreshGames;
		}

		if(_persistence == null || _persistence.Count == 0)
		{
			return hasFreshGames;
		}

		foreach(KeyValuePair<string, GameOfChancePersistence> kvp in _persistence)
		{		
			ProtoGameOfChance gameOfChance = PelneVexDatabase.GetDataByTypeAndId<ProtoGameOfChance>(kvp.Key);
			// Credit games don't use free plays, so they never make the result false. A game whose
			// proto is missing is not skipped.
			if (gameOfChance != null && gameOfChance.canUseCredits) 
			{ 
				continue;
			}

			// This call also zeroes and saves an expired counter, so asking the question can
			// change saved state.
			if(kvp.Value.GetNumTimesPlayedSinceLastReset() > 0)
			{
				hasFreshGames = false;
			}
		}

		return hasFreshGames;
	}

	#endregion

	#region my commands

	/// <summary>
	/// Overwrites, not adds to, the per-currency re-pick amount. RefundPurchaseCostFromFlags only
	/// reads the soft and hard currency entries back.
	/// </summary>
	public void SetRePickRewardFlag(Dictionary<string,int> pickCost)
	{
		foreach (KeyValuePair<string, int> kvp in pickCost)
		{
			InventoryHelper.SetFlag(kGocRepickReward + kvp.Key, kvp.Value);
		}
	}
	void SetNumPlayedFlag(string gameOfChanceId)
	{
		// The flag stores the play count before this play plus one. For example, a count of 2
		// stores 3, while a flag of 0 means no unfinished play. This must run before Played
		// increments the count, which NotifyOfGamePlayed ensures.
		ProtoGameOfChance gameOfChance = PelneVexDatabase.GetDataByTypeAndId<ProtoGameOfChance>(gameOfChanceId);
		InventoryHelper.SetFlag(kGocNumPlayedSinceReset + gameOfChanceId, GetNumPlayedSinceReset(gameOfChance) + 1);
	}



	//refund playcost if player forgot to press "x" after revealing all rewards
	bool RefundPurchaseCostFromFlags()
	{
		List<ProtoGameOfChance> games = GetGames();
		List<ProtoGameOfChance.PurchaseCost> refunds = new List<ProtoGameOfChance.PurchaseCost>();

		foreach (ProtoGameOfChance game in games)
		{
			string flagKey = kGocNumPlayedSinceReset + game.id;
			// Subtracting 1 recovers the pre-play count stored by SetNumPlayedFlag. A cleared flag
			// of 0 gives -1 and is skipped.
			int flagValue = InventoryHelper.GetFlag(flagKey) - 1; //see SetNumPlayedFlag fn
			if(flagValue >= 0)
			{
				GameOfChancePersistence gocPersistence = null;
				if(_persistence.TryGetValue(game.id, out gocPersistence) && gocPersistence != null)
				{
					// The tier is read after Played may have raised it. For games with a positive
					// free cooldown it steps back one, so tier 0 becomes -1, which refunds nothing
					// for that game but still restores the play count below.
					int index = gocPersistence.GetPlayCostIndex();
					if(game.freeGameCooldown > 0)
					{
						index--;
					}
					
					if(index >= 0)
					{
						Dictionary<string, int> price = GetPurchasePriceAtIndex(game, index);
						using (IEnumerator<KeyValuePair<string, int>> enumerator = price.GetEnumerator())
						{
							while (enumerator.MoveNext())
							{
								KeyValuePair<string, int> current = enumerator.Current;
								ProtoGameOfChance.PurchaseCost refundItem = new ProtoGameOfChance.PurchaseCost();
								refundItem.itemName = current.Key; 
								refundItem.itemAmount = current.Value;
								refunds.Add(refundItem);
							}
						}					
						// Stores the stepped-back tier so the next play is priced as the undone
						// one was.
						gocPersistence.SetPurchaseCostIndex(index);
					}

					// Restores the count recorded before the unfinished play, undoing the
					// increment from Played.
					gocPersistence.SetNumPlayedSinceReset(flagValue);
				}
			}
		}

		//also refund re-pick cost
		int repickItemValue = InventoryHelper.GetFlag(kGocRepickReward + GameProtoDatabase.GetSoftCostCurrencyName());
		// Only soft and hard currency re-pick flags are checked. A value of 0 means nothing was
		// spent on re-picks.
		if (repickItemValue > 0)
		{
			ProtoGameOfChance.PurchaseCost refundItem = new ProtoGameOfChance.PurchaseCost();
			refundItem.itemName = GameProtoDatabase.GetSoftCostCurrencyName();
			refundItem.itemAmount = repickItemValue;
			refunds.Add(refundItem);
		}

		repickItemValue = InventoryHelper.GetFlag(kGocRepickReward + GameProtoDatabase.GetHardCostCurrencyName());
		if (repickItemValue > 0)
		{
			ProtoGameOfChance.PurchaseCost refundItem = new ProtoGameOfChance.PurchaseCost();
			refundItem.itemName = GameProtoDatabase.GetHardCostCurrencyName();
			refundItem.itemAmount = repickItemValue;
			refunds.Add(refundItem);
		}

		//refund if there are sth to refund
		if(refunds.Count > 0)
		{
			//open game of chance dialog
			Action OnYesHandler = delegate() 
			{ 
				// The same handler is passed as both the confirm and close callback, so dismissing
				// the notice still opens the game dialog and shows every positive refund at its
				// position.
				SVUIManager.Instance.CloseAllDialogs();
				GameObject gameOfChanceDialog = SVUIManager.Instance.OpenDialogByName((string)PelneVexDatabase.GetSetting(GAME_OF_CHANCE_DIALOG_SETTING_KEY));
				foreach (ProtoGameOfChance.PurchaseCost refundItem in refunds)
				{
					if(refundItem.itemAmount > 0)
					{
						UIHelper.DooberReward(refundItem.itemName, refundItem.itemAmount, gameOfChanceDialog.transform.position);
					}
				}
			};

			// Flags are cleared before the notice appears so the same refund isn't found again on
			// the next open; the refund list is captured by the handler.
			ClearIncompleteGameData();

			string title = ZLoc.T2("Dialogs", "GameOfChance_TitleOops");
			string desctiption = ZLoc.T2("Dialogs", "GameOfChance_DescriptionOops");
			string okButtonText = ZLoc.T2("Dialogs", "Okay");
			SVGenericDialog.Open(title, desctiption, okButtonText, OnYesHandler, OnYesHandler);

			// True tells OpenGameOfChanceDialog not to open the dialog itself, since the notice's
			// handler does that.
			return true;
		}

		return false;
	}

	List<string> GetAllPurchaseCostItems()
	{		
		// Collects each distinct cost item name across all visible games, in first-seen order.
		List<string> allPurchaseCostItems = new List<string>();
		List<ProtoGameOfChance> games = GetGames();
		foreach (ProtoGameOfChance game in games)
		{
			foreach (ProtoGameOfChance.PurchaseCost purchaseCost in game.purchaseCosts)
			{
				if(!allPurchaseCostItems.Contains(purchaseCost.itemName))
				{
					allPurchaseCostItems.Add(purchaseCost.itemName);
				}
			}
		}
		return allPurchaseCostItems;
	}

	public List<GameOfChanceModel.Reward> CheckLastViewedRewards(string gameOfChanceId)
	{
		// Returns null when the game has no persistence entry or no stored list.
		List<GameOfChanceModel.Reward> rewardList = null;
		foreach(KeyValuePair<string, GameOfChancePersistence> kvp in _persistence)
		{
			GameOfChancePersistence gocGamePersistance = kvp.Value;

			if(kvp.Key == gameOfChanceId)
			{
				rewardList = gocGamePersistance.lastViewedRewardList;
			}
		}

		return rewardList;
	}

	public void NotifyOfGamePlayed(string gameOfChanceId, GameOfChanceModel model)
	{
		GameOfChancePersistence gocPersistence = null;
		// Creates the per-game entry on a game's first play so the flag and counters below have
		// something to update.
		if(!_persistence.TryGetValue(gameOfChanceId, out gocPersistence))
		{
			gocPersistence = new GameOfChancePersistence(gameOfChanceId);
			_persistence.Add(gameOfChanceId, gocPersistence);
		}

		if(gocPersistence != null)
		{
			gocPersistence.SetLastViewedRewardList(model.RewardsList);		
		}

		// Order matters: the flag captures the count before Played increments it, which the refund
		// path relies on.
		SetNumPlayedFlag(gameOfChanceId);
		gocPersistence.Played(gameOfChanceId);

		// Subscribers are told only after persistence and the flag are updated.
		if(GamePlayed != null)
		{
			GamePlayed(gameOfChanceId);
		}
	}

	public long GetWaitTimeRemaining(string gameOfChanceId)
	{
		// Returns 0 for a game never played. Otherwise the value goes negative once the cooldown
		// has passed, for example -400 with a cooldown of 3600 played 4000 seconds ago.
		long waitTimeRemaining = 0;
		GameOfChancePersistence gocPersistence = null;
		if(_persistence.TryGetValue(gameOfChanceId, out gocPersistence))
		{
			waitTimeRemaining = gocPersistence.GetWaitTimeRemaining();
		}
		return waitTimeRemaining;
	}

	public void GrantCredits(ProtoGameOfChanceGlobalSettings.CreditPackage package)
	{
		SVInventory inventory = InventoryHelper.Currency;
		// The package price is deducted with a "GameOfChance_" prefix before the credits are added
		// under the GameOfChance_Package source.
		InventoryHelper.DeductRequirements(package.price, inventory, "GameOfChance_");
		inventory.Add(CREDIT_CURRENCY_NAME, package.creditAmount, "GameOfChance_Package", false);
	}

	public void DeductCredits()
	{
		SVInventory inventory = InventoryHelper.Currency;
		InventoryHelper.DeductRequirements(new Dictionary<string, int> { { CREDIT_CURRENCY_NAME, 1 } }, inventory, "GameOfChance_Deduct_Credit");
	}

	#endregion

	#region implementation
	const string kGameOfChancePlayed = "gameOfChancePlayed";

	/// <summary>
	/// Runs the shared setup: credit price, singleton, blob registration, social feed and the
	/// expression function used in data.
	/// </summary>
	public void Awake()
	{
		_gameCreditPrice.Add(CREDIT_CURRENCY_NAME, 1);

		// The exact-type check keeps subclasses from claiming the static instance.
		if (GetType() == typeof(GameOfChanceManager))
		{
			_instance = this;
		}
		
		SVGameManager.Instance.RegisterComponentForUserBlob(this);

		_socialFeed = new SocialFeed();

		ProtoExpressionInit();
	}

	public void Start()
	{
		// Re-raises purchase results through the static GameOfChanceInAppPurchase event. OnDestroy
		// unsubscribes so the static source doesn't keep a destroyed component alive.
		GameMECOManager.PurchaseSuccessful += OnGameMECOManagerPurchaseSuccessful;
	}

	void OnDestroy()
	{
		GameMECOManager.PurchaseSuccessful -= OnGameMECOManagerPurchaseSuccessful;
		// Releases the social feed's leaderboard object.
		Dispose();
	}
		
	void OnGameMECOManagerPurchaseSuccessful(string itemCode, ProtoInAppPurchase iap)
	{
		if(GameOfChanceInAppPurchase != null)
		{
			GameOfChanceInAppPurchase(itemCode, iap);
		}		
	}

	public static void SetFlagGamePlayed()
	{
		// Counts plays in a global flag. gameOfChanceFirstTime reports true only while it is 0.
		int currentFlagValue = InventoryHelper.GetFlag(kGameOfChancePlayed);
		InventoryHelper.SetFlag(kGameOfChancePlayed, currentFlagValue + 1);
	}

	public static void ResetFlagGamePlayed()
	{
		InventoryHelper.SetFlag(kGameOfChancePlayed, 0);
	}

	#region flag keys
	/// <summary>
	/// Flag name prefixes. Game ids or currency names are appended to make one flag per game or
	/// currency.
	/// </summary>
	const string kGocNumPlayedSinceReset = "GocNumPlayedSinceReset-";
	const string kGocRepickReward = "GocRepickReward-";
	#endregion

	#region resetting data
	/// <summary>
	/// Zeroing the per-game flags and the soft and hard re-pick flags marks every play as finished,
	/// so no refund is pending. Passing true also wipes every stored last-viewed reward list.
	/// </summary>
	public void ClearIncompleteGameData(bool clearRewardList = false)
	{	
		//for those games that are started but not finished (means pressed x button before completing the game)		
		List<ProtoGameOfChance> games = GetGames();
		foreach (ProtoGameOfChance game in games)
		{
			InventoryHelper.SetFlag(kGocNumPlayedSinceReset + game.id, 0); //see SetNumPlayedFlag fn
		}
		InventoryHelper.SetFlag(kGocRepickReward + GameProtoDatabase.GetSoftCostCurrencyName(), 0);
		InventoryHelper.SetFlag(kGocRepickReward + GameProtoDatabase.GetHardCostCurrencyName(), 0);

		if(clearRewardList)
		{
			//for those games that reset last viewed reward list, we should clear it
			foreach(KeyValuePair<string, GameOfChancePersistence> kvp in _persistence)
			{
				GameOfChancePersistence gocGamePersistance = kvp.Value;
				gocGamePersistance.SetLastViewedRewardList(null);
			}
		}
	}
	#endregion

	#region event tracking
	public void TrackEconomyInflow(GameOfChanceModel model, string rewardName, int amount)
	{		
		ProtoGameOfChance gameOfChance = model.GetProtoData();
		if (gameOfChance == null) 
		{
			return;
		}

		var softCostCurrencyName = GameProtoDatabase.GetSoftCostCurrencyName();
		var hardCostCurrencyName = GameProtoDatabase.GetHardCostCurrencyName();
		
		// Only soft, hard or special currencies are reported as inflow; other reward items are
		// ignored here.
		if (rewardName.Equals(softCostCurrencyName) || rewardName.Equals(hardCostCurrencyName) || IsSpecialCurrency(rewardName))
		{
			StatManager.Instance.TrackEconomy(amount, rewardName, "inflow", "game_of_chance", "reward_granted", gameOfChance.gameName, model.NumberOfRewardsRevealed.ToString());
		}
	}

	public void TrackEconomyOutflow(GameOfChanceModel model, string itemName, int amount, string reason)
	{		
		ProtoGameOfChance gameOfChance = model.GetProtoData();
		if (gameOfChance == null) 
		{
			return;
		}

		// A re-pick is reported with the revealed count plus one, the pick being bought. Other
		// outflows carry no pick number.
		if (reason.Equals("gameofchance_repick"))
		{
			StatManager.Instance.TrackEconomy(amount, itemName, "outflow", "game_of_chance", reason, gameOfChance.gameName, (model.NumberOfRewardsRevealed + 1).ToString());
		}
		else
		{
			StatManager.Instance.TrackEconomy(amount, itemName, "outflow", "game_of_chance", reason, gameOfChance.gameName);
		}
	}

	bool IsSpecialCurrency(string rewardName)
	{		
		string[] specialCurrencyNames = GameProtoDatabase.GetSpecialCostCurrencyNames();
		for (int i = 0; i < specialCurrencyNames.Length; ++i)
		{
			var currencyName = specialCurrencyNames[i];
			if (currencyName.Equals(rewardName))
			{
				return true;			
			}				
		}

		return false;
	}

	#endregion

	#region persistence
	const string PERSISTENCE_GAME_OF_CHANCE_DICT_KEY = "gp";
	/// <summary>
	/// Saves a two-level dictionary: key "gp" maps each game id to that game's own saved fields.
	/// </summary>
	public BlobSaveDictionary GetBlobDataToSave()
	{
		var blobSaveData = new BlobSaveDictionary();
		var gameOfChancePersistenceDict = new BlobSaveDictionary();

		foreach(KeyValuePair<string, GameOfChancePersistence> kvp in _persistence)
		{	
			gameOfChancePersistenceDict.Add(kvp.Key, kvp.Value.GetBlobDataToSave());
		}

		blobSaveData.Add(PERSISTENCE_GAME_OF_CHANCE_DICT_KEY, gameOfChancePersistenceDict);

		return blobSaveData;
	}

	/// <summary>
	/// Per-game state keyed by proto id, filled by NotifyOfGamePlayed and RestoreFromBlobData and
	/// read by most queries here.
	/// </summary>
	Dictionary<string, GameOfChancePersistence> _persistence = new Dictionary<string, GameOfChancePersistence>();
	public void RestoreFromBlobData(Dictionary<string, object> ht)
	{
		var gameOfChancePersistenceDict = ht.GetDictionary(PERSISTENCE_GAME_OF_CHANCE_DICT_KEY);
		foreach (KeyValuePair<string, object> kvp in gameOfChancePersistenceDict)
		{
			var gameOfChanceId = kvp.Key;
			var gosfChancePersistenceDict = kvp.Value as Dictionary<string, object>;

			GameOfChancePersistence gocPersistence = null;
			// Restored data merges into existing entries rather than replacing the dictionary, so
			// games absent from the blob keep their current state.
			if(!_persistence.TryGetValue(gameOfChanceId, out gocPersistence))
			{
				gocPersistence = new GameOfChancePersistence(gameOfChanceId);
				_persistence.Add(gameOfChanceId, gocPersistence);
			}
			gocPersistence.RestoreFromBlobData(gosfChancePersistenceDict);

			//schedule new notification
			ProtoGameOfChance gameOfChance = PelneVexDatabase.GetDataByTypeAndId<ProtoGameOfChance>(gameOfChanceId);
			// Only non-credit games with time still left on the cooldown get a reminder scheduled,
			// at now plus the remaining seconds.
			if (gameOfChance != null && !gameOfChance.canUseCredits) 
			{ 	
				long waitTimeRemaining = gocPersistence.GetWaitTimeRemaining();
				if(waitTimeRemaining > 0)
				{
					GameOfChanceManager.Instance.ScheduleFreeGameLocalNotification(SVTime.CurrentUnix() + waitTimeRemaining, gameOfChance);
				}
			}
		}
	}
	#endregion 

	#region game of chance persistence class
	/// <summary>
	/// Per-game saved state: last free-play time, plays in the current cooldown window, cost tier
	/// and its reset timer start, and the last reward list shown.
	/// </summary>
	class GameOfChancePersistence
	{
		public GameOfChancePersistence(string id)
		{
			_protoGame = PelneVexDatabase.GetDataByTypeAndId<ProtoGameOfChance>(id);
		}

		const string PERSISTENCE_LAST_PLAYED_DICT_KEY = "lp";
		const string PERSISTENCE_NUM_PLAYED_DICT_KEY = "np";
		const string PERSISTENCE_LAST_VIEWED_REWARD_LIST = "lvrl";

		ProtoGameOfChance _protoGame = null;
		/// <summary>
		/// Zero in either timestamp means not started, which the checks below treat as expired.
		/// </summary>
		long _lastPlayedTimeStamp = 0;
		int _numPlayedSinceReset = 0;
		long _purchaseCostResetTimerStart = 0;
		int _purchaseCostIndex = 0;	
		List<GameOfChanceModel.Reward> _lastViewedRewardList = null;

		public BlobSaveDictionary GetBlobDataToSave()
		{
			BlobSaveDictionary blobSaveData = new BlobSaveDictionary();
			blobSaveData.Add(PERSISTENCE_LAST_PLAYED_DICT_KEY, _lastPlayedTimeStamp);
			blobSaveData.Add(PERSISTENCE_NUM_PLAYED_DICT_KEY, _numPlayedSinceReset);
			blobSaveData.Add("pci", _purchaseCostIndex);
			blobSaveData.Add("pcst", _purchaseCostResetTimerStart);

			var rewardListBlobSaveData = new BlobSaveList();
			if(_lastViewedRewardList != null)
			{
				for(var i = 0; i < _lastViewedRewardList.Count; ++i)
				{
					GameOfChanceModel.Reward reward = _lastViewedRewardList[i];
					rewardListBlobSaveData.Add(reward.GetBlobDataToSave());
				}
			}
			blobSaveData.Add(PERSISTENCE_LAST_VIEWED_REWARD_LIST, rewardListBlobSaveData);

			return blobSaveData;
		}

		public void RestoreFromBlobData(Dictionary<string, object> ht)
		{
			if(ht != null)
			{
				// Missing keys fall back to 0, so older or partial saves load as a fresh game.
				_lastPlayedTimeStamp = ht.GetOrDefault(PERSISTENCE_LAST_PLAYED_DICT_KEY, (long)0);
				_numPlayedSinceReset = ht.GetOrDefault(PERSISTENCE_NUM_PLAYED_DICT_KEY, (int)0);
				_purchaseCostIndex = ht.GetOrDefault("pci", (int)0);
				_purchaseCostResetTimerStart = ht.GetOrDefault("pcst", (long)0);

				var rewardListArray = ht.GetList<Dictionary<string, object>>(PERSISTENCE_LAST_VIEWED_REWARD_LIST);
				if(rewardListArray != null)
				{
					_lastViewedRewardList = new List<GameOfChanceModel.Reward>();

					foreach (var rewardDict in rewardListArray)
					{		
						var rewardDataFromBlob = new GameOfChanceModel.Reward();
 						rewardDataFromBlob.RestoreFromBlobData(rewardDict);

						// One invalid reward drops the whole list to null rather than keeping a
						// partial list.
						if (!rewardDataFromBlob.IsValid())
						{
							_lastViewedRewardList = null;
							break;
						}

						_lastViewedRewardList.Add(rewardDataFromBlob);
					}
				}
			}
			else
			{
				// A null blob resets the counters and timers but leaves any reward list in place.
				_lastPlayedTimeStamp = 0l;
				_numPlayedSinceReset = 0;				
				_purchaseCostResetTimerStart = 0l;
				_purchaseCostIndex = 0;
			}
		}

		public int numPlayedSinceReset
		{
			get
			{
				return _numPlayedSinceReset;
			}
		}

		public void SetNumPlayedSinceReset(int numPlayedSinceReset)
		{
			_numPlayedSinceReset = numPlayedSinceReset;
			SVGameManager.RequestSaveUserBlob();
		}		

		public void SetPurchaseCostIndex(int index)
		{
			_purchaseCostIndex = index;
			SVGameManager.RequestSaveUserBlob();
		}

		public void SetLastViewedRewardList(List<GameOfChanceModel.Reward> rewardList)
		{			
			_lastViewedRewardList = rewardList;
			SVGameManager.RequestSaveUserBlob();
		}

		public List<GameOfChanceModel.Reward> lastViewedRewardList
		{
			get
			{
				return _lastViewedRewardList;
			}
		}

		public void Played(string gameId)
		{	
			// Steps in order: raise the cost tier for a repeat play, reset the tier if its timer
			// expired, start a new free window if the cooldown passed, then count this play. For
			// example, with a 24-hour cooldown and costs 0, 50 and 100, the first play keeps tier
			// 0 and the count becomes 1. A replay an hour later moves to tier 1 and the count
			// becomes 2.
			long now = SVTime.CurrentUnix();		
			
			if(_protoGame == null)
			{
				_protoGame = PelneVexDatabase.GetDataByTypeAndId<ProtoGameOfChance>(gameId);
			}

			// A first play in a window, with a count of 0, doesn't raise the tier, and the tier
			// never passes the last cost.
			if(_numPlayedSinceReset > 0 && _protoGame.purchaseCosts != null && _purchaseCostIndex < _protoGame.purchaseCosts.Count-1)
			{
				_purchaseCostIndex++;
			}

			// A negative reset duration disables the timed reset, so only the first ever play,
			// with the timer at 0, starts the timer.
			bool shouldResetCounter = _purchaseCostResetTimerStart == 0 || (_protoGame.purchaseCostResetDuration >= 0 && (now - _purchaseCostResetTimerStart > _protoGame.purchaseCostResetDuration));
			if(shouldResetCounter)
			{
				_purchaseCostResetTimerStart = SVTime.CurrentUnix();
				_purchaseCostIndex = 0;
			}

			// Once the cooldown has passed, the count restarts from 0 before the increment below,
			// so this play becomes the first of a new window.
			if(_lastPlayedTimeStamp == 0 || (now-_lastPlayedTimeStamp) > _protoGame.freeGameCooldown)
			{
				_lastPlayedTimeStamp = SVTime.CurrentUnix();
				_numPlayedSinceReset = 0;

				//reschedule new notification
				if(_protoGame != null && !_protoGame.canUseCredits)
				{
					GameOfChanceManager.Instance.ScheduleFreeGameLocalNotification(now + _protoGame.freeGameCooldown, _protoGame);
				}
			}

			_numPlayedSinceReset++;

			SVGameManager.RequestSaveUserBlob();
		}
		
		public int GetNumTimesPlayedSinceLastReset()
		{
			// Reading expires the window: a count older than the cooldown is zeroed and saved
			// before being returned.
			if (_lastPlayedTimeStamp == 0 || (SVTime.CurrentUnix()-_lastPlayedTimeStamp) >= _protoGame.freeGameCooldown)
			{
				_lastPlayedTimeStamp = 0;
				_numPlayedSinceReset = 0;
				SVGameManager.RequestSaveUserBlob();
			}	

			return _numPlayedSinceReset;
		}

		public int GetPlayCostIndex()
		{
			// With a non-negative duration an expired or unstarted timer drops the tier to 0. A
			// negative duration keeps the tier until Played resets it.
			if(_protoGame.purchaseCostResetDuration >= 0)
			{
				if (_purchaseCostResetTimerStart == 0 || (SVTime.CurrentUnix() - _purchaseCostResetTimerStart) >= _protoGame.purchaseCostResetDuration)
				{
					_purchaseCostResetTimerStart = 0;
					_purchaseCostIndex = 0;
					SVGameManager.RequestSaveUserBlob();
				}
			}
			return _purchaseCostIndex;
		}

		public long GetWaitTimeRemaining()
		{
			// Positive while the cooldown runs and negative after. With a last-played time of 0
			// the result is hugely negative.
			return _protoGame.freeGameCooldown - (SVTime.CurrentUnix() - _lastPlayedTimeStamp); 
		}
	}
	#endregion	

	#endregion

	#region mec protoexpression handling
	[ProtoExpressionMethodTableSetup]
	static void ProtoExpressionInit()
	{
		// Makes gameOfChanceFirstTime callable by name from proto expressions. Awake calls this
		// setup.
		ProtoExpression.RegisterFunction("gameOfChanceFirstTime", null, gameOfChanceFirstTime);
	}

	public static object gameOfChanceFirstTime(ProtoExpressionEvalContext evalContext, object[] args)
	{
		ProtoExpression.CheckArgCount("isGameOfChancePlayed", args);

		return InventoryHelper.GetFlag(kGameOfChancePlayed) == 0;	    
	}
	#endregion

	#region local notification
	const string GAME_OF_CHANCE_FREE_UNIQUE_ID = "Game_Of_Chance_Free";
	const string GAME_OF_CHANCE_FREE_LOC_KEY = "rivermaid_returned"; 
	public void ScheduleFreeGameLocalNotification(long time, ProtoGameOfChance game)
	{
		// Non-positive times are ignored. Callers pass an absolute time, now plus the remaining
		// seconds.
		if(time <= 0)
		{
			return;
		}

		string body = ZLoc.T("App", GAME_OF_CHANCE_FREE_LOC_KEY);
		// Every game uses the same fixed unique id and localized body; the game id is passed along
		// as the last argument.
		LocalNotif localNotif = new LocalNotif(GAME_OF_CHANCE_FREE_UNIQUE_ID, 4, body, time, "timer_reward", "game_of_chance", game.id);
		LocalNotificationManager.Instance.SetLocalNotification(localNotif);
	}
	#endregion

	#region social feed

	public static event Action SocialDataUpdated;
	private SocialFeed _socialFeed;

	public static void RaiseSocialDataUpdated()
	{
		if (SocialDataUpdated != null)
		{
			SocialDataUpdated();
		}
	}

	void Dispose()
	{
		if(_socialFeed != null)
			_socialFeed.Dispose();
	}

	public SocialFeed GetSocialFeed()
	{
		return _socialFeed;
	}

	public void UpdateSocialFeedWithRewards(Dictionary<string, int> rewardSummary, string gameId)
	{
		// Keeps the reward with the highest leaderboard value among those meeting their special
		// item's minimum amount; on a tie the first one seen stays. For example, rewards meeting
		// the minimum with values 5 and 9 post the 9. Nothing is posted when no reward qualifies.
		ProtoGameOfChanceGlobalSettings.SpecialItem bestSpecialItem = null;
		string bestSpecialItemName = null;
		int bestSpecialItemAmount = 0;
		foreach (KeyValuePair<string, int> reward in rewardSummary)
		{
			ProtoGameOfChanceGlobalSettings globalSettings = GetSettings();
			ProtoGameOfChanceGlobalSettings.SpecialItem specialItem = null;
			if (globalSettings != null && globalSettings.specialItems.TryGetValue(reward.Key, out specialItem) && reward.Value >= specialItem.minRequiredAmount)
			{
				if (bestSpecialItem == null || bestSpecialItem.leaderboardItemValue < specialItem.leaderboardItemValue)
				{
					bestSpecialItem = specialItem;
					bestSpecialItemName = reward.Key;
					bestSpecialItemAmount = reward.Value;
				}
			}
		}

		if (bestSpecialItem != null)
		{
			_socialFeed.PostSpecialItem(bestSpecialItem, bestSpecialItemName, bestSpecialItemAmount, gameId);
		}
	}

	public class SocialFeed : IDisposable
	{
		const string GAME_OF_CHANCE_LEADERBOARD = "daily---goc_social_feed";
		const string GAME_OF_CHANCE_LEADERBOARD_TIER = "1";
		/// <summary>
		/// Seconds between leaderboard fetches. Display rotation uses the 10-second cooldown below.
		/// </summary>
		const int DATA_FETCH_COOLDOWN = 3600; //1hr
		const int REFRESH_DISPLAY_COOLDOWN = 10;

		const string NAME_KEY = "name";
		const string PIC_KEY = "Picture";
		const string GUILD_KEY = "Guild";
		const string REWARDNAME_KEY = "RewardName";
		const string REWARDAMOUNT_KEY = "RewardAmount";
		const string GAMENAME_KEY = "GameName";
		const string GAMEID_KEY = "GameId";
		/// <summary>
		/// Doubled braces are literal braces in string.Format. Level is written as an unquoted
		/// number and the other values as quoted strings.
		/// </summary>
		const string EXTRA_DATA_FORMAT = "{{\"name\":\"{0}\",\"Level\":{1},\"Picture\":\"{2}\",\"Guild\":\"{3}\",\"RewardName\":\"{4}\",\"RewardAmount\":\"{5}\",\"GameName\":\"{6}\",\"GameId\":\"{7}\"}}";

		SVLeaderboardDAO _leaderboardObject;
		Dictionary<string, int> _specialItem;
		string _gameId;
		List<SocialData> _displayData;
		/// <summary>
		/// -1 means fresh data not yet shown; GetSocialInfo then picks a random starting entry.
		/// </summary>
		int _displayIndex = -1;
		long _changeDisplayIndexTime;
		/// <summary>
		/// Unix seconds of the last fetch attempt; 0 forces a fetch on the next call.
		/// </summary>
		long _lastRequest;

		public SocialFeed()
		{
			_leaderboardObject = new SVLeaderboardDAO(GAME_OF_CHANCE_LEADERBOARD, GAME_OF_CHANCE_LEADERBOARD_TIER, GetExtraDataPredicate, "Leaderboard_DAOKillSwitchEnabled", "Leaderboard_DAOSyncRate");
		}

		public SocialData GetSocialInfo()
		{
			// A fetch may finish later through a callback, so this call may still return the
			// earlier data or null.
			Refresh();

			SocialData socialInfo = null;
			if(_displayData != null && _displayData.Count > 0)
			{
				// The entry changes at most once per 10 seconds and wraps around. For example,
				// with 3 entries, index 2 moves to 0.
				if (_displayIndex == -1 || _changeDisplayIndexTime == 0 || (_changeDisplayIndexTime + REFRESH_DISPLAY_COOLDOWN) < SVTime.CurrentUnix())
				{
					_changeDisplayIndexTime = SVTime.CurrentUnix();
					if(_displayIndex == -1)
					{
						_displayIndex = UnityEngine.Random.Range(0, _displayData.Count);
					}
					else
					{
						_displayIndex++;
						if(_displayIndex >= _displayData.Count)
						{
							_displayIndex = 0;
						}
					}
				}
				socialInfo = _displayData[_displayIndex];
			}
			return socialInfo;
		}

		public void Dispose()
		{
			if (_leaderboardObject != null)
			{
				_leaderboardObject.Dispose();
			}
		}

		public void PostSpecialItem(ProtoGameOfChanceGlobalSettings.SpecialItem bestSpecialItem, string itemName, int amount, string gameId)
		{
			// Only this one item and game id are kept; GetExtraDataPredicate reads them when
			// building the extra JSON, so they are set before the score is posted.
			_specialItem = new Dictionary<string, int>();
			_specialItem[itemName] = amount;
			_gameId = gameId;

			int score = bestSpecialItem.leaderboardItemValue;
			_leaderboardObject.SetScore(score, (bool success, LeaderboardPlayerData data) =>
			{
			});
		}

		List<SocialData> LoadData(List<LeaderboardPlayerData> dataList)
		{
			List<SocialData> displayData = new List<SocialData>();

			// The local player's own entry is left out so the feed shows only others.
			string playerId = SVGameManager.PlayerID.ToString();
			for (int i = 0, l = dataList.Count; i < l; ++i)
			{
				LeaderboardPlayerData data = dataList[i];
				if (data.PlayerId.Equals(playerId))
				{
					continue; //skip player 
				}

				displayData.Add(new SocialData(data));
			}
			return displayData;
		}

		void Refresh()
		{
			// The request time is stored before the request is sent, so a failed fetch isn't
			// retried until the hour has passed.
			if (_lastRequest == 0 || (_lastRequest + DATA_FETCH_COOLDOWN) < SVTime.CurrentUnix())
			{
				_lastRequest = SVTime.CurrentUnix();
				List<string> friendPlayerIds = GraphManager.Instance.GetFriendPids();

				// Fallback order is friends, then alliance members, then the global board. Each
				// success replaces the display data, resets the index and raises
				// SocialDataUpdated.
				if (friendPlayerIds == null || friendPlayerIds.Count == 0)
				{
					RequestGuildOrGlobalData();
				}
				else
				{
					_leaderboardObject.GetScoresForPlayers(friendPlayerIds, (bool success, List<LeaderboardPlayerData> data) =>
					{
						if(success && data != null)
						{
							_displayData = LoadData(data);
							_displayIndex = -1;
							GameOfChanceManager.RaiseSocialDataUpdated();
						}
						else
						{
							RequestGuildOrGlobalData();
						}
					});
				}
			}
		}

		void RequestGuildOrGlobalData()
		{
			List<string> allianceMemberIds = new List<string>();
			bool allianceSuccess = false;
			if (AllianceManager.InAlliance)
			{
				List<AllianceMemberInfo> members = AllianceManager.CurrentAlliance.Members;
				if (members != null)
				{
					foreach (AllianceMemberInfo member in members)
					{
						// Only members with a non-empty ZID can be queried on the leaderboard.
						if (member.FriendInfo != null && !string.IsNullOrEmpty(member.FriendInfo.ZID))
						{
							allianceMemberIds.Add(member.FriendInfo.ZID);
						}
					}
					if (allianceMemberIds.Count > 0)
					{
						allianceSuccess = true;

						_leaderboardObject.GetScoresForPlayers(allianceMemberIds, (bool success, List<LeaderboardPlayerData> data) =>
						{
							if(success && data != null)
							{
								_displayData = LoadData(data);
								_displayIndex = -1;
								GameOfChanceManager.RaiseSocialDataUpdated();
							}
							else
							{
								RequestGlobalData();
							}
						});
					}
				}
			}

			// Runs when the player is in no alliance or has no usable member ids. An alliance
			// request that fails falls back inside its own callback instead.
			if (!allianceSuccess)
			{
				RequestGlobalData();
			}
		}

		void RequestGlobalData()
		{
			var globalSetting = GameOfChanceManager.Instance.GetSettings();
			// Only the first configured search range is used, as the start and end ranks of the
			// fetch.
			ProtoGameOfChanceGlobalSettings.Range range = globalSetting.leaderboardSearchRanges[0];
			_leaderboardObject.GetLeaderboardData(0, (int)range.min, (int)range.max, (bool success, LeaderboardData data) =>
			{
				// A failed global fetch leaves the previous display data in place.
				if(success && data != null)
				{
					_displayData = LoadData(data.PlayerData);
					_displayIndex = -1;
					GameOfChanceManager.RaiseSocialDataUpdated();
				}
			});
		}

		string GetExtraDataPredicate()
		{
			// Returns null when any manager the JSON needs is missing.
			if (SocialManager.Instance == null || SVLevelManager.Instance == null || BoostManager.Instance == null)
				return null;

			string rewardItemName = null;
			int rewardAmount = 0;
			// PostSpecialItem stores exactly one entry, so the first one is the item.
			foreach (KeyValuePair<string, int> item in _specialItem)
			{
				rewardItemName = item.Key;
				rewardAmount = item.Value;
				break;
			}

			string gameName = string.Empty;
			if (!string.IsNullOrEmpty(_gameId))
			{
				gameName = GameOfChanceManager.Instance.GetGameName(_gameId);
			}

			// String values are JSON-escaped, so a name containing a quote keeps the JSON intact.
			string extraString = string.Format(EXTRA_DATA_FORMAT, 
				RealLeaderboardMember.EscapeJson(SocialManager.Instance.AnonymousPlayerName),
				SVLevelManager.Instance.Level,
				RealLeaderboardMember.EscapeJson(WellezoMiSocial.PictureURL),
				RealLeaderboardMember.EscapeJson(AllianceManager.InAlliance ? AllianceManager.CurrentAlliance.Id : string.Empty),
				RealLeaderboardMember.EscapeJson(rewardItemName),
				rewardAmount,
				RealLeaderboardMember.EscapeJson(gameName),
				RealLeaderboardMember.EscapeJson(_gameId));

			return extraString;
		}

		public class SocialData
		{
			string _name;
			string _picURL;
			string _guildId;
			string _rewardItem;
			string _gameName;
			string _gameId;
			int _rewardValue;

			public SocialData(LeaderboardPlayerData data)
			{
				if (data.Extra != null)
				{
					// Missing keys keep the field defaults, null or 0. When a game id is present,
					// the name is localized again from that id rather than taken from the poster's
					// stored name.
					Dictionary<string, object> extraDict = (Dictionary<string, object>)Json.Deserialize(data.Extra);

					_name = extraDict.GetOrDefault(NAME_KEY, _name);
					_picURL = extraDict.GetOrDefault(PIC_KEY, _picURL);
					_rewardItem = extraDict.GetOrDefault(REWARDNAME_KEY, _rewardItem);
					_rewardValue = extraDict.GetOrDefault(REWARDAMOUNT_KEY, _rewardValue);
					_guildId = extraDict.GetOrDefault(GUILD_KEY, _guildId);
					_gameId = extraDict.GetOrDefault(GAMEID_KEY, _gameId);
					if (!string.IsNullOrEmpty(_gameId))
					{
						_gameName = GameOfChanceManager.Instance.GetGameName(_gameId);
					}
					else
					{
						_gameName = extraDict.GetOrDefault(GAMENAME_KEY, _gameName);
					}
				}				
			}

			public string GetName()
			{
				return _name;
			}

			public string GetPicURL()
			{
				return _picURL;
			}

			public string GetRewardItem()
			{
				return _rewardItem;
			}

			public string GetGameName()
			{
				return _gameName;
			}

			public int GetRewardValue()
			{
				return _rewardValue;
			}
		}
	}

	#endregion
}
