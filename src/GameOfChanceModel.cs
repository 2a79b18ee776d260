/*
 * Runs one round of a pick-a-card game over a fixed number of reward cards. Init charges the entry
 * cost (goc credits or the manager's purchase price) and calls ChangeState, which from INITIALIZE
 * generates or reloads the rewards, shuffles them and moves to INITIAL_SHOW_ALL; the next
 * ChangeState shuffles again and starts play. During SHUFFLED_GAME_IN_PROGRESS, PickReward spends
 * a free pick or accepts a paid one and reveals a card, GrantRewards counts what was granted, and
 * ChangeState moves to DONE once that count reaches numberOfRewards. Static events tell listeners
 * about state changes, shuffles, openings and grants.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GameOfChanceModel
{
	/// <summary>
	/// ChangeState advances with ++, so INITIALIZE, INITIAL_SHOW_ALL, SHUFFLED_GAME_IN_PROGRESS and
	/// DONE must stay in this order; NOT_SHUFFLED has no case there, so a model in that state never
	/// advances.
	/// </summary>
	public enum GameState
	{
		INITIALIZE,
		INITIAL_SHOW_ALL,
		SHUFFLED_GAME_IN_PROGRESS,
		DONE,
		NOT_SHUFFLED
	}

	public const int NUM_POTENTIAL_REWARDS = 9; //This is based on 3X3 grid for current GOC where s,s2,s3 are tied to it.
	private ProtoGameOfChance _protoData = null;
	private List<Reward> _rewardsList = new List<Reward>( NUM_POTENTIAL_REWARDS );
	/// <summary>
	/// PickReward spends these before it looks at the paid flag, and GetPickCost returns an empty
	/// cost while any remain.
	/// </summary>
	private int _numRemainingFreePicks = 0;
	private int _numRevealed = 0;
	/// <summary>
	/// Incremented once per item entry of a granted card, so a card holding two items adds two;
	/// CanPickReward compares this against numberOfRewards.
	/// </summary>
	private int _numGranted = 0;
	private ProtoGameOfChance.PickCost[] _pickCosts;
	/// <summary>
	/// Fraction added on top of each paid pick cost, taken from the proto expression or 0 when it
	/// gives no value.
	/// </summary>
	private float _costModifier = 0; //cost modifier
	private Reward _revealAllReward;
	/// <summary>
	/// Multiplies chanceOfRevealAll; Init reads it from the GOC_RevealAllMultiplier setting.
	/// </summary>
	private float _revealAllModifier = 1f;
	private GameState _currentState;


	public static event Action<GameState>	ChangeStateEvent;
	public static event Action<GameState>	RewardsShuffled;
	//This event reports index so you can check in _rewardsList and GameOfChanceManager.
	public static event Action<int, Reward> RewardGranted; //Use this event only for InGameModel.
	//This event reports the gameModel so that the client can ensure only their model's rewards are granted
	public static event Action<GameOfChanceModel, Reward> RewardGrantedForModel;
	//This event is also only for InGameModel(AutoGoc), primarily.
	//As of now, you can't flip card in AutoGoc mode.
	public static event Action<int, Reward> RewardOpened;
	public static event Action RevealAll;
	public static event Action PickMoreRewardsEvent; //Event to call when player buys more rewards
	public const string kRepick = "gameofchance_repick";
	public const string kStartNewGame = "gameofchance_start_game";
    public const string kItemDescriptionKey = "_description_goc";

	/// <summary>
	/// One card: the item counts it pays out, the boosted part of those counts, and flags for
	/// revealed, reveal-all and special; it can be written to and rebuilt from a blob dictionary.
	/// </summary>
	public class Reward
	{
		Dictionary<string, int> _actualReward;
		Dictionary<string, int> _actualRewardBoostAmounts;
		bool _revealed = false;
		/// <summary>
		/// The five-argument constructor overwrites this; the parameterless one leaves it true and
		/// both dictionaries null until RestoreFromBlobData fills them.
		/// </summary>
		bool _isRevealAllReward = true;
		bool _isSpecial = false;
		string _lootTableId;

		/// <summary>
		/// GrantRewards sets this before raising its events, and skips any card already marked.
		/// </summary>
		public bool Granted { get; set;}

		public Reward( Dictionary<string, int> reward, bool isSpecial, Dictionary<string, int> lootBoostAmounts, string lootTableId ) : this(reward, isSpecial, false, lootBoostAmounts, lootTableId)
		{
		}

		public Reward( Dictionary<string, int> reward, bool isSpecial, bool isRevealAllReward, Dictionary<string, int> lootBoostAmounts, string lootTableId )
		{
			_actualReward = reward;
			_actualRewardBoostAmounts = lootBoostAmounts;
			_isRevealAllReward = isRevealAllReward;
			_isSpecial = isSpecial;
			_lootTableId = lootTableId;
		}

		public Reward () { }

		//Call this only once.
		public Dictionary<string, int> Reveal( out bool isRevealAll )
		{
			// The first call hands back the items and the reveal-all flag and marks the card
			// revealed; any later call returns null with isRevealAll false.
			Dictionary<string, int> reward = null;
			isRevealAll = false;

			if ( !_revealed )
			{
				reward = _actualReward;
				isRevealAll = _isRevealAllReward;
				_revealed = true;
			}
			return reward;
		}

		public Dictionary<string, int> GetReward()
		{
			return _actualReward;
		}

		public Dictionary<string, int> GetRewardBoosts()
		{
			return _actualRewardBoostAmounts;
		}
		
		public bool IsRevealed()
		{
			return _revealed;
		}

		public bool IsRevealAllReward()
		{
			return _isRevealAllReward;
		}

		public bool IsSpecialReward()
		{
			return _isSpecial;
		}

		public string GetLoottableName()
		{
			return _lootTableId;
		}

		//Call this to retrieve a dictionary containing data for this reward
		public BlobSaveDictionary GetBlobDataToSave()
		{
			// Saved layout: "ar" holds item counts, "arb" boost counts, then the three flags;
			// RestoreFromBlobData reads the same keys.
			BlobSaveDictionary rewardData = new BlobSaveDictionary();

			BlobSaveDictionary itemDict = new BlobSaveDictionary();
			rewardData.Add( "ar", itemDict );
			foreach (var pair in _actualReward)
			{
				itemDict.Add( pair.Key, pair.Value );
			}

			BlobSaveDictionary rewardBoostAmts = new BlobSaveDictionary();
			rewardData.Add( "arb", rewardBoostAmts );
			foreach (var boost in _actualRewardBoostAmounts)
			{
				rewardBoostAmts.Add( boost.Key, boost.Value );
			}

			rewardData.Add( "revealed", _revealed );
			rewardData.Add( "isRevealAllReward", _isRevealAllReward );
			rewardData.Add( "isSpecial", _isSpecial );
			return rewardData;
		}

		//Call this to re-hydrate the reward from data you may have retrieved from GetBlobDataToSave above
		public void RestoreFromBlobData( Dictionary<string, object> saveData )
		{
			// Saved numbers come back as object, so each is converted with Convert.ToInt32; a
			// dictionary absent from the save leaves the current one in place.
			Dictionary<string, object> actualReward = WellezoUtil.GetDictionary( saveData, "ar" );
			if( actualReward != null )
			{
				_actualReward = new Dictionary<string, int>();
				foreach( var pair in actualReward )
				{
					_actualReward.Add(pair.Key, Convert.ToInt32(pair.Value));
				}
			}

			Dictionary<string, object> actualRewardBoostAmounts = WellezoUtil.GetDictionary( saveData, "arb" );
			if( actualRewardBoostAmounts != null )
			{
				_actualRewardBoostAmounts = new Dictionary<string, int>();
				foreach( var pair in actualRewardBoostAmounts )
				{
					_actualRewardBoostAmounts.Add( pair.Key, Convert.ToInt32( pair.Value ) );
				}
			}

			// A missing flag keeps the value already on the card.
			_revealed = WellezoUtil.GetOrDefault(saveData, "revealed", _revealed);
			_isRevealAllReward = WellezoUtil.GetOrDefault(saveData, "isRevealAllReward", _isRevealAllReward);
			_isSpecial = WellezoUtil.GetOrDefault(saveData, "isSpecial", _isSpecial);
		}

		//Checks to make sure all rewards still valid
		public bool IsValid()
		{
			// Fails on a null dictionary or on the first item id that ItemManager no longer knows,
			// logging which check failed; the boost dictionary is checked the same way.
			if (_actualReward == null)
			{
				SVDebugLog.SplunkLog("GameOfChanceModel.IsValid _actualReward == null","","");
				return false;
			}
			foreach (string rewardName in _actualReward.Keys)
			{
				ProtoInventoryItem protoInventoryItem = ItemManager.Instance.GetItem(rewardName);
				if (protoInventoryItem == null)
				{
					SVDebugLog.SplunkLog("GameOfChanceModel.IsValid _actualReward rewardName="+rewardName+" doesn't exist","","");
					return false;
				}
			}

			if (_actualRewardBoostAmounts == null)
			{
				SVDebugLog.SplunkLog("GameOfChanceModel.IsValid _actualRewardBoostAmounts == null","","");
				return false;
			}
			foreach (string rewardName in _actualRewardBoostAmounts.Keys)
			{
				ProtoInventoryItem protoInventoryItem = ItemManager.Instance.GetItem(rewardName);
				if (protoInventoryItem == null)
				{
					SVDebugLog.SplunkLog("GameOfChanceModel.IsValid _actualRewardBoostAmounts rewardName="+rewardName+" doesn't exist","","");
					return false;
				}
			}

			return true;
		}
	}

	/// <summary>
	/// Because Init runs here, constructing a model charges the entry cost, builds the rewards and
	/// raises RewardsShuffled and ChangeStateEvent before the constructor returns.
	/// </summary>
	public GameOfChanceModel( ProtoGameOfChance protoData )
	{
		Init( protoData );
	}

	public int NumberOfRewardsRevealed
	{
		get
		{
			return _numRevealed;
		}
	}

	/// <summary>
	/// Stays true until the granted-item count reaches numberOfRewards; ChangeState uses it to
	/// leave SHUFFLED_GAME_IN_PROGRESS.
	/// </summary>
	public bool CanPickReward
	{
		get
		{
			return _numGranted < _protoData.numberOfRewards;
		}
	}

	public List<Reward> RewardsList
	{
		get
		{
			return _rewardsList;
		}
	}

	/// <summary>
	/// Resets the model from protoData and advances once through ChangeState, so it ends in
	/// INITIAL_SHOW_ALL with rewards in place.
	/// </summary>
	public void Init( ProtoGameOfChance protoData )
	{
		_protoData = protoData;
		// GenerateRewards may later replace this list outright with the manager's saved one.
		_rewardsList.Clear();
		_pickCosts = protoData.pickCosts;
		_costModifier = protoData.costModifierExpression.EvaluateOrDefault( 0f );
		_numRemainingFreePicks = _protoData.initialPickCount;
		_currentState = GameState.INITIALIZE;

		_revealAllModifier = (float)PelneVexDatabase.GetSetting( "GOC_RevealAllMultiplier" );

		// If the player has credit, deduct them first.  Otherwise, calculate the price of the game; If the player doesn't have
		// a fresh game, deduct the price.  Final state when starting game - 1 biz fresh games and the cost of game is deducted.
		Dictionary<string, int> optionalPrice = GameOfChanceManager.Instance.GetPurchasePrice(protoData);

		// When credits are allowed and the player holds any goc_credit, the manager deducts
		// credits first.
		if (_protoData.canUseCredits)
		{
			SVInventory inventory = InventoryHelper.Currency;
			int credits = inventory.GetCount("goc_credit");
			if (credits > 0)
			{
				GameOfChanceManager.Instance.DeductCredits();
			}
		}

		// A null price charges nothing; otherwise it is charged when credits are allowed, or else
		// only when the manager reports no fresh games.
		if (optionalPrice != null)
		{
			if(_protoData.canUseCredits)
				DeductRequirements(optionalPrice, kStartNewGame);
			else if(!GameOfChanceManager.Instance.HasFreshGames())
				DeductRequirements(optionalPrice, kStartNewGame);
		}

		ChangeState();
	}

	//returns LootTable reward dictionary.
	private static Dictionary<string, int> GetLootReward(string weightedListProtoId, WeightedProtoIdList list, Dictionary<Boost, Dictionary<string, int>> boostedLoot, out bool isSpecial, out string lootTableId)
	{
		// One weighted draw picks the loot table; that id feeds both LootArgs and the
		// ProtoLootTable lookup.
		string result = list.GetRandomEntry();
		isSpecial = false;
		LootArgs args = new LootArgs(result);
		lootTableId = args.LootTableName;
		// boostedLoot is the dictionary GenerateRewards later hands to GetCombinedBoostLoot.
		Dictionary<string,int> rewardDict = LootTableManager.Instance.RollDoobers(args, boostedLoot);
		LootTable lootTable = new LootTable(PelneVexDatabase.GetDataByTypeAndId<ProtoLootTable>(result));
		if (lootTable != null)
		{
			// isSpecial ends up as the flag of the last rolled item that matches a fixed drop;
			// items without a fixed drop leave it unchanged.
			foreach(KeyValuePair<string, int> reward in rewardDict)
			{
				ProtoFixedLootInfo fixedLoot = lootTable.FindDrop(reward.Key, false);
				if (fixedLoot != null)
				{
					isSpecial = fixedLoot.isSpecialItem;
				}
			}
		}

		// An empty roll is replaced by a fixed fallback entry so the card still pays something.
		if (rewardDict.Count == 0)
        {
			rewardDict.Add("coin", 665);
		}

		return rewardDict;
	}

	public void GenerateRewards()
	{
		// A saved set for this proto id takes precedence; new rewards are rolled only when none
		// exists or it is empty.
		List<Reward> existingReward = GameOfChanceManager.Instance.CheckLastViewedRewards( _protoData.id );

		if ( existingReward == null || existingReward.Count == 0 )
		{
			_rewardsList.Clear();
			int i = 0;
			bool shouldRevealAll = false;

			// Example: chanceOfRevealAll 0.1 and multiplier 1.5 give 0.15, so a Random.value of
			// 0.12 makes one card reveal-all.
			float revealAllChance = _protoData.chanceOfRevealAll * _revealAllModifier;
			if ( UnityEngine.Random.value <= revealAllChance )
			{
				shouldRevealAll = true;
			}

			WeightedProtoIdList list = new WeightedProtoIdList ( _protoData.weightedListOfLootTables );
			for ( ; i < _protoData.numberOfRewards; ++i )
			{
				bool isSpecial = false;
				string lootTableId = string.Empty;

				// First need to figure out if the player's loot will be boosted
				Dictionary<Boost, Dictionary<string, int>> boostAmounts = new Dictionary<Boost, Dictionary<string, int>>();
				Dictionary<string,int> rewards = GetLootReward( _protoData.weightedListOfLootTables, list, boostAmounts, out isSpecial, out lootTableId );
				Reward rewardModel;

				Dictionary<string, int> combinedBoosts = LootTableManager.GetCombinedBoostLoot(boostAmounts);

				// Only the first card rolled can be reveal-all, and that card is never special;
				// the flag is cleared right after.
				if ( shouldRevealAll )
				{
					rewardModel = new Reward( rewards, false, true, combinedBoosts, lootTableId );
					shouldRevealAll = false;
				}
				else
				{
					rewardModel = new Reward( rewards, isSpecial, combinedBoosts, lootTableId );
				}
				_rewardsList.Add( rewardModel );
			}
		}
		else
		{
			_rewardsList = existingReward;
		}

		// Both paths end in a shuffle, so a reloaded set also appears in a new order.
		GameOfChanceManager.SetFlagGamePlayed();
		ShuffleRewards();
	}

	public ProtoGameOfChance GetProtoData()
	{
		return _protoData;
	}

	public GameState GetState()
	{
		return _currentState;
	}

	public void RaiseChangeStateEvent( GameState state )
	{
		if(ChangeStateEvent != null)
			ChangeStateEvent(state);
	}

	public void RaiseRevealAll()
	{
		if ( RevealAll != null )
		{
			RevealAll();
		}
	}

	/// <summary>
	/// Advances at most one step per call and returns false once the round is DONE. Example: after
	/// Init the model is in INITIAL_SHOW_ALL; the next call shuffles and enters
	/// SHUFFLED_GAME_IN_PROGRESS; later calls stay there until CanPickReward is false.
	/// </summary>
	public bool ChangeState()
	{
		switch ( _currentState )
		{
		case GameState.INITIALIZE:
			GenerateRewards();
			// Raised after the increment, so listeners receive the new state.
			_currentState++;
			RaiseChangeStateEvent( _currentState );
			break;
		case GameState.INITIAL_SHOW_ALL:
			ShuffleRewards();
			_currentState++;
			RaiseChangeStateEvent( _currentState );
			break;
		case GameState.SHUFFLED_GAME_IN_PROGRESS:
			if ( !CanPickReward )
			{
				_currentState++;
				RaiseChangeStateEvent( _currentState );
			}
			break;
		case GameState.DONE:
			break;
		}

		return _currentState != GameState.DONE;
	}

	/// <summary>
	/// Returns a card's items only while all are shown (INITIAL_SHOW_ALL) or once that card is
	/// revealed; otherwise, or for an index at or past numberOfRewards, it returns null.
	/// </summary>
	public Dictionary<string, int> GetReward( int index, out bool isRevealAll )
	{
		Dictionary<string, int> reward = null;
		isRevealAll = false;

		if ( index < _protoData.numberOfRewards )
		{
			Reward rewardModel = _rewardsList[ index ];
			if ( _currentState == GameState.INITIAL_SHOW_ALL || rewardModel.IsRevealed() )
			{
				isRevealAll = rewardModel.IsRevealAllReward();
				reward = rewardModel.GetReward();
			}
		}
		return reward;
	}


	//returns cost dictionary
	public Dictionary<string, int> GetPickCost()
	{
		// While free picks remain this empty dictionary is the cost.
		Dictionary<string, int> ret = new Dictionary<string, int>(0);
		ProtoGameOfChance.PickCost pickCost = null;
		if( _numRemainingFreePicks <= 0 )
		{
			// The cost tier follows the reveal count and is held at the last tier. Example: three
			// tiers and _numRevealed 5 give index 4, clamped to 2; an itemAmount of 100 with
			// modifier 0.25 adds 25 for a cost of 125.
			int index = _numRevealed - 1;
			if( index >= _pickCosts.Length )
				index = _pickCosts.Length - 1;

			pickCost = _pickCosts[ index ];
			// The cast truncates, so 100 * 0.33 adds 33.
			int changeableCost = (int)(pickCost.itemAmount * _costModifier);
			ret.Add( pickCost.itemName, pickCost.itemAmount + changeableCost );
		}
		return ret;
	}

	/// <summary>
	/// Reveals a card only in SHUFFLED_GAME_IN_PROGRESS while fewer than numberOfRewards cards are
	/// revealed; a free pick is used first, otherwise paid must be true. Returns null when no pick
	/// happens.
	/// </summary>
	public Dictionary<string, int> PickReward( int pickedIndex, bool paid, out bool isRevealAllReward )
	{
		Dictionary<string, int> reward = null;
		bool pickCompleted = false;
		isRevealAllReward = false;
		// no need to know if we've already picked the reward at this point
		if( _numRevealed < _protoData.numberOfRewards && _currentState == GameState.SHUFFLED_GAME_IN_PROGRESS)
		{
			if( _numRemainingFreePicks > 0 )
			{
				_numRemainingFreePicks--;
				pickCompleted = true;
			}
			else if( paid == true )
			{
				pickCompleted = true;
			}

			if( pickCompleted )
			{
				_numRevealed++;

				// On the second-to-last reveal, a reveal-all card that is already revealed is
				// moved into the picked slot and the card from that slot takes its old place.
				if( _revealAllReward != null && _numRevealed == _protoData.numberOfRewards -1 )
				{
					if( _revealAllReward.IsRevealed() )
					{
						int searchIndex = _rewardsList.BinarySearch(_revealAllReward);
						Reward tempReward = _rewardsList[pickedIndex];
						_rewardsList[pickedIndex] = _revealAllReward;
						_rewardsList[searchIndex] = tempReward;
					}
				}

				// RewardOpened fires after the reveal, with whichever card now sits at
				// pickedIndex.
				reward = _rewardsList[pickedIndex].Reveal(out isRevealAllReward);
				if ( RewardOpened != null )
				{
					RewardOpened(pickedIndex, _rewardsList[pickedIndex]);
				}
			}
		}
		return reward;
	}

	//Called when card is clicked
	public void GrantRewardsToPlayer(int index)
	{
		// Adds a revealed, not-yet-granted card's items to inventory, records economy inflow per
		// item, then clears the manager's incomplete-game data.
		GameOfChanceManager manager = GameOfChanceManager.Instance;
		SVInventory inventory = InventoryHelper.Currency;

		Reward reward = _rewardsList[index];
		if( reward.IsRevealed() && !reward.Granted )
		{
			Dictionary<string, int> rewardList = reward.GetReward();
			foreach (KeyValuePair<string, int> pair in rewardList)
			{
				inventory.Add( pair.Key, pair.Value, "GameOfChance_Reward", false, null, false);
				manager.TrackEconomyInflow( this, pair.Key, pair.Value );
			}
			manager.ClearIncompleteGameData(true);
		}
	}

	/// <summary>
	/// Marks a revealed card granted, counts its items toward _numGranted, totals them per item for
	/// the social feed and raises RewardGranted and RewardGrantedForModel; it adds nothing to
	/// inventory.
	/// </summary>
	public void GrantRewards( int index )
	{
		SVInventory inventory = InventoryHelper.Currency;

		//Track all rewards for the player to share later.
		GameOfChanceManager manager = GameOfChanceManager.Instance;
		Dictionary<string, int> rewardsForSocial = new Dictionary<string, int>();

		Reward reward = _rewardsList[index];
		if( reward.IsRevealed() && !reward.Granted )
		{
			Dictionary<string, int> rewardList = reward.GetReward();
			reward.Granted = true;
			foreach( KeyValuePair<string, int> availableReward in rewardList )
			{
				_numGranted++;
				int currRewardedQuantity = 0;
				if(!rewardsForSocial.TryGetValue(availableReward.Key, out currRewardedQuantity))
				{
					rewardsForSocial.Add(availableReward.Key, availableReward.Value);
				}
				else
				{
					currRewardedQuantity += availableReward.Value;
					rewardsForSocial[availableReward.Key] = currRewardedQuantity;
				}
			}

			if ( RewardGranted != null )
			{
				RewardGranted( index, reward );
			}
			if ( RewardGrantedForModel != null )
			{
				RewardGrantedForModel ( this, reward );
			}
		}

		// Runs even when nothing was granted, passing an empty dictionary.
		manager.UpdateSocialFeedWithRewards( rewardsForSocial, _protoData.id );
	}

	/// <summary>
	/// While free picks remain GetPickCost is empty, so nothing is charged and no event fires.
	/// </summary>
	public void PickMoreRewards()
	{
		Dictionary<string, int> cost = GetPickCost();
		if( cost != null && cost.Count > 0)
		{
			DeductRequirements( cost, kRepick );
			GameOfChanceManager.Instance.SetRePickRewardFlag( cost );

			if( PickMoreRewardsEvent != null )
			{
				PickMoreRewardsEvent();
			}

        }
	}

	/// <summary>
	/// A null list does nothing and an empty one skips the inventory check; if the player lacks the
	/// items, nothing is deducted or tracked and no error is reported.
	/// </summary>
	void DeductRequirements( Dictionary<string, int> requirements, string reason="" )
	{
		if ( requirements == null )
		{
			return;
		}

		SVInventory inventory = InventoryHelper.Currency;
		bool checkItemsForInventory = requirements.Count == 0 || InventoryHelper.CheckItems( requirements, inventory );

		if ( checkItemsForInventory )
		{
			InventoryHelper.DeductRequirements( requirements, inventory, reason );
			if( GameOfChanceManager.Instance != null )
			{
				foreach( KeyValuePair<string, int> requirement in requirements )
				{
					GameOfChanceManager.Instance.TrackEconomyOutflow( this, requirement.Key, requirement.Value, reason );
				}
			}
		}
	}

	/// <summary>
	/// Listeners get the state as it is before ChangeState increments it, for example INITIALIZE on
	/// the first shuffle.
	/// </summary>
	public void ShuffleRewards()
	{
		_rewardsList.InPlaceShuffle();

		if ( RewardsShuffled != null )
		{
			RewardsShuffled( _currentState );
		}
	}

}
