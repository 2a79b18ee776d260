/*
 * Drives the slot-machine view of a game of chance: it wraps a GameOfChanceModel built from the
 * prototype passed to Initialize and exposes its state to bound UI through get-properties
 * refreshed by NotifyPropertyChanged. Control moves in one loop: model events (state change,
 * shuffle, reward opened, reward granted) and animation-complete callbacks set local flags and
 * raise property notifications, which make the UI play the next animation, whose completion comes
 * back here. A pick ends with a two-second coroutine that re-enables further picks. Static event
 * subscriptions made in Initialize are removed in OnDestroy, and a cached, shuffled list of
 * unrevealed rewards is trimmed as rewards are granted.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class GameOfChanceSlotMachineViewModel : ViewModelBase, IHardwareBackButtonHandler
{
    private GameOfChanceManager _gocManager;

    private ProtoGameOfChance _protoGame;
    private GameOfChanceModel _model;

    /// <summary>
    /// Set when a granted reward's display delay ends, cleared when the player pays for another
    /// pick.
    /// </summary>
    private bool _isPickingMoreRewards;
    private bool _playShuffleAnim;

    /// <summary>
    /// Once a reveal-all reward is opened, the post-grant coroutine stops re-enabling picks.
    /// </summary>
    private bool _isRevealAllRewardOpened;
    /// <summary>
    /// Guards the shuffle-animation completion so the pick-chest title and reward refresh happen
    /// only once.
    /// </summary>
    private bool _shuffled;

    /// <summary>
    /// Built lazily by getRemainingRewards and trimmed and reshuffled in HandleRewardGranted; null
    /// until first read.
    /// </summary>
    private List<GameOfChanceModel.Reward> _remainingRewards;

    private int _index = -1;

    /// <summary>
    /// True until the first close animation finishes; that first finish advances the model, later
    /// ones replay the shuffle animation.
    /// </summary>
    private bool _changeState = true;

    private bool _showShuffleButton;

    private bool _showRemainingPrizes;
    private bool _showRemainingPrizesButton;
    private bool _showYouWonTitle;
    private bool _showPickChestTitle;

    public const string SHUFFLE_ANIM_PROPERTY_NAME = "playShuffleAnimation";

	public Transform _purchaseButtonAnimRoot;
    public static event System.Action ShuffleButtonPressed;

    const int REQUIRED_ARGUMENT_COUNT = 2;

    public override void Initialize(ViewModelBase parent, params object[] models)
    {
        base.Initialize(parent, models);

        // With any other argument shape nothing is subscribed and _model stays null.
        if (models.Length != REQUIRED_ARGUMENT_COUNT || !(models [0] is ProtoGameOfChance))
        {
            return;
        }

        GameOfChanceModel.ChangeStateEvent += HandleChangeStateEvent;
        GameOfChanceModel.RewardsShuffled += HandleRewardsShuffled;
        GameOfChanceModel.RewardGranted += HandleRewardGranted;
        GameOfChanceModel.RewardOpened += HandleRewardOpened;
        UIAnimationBinder.AnimationComplete += HandleAnimationComplete;
        GameOfChanceManager.GameOfChanceInAppPurchase += HandleGameOfChanceInAppPurchase;
        TreasureKeyPopUp.TreasureKeyPopUpOpened += HandleTreasureKeyPopUpOpened;

        ProtoGameOfChance protoGame = models[ 0 ] as ProtoGameOfChance;

        // The second argument is converted to int and exposed unchanged as getGameIndex.
        _index = System.Convert.ToInt32( models[ 1 ] );

        _model = new GameOfChanceModel(protoGame);

        _gocManager = GameOfChanceManager.Instance;

        if (_gocManager != null && _model != null)
        {
            _gocManager.NotifyOfGamePlayed(protoGame.id, _model);
        }

        if (SVUIManager.Instance.CurrentHud != null)
        {
            // Places the HUD one unit further along z than this view.
            SVUIManager.Instance.CurrentHud.transform.position = transform.position + new Vector3(0.0f, 0.0f, 1f);
        }

        TormeVexNotifications.ResourceChanged += OnResourceChanged;
    }

    void OnDestroy()
    {
        GameOfChanceModel.ChangeStateEvent -= HandleChangeStateEvent;
        GameOfChanceModel.RewardsShuffled -= HandleRewardsShuffled;
        GameOfChanceModel.RewardGranted -= HandleRewardGranted;
        GameOfChanceModel.RewardOpened -= HandleRewardOpened;
        UIAnimationBinder.AnimationComplete -= HandleAnimationComplete;
        GameOfChanceManager.GameOfChanceInAppPurchase -= HandleGameOfChanceInAppPurchase;

        StopCoroutine(DelayedNotifyProperties());

        TormeVexNotifications.ResourceChanged -= OnResourceChanged;
        TreasureKeyPopUp.TreasureKeyPopUpOpened -= HandleTreasureKeyPopUpOpened;
        base.OnDestroy();
    }

    private void OnResourceChanged(string inventoryName, string itemName, int amount, int delta, bool updateHud)
    {
        NotifyPropertyChanged("canAffordPickCost");
    }

    private void HandleAnimationComplete(string bindProperty, Animation anim, int index)
    {
        // Only the first drop-reward animation in the initial show-all state reveals the shuffle
        // button; later ones find the flag already set.
        if (bindProperty.Equals("dropReward") && (_model.GetState() == GameOfChanceModel.GameState.INITIAL_SHOW_ALL) && !_showShuffleButton)
        {
            _showShuffleButton = true;
            NotifyPropertyChanged("showShuffleButton");
        }

        // The first close animation moves the model to its next state; every later close animation
        // restarts the shuffle animation instead.
        if (bindProperty.Equals("playCloseAnimation"))
        {
            if (_changeState)
            {
                _model.ChangeState();
                _changeState = false;
            }
            else
            {

                _playShuffleAnim = true;
                NotifyPropertyChanged(SHUFFLE_ANIM_PROPERTY_NAME);
            }
        }

        // Because of the !_shuffled check, this branch stops running once the pick-chest title has
        // been shown.
        if (bindProperty.Equals(SHUFFLE_ANIM_PROPERTY_NAME) && !_shuffled)
        {
            if (_model.GetState() == GameOfChanceModel.GameState.SHUFFLED_GAME_IN_PROGRESS)
            {
                NotifyPropertyChanged("getRewards");

                _shuffled = true;
                _showPickChestTitle = true;
                NotifyPropertyChanged("showPickChestTitle");
            }

            // Runs on each shuffle-animation completion while _shuffled is still false, even
            // outside SHUFFLED_GAME_IN_PROGRESS.
            _showRemainingPrizesButton = true;
            NotifyPropertyChanged("showRemainingPrizesButton");
        }
    }

    private void HandleRewardOpened(int index, GameOfChanceModel.Reward reward)
    {
        if (reward.IsRevealAllReward())
        {
            _isRevealAllRewardOpened = true;
        }

        if (reward.IsSpecialReward())
        {
            TormeVexNotifications.RaiseSound("sndCollectRare");
        }

        // Display You Won banner
        _showPickChestTitle = false;
        NotifyPropertyChanged("showPickChestTitle");
        _showYouWonTitle = true;
        NotifyPropertyChanged("showYouWonTitle");
    }

    /// <summary>
    /// Removes the granted reward from the remaining list by matching the first key/value pair of
    /// its reward dictionary. For example, a granted {"coins": 100} removes the first remaining
    /// reward whose first entry is also coins 100, so two rewards with the same first entry are
    /// interchangeable. Then it reshuffles the rest and starts the delayed refresh.
    /// </summary>
    private void HandleRewardGranted(int index, GameOfChanceModel.Reward reward)
    {
        // Remove reward from remaining rewards list and retain ratio and reshuffle the rest of the rewards
        GameOfChanceModel.Reward toRemove = new GameOfChanceModel.Reward();
        Dictionary<string, int> origRewardDictionary = reward.GetReward();

        // Reading getRemainingRewards here builds _remainingRewards if it does not exist yet, so
        // the null check below finds it set whenever _model exists.
        foreach (var currReward in getRemainingRewards)
        {
            Dictionary<string, int> checkAgainstRewardDictionary = currReward.GetReward();
            
            if (origRewardDictionary != null &&
                checkAgainstRewardDictionary != null)
            {
                KeyValuePair<string, int> origRewardKVP = origRewardDictionary.First();
                KeyValuePair<string, int> tempRewardKVP = checkAgainstRewardDictionary.First();

                if (origRewardKVP.Key == tempRewardKVP.Key &&
                    origRewardKVP.Value == tempRewardKVP.Value)
                {
                    toRemove = currReward;
                    break;
                }
            }
        }

        if (_remainingRewards != null)
        {
            _remainingRewards.Remove(toRemove);
            Shuffle.InPlaceShuffle(_remainingRewards);
        }

        StartCoroutine(DelayedNotifyProperties());
    }

    /// <summary>
    /// After two seconds, either restores the pick UI (hide the win banner, allow paying for more
    /// picks, refresh cost state) or, if a reveal-all reward was opened, leaves the banner up. In
    /// both cases it refreshes pick availability and the remaining count.
    /// </summary>
    private IEnumerator DelayedNotifyProperties()
    {
        // We wait this amount of time to let the prize display before allowing more picks
        yield return new WaitForSeconds(2.0f);

        if (!_isRevealAllRewardOpened)
        {
            _showYouWonTitle = false;
            NotifyPropertyChanged("showYouWonTitle");

            _isPickingMoreRewards = true;
            NotifyPropertyChanged("isPickingMoreRewards");

            NotifyPropertyChanged("hasPicked");
            NotifyPropertyChanged("canAffordPickCost");

            // After the very first reveal, the remaining-prizes panel is opened automatically
            // unless it is already showing.
            if (_model.NumberOfRewardsRevealed == 1 && !_showRemainingPrizes)
            {
                ShowRemainingPrizesClicked();
            }
        }

        NotifyPropertyChanged("hasAnotherPick");
        NotifyPropertyChanged("getNumberOfRewardsRemaining");
    }

    private void HandleRewardsShuffled(GameOfChanceModel.GameState state)
    {
        // Shuffling while all rewards are still shown starts the shuffle animation, and its
        // completion is handled in HandleAnimationComplete.
        if (state == GameOfChanceModel.GameState.INITIAL_SHOW_ALL)
        {
            _playShuffleAnim = true;
            NotifyPropertyChanged(SHUFFLE_ANIM_PROPERTY_NAME);
        }
    }

    private void HandleChangeStateEvent(GameOfChanceModel.GameState state)
    {
        // The show-all state needs no refresh here; only entering the shuffled state re-reads
        // state and rewards.
        if (state == GameOfChanceModel.GameState.INITIAL_SHOW_ALL)
        {
        }
        else if (state == GameOfChanceModel.GameState.SHUFFLED_GAME_IN_PROGRESS)
        {
            NotifyPropertyChanged("getState");
            NotifyPropertyChanged("getRewards");
        }
    }

    /// <summary>
    /// Refreshes affordability only when the purchase grants a currency that the pick cost uses.
    /// For example, a pick cost of {"treasure_key": 1} reacts to a purchase crediting treasure_key
    /// and ignores one crediting only other currencies.
    /// </summary>
    private void HandleGameOfChanceInAppPurchase( string itemCode, ProtoInAppPurchase iap )
    {
        if ( _model == null || iap == null )
        {
            return;
        }

        var pickCostDict = _model.GetPickCost();
        var pickCostList = new List<string>( 0 );

        if ( pickCostDict != null )
        {
            foreach( var pair in pickCostDict )
            {
                pickCostList.Add( pair.Key );
            }
        }

        for( var i = 0; i < iap.currencyAmounts.Length; ++i )
        {
            if( pickCostList.Contains( iap.currencyAmounts[ i ].Key ) )
            {
                NotifyPropertyChanged( "canAffordPickCost" );
                break;
            }
        }
    }

    public GameOfChanceModel.Reward[] getRewards
    {
        get
        {
            if (_model == null)
            {
                return null;
            }

            return _model.RewardsList.ToArray();
        }
    }

    /// <summary>
    /// The first read collects every unrevealed reward, shuffles it and caches it. Later reads
    /// return a copy of the cached list, which HandleRewardGranted keeps trimmed. If the model is
    /// missing, the cache is set empty and null is returned, so later reads get an empty array.
    /// </summary>
    public GameOfChanceModel.Reward[] getRemainingRewards
    {
        get
        {
            if (_remainingRewards != null)
            {
                return _remainingRewards.ToArray();
            }
            
            _remainingRewards = new List<GameOfChanceModel.Reward>(0);
            if (_model == null)
            {
                return null;
            }

            foreach (var reward in _model.RewardsList)
            {
                if (!reward.IsRevealed())
                {
                    _remainingRewards.Add(reward);
                }
            }

            Shuffle.InPlaceShuffle(_remainingRewards);
            return _remainingRewards.ToArray();
        }
    }

    public GameOfChanceModel getCurrentModel
    {
        get
        {
            return _model;
        }
    }

    public int getNumberOfChestsOpened
    {
        get
        {
            if (_model == null)
            {
                return 0;
            }
            // Counts the chest being opened next, e.g. 2 rewards revealed gives 3.
            return (_model.NumberOfRewardsRevealed + 1);
        }
    }

    public int getPickCost
    {
        get
        {
            // Returns the amount of whichever entry the dictionary enumerates first; 0 when there
            // is no cost dictionary or it is empty.
            Dictionary<string, int> pickCostDict = _model.GetPickCost();

            if (pickCostDict == null)
            {
                return 0;
            }

            foreach (KeyValuePair<string, int> pair in pickCostDict)
            {
                return pair.Value;
            }

            return 0;
        }
    }

    public bool canAffordPickCost
    {
        get
        {
            Dictionary<string, int> pickCostDict = _model.GetPickCost();

            SVInventory currency = InventoryHelper.Currency;
            // A null pick-cost dictionary counts as free, so the pick is affordable.
            bool canAfford = pickCostDict == null || InventoryHelper.CheckItems(pickCostDict, currency);
            return canAfford;
        }
    }

    public bool doesPickCostGems
    {
        get
        {
            Dictionary<string, int> pickCostDict = _model.GetPickCost();

            if (pickCostDict == null)
            {
                return false;
            }

            string hardCurrency = GameProtoDatabase.GetHardCostCurrencyName();

            // Any hard-currency entry with a positive amount makes the pick cost gems, wherever it
            // sits in the dictionary.
            foreach (KeyValuePair<string, int> pair in pickCostDict)
            {
                // Check to see if GemCost is non-zero
                if (pair.Key == hardCurrency && pair.Value > 0)
                {
                    return true;
                }
            }
            return false;
        }
    }

    // Gets the icon sprite name for the item required to pick more rewards at the beginning of the game
    public string getPickItemSpriteName
    {
        get
        {
            Dictionary<string, int> pickCostDict = _model.GetPickCost();

            if (pickCostDict == null)
            {
                return string.Empty;
            }

            // Returns the first currency group when there's more than one item to pick with.
            foreach (KeyValuePair<string, int> pair in pickCostDict)
            {
                ProtoInventoryItem protoItem = PelneVexDatabase.GetDataByTypeAndId<ProtoInventoryItem>(pair.Key);
                if(protoItem != null)
                {
                    return protoItem.icon;
                }
            }

            return string.Empty;

        }
    }

    // Gets the name for the item required to pick more rewards at the beginning of the game
    public string getPickItemName
    {
        get
        {
            Dictionary<string, int> pickCostDict = _model.GetPickCost();

            if (pickCostDict == null)
            {
                return string.Empty;
            }

            // Returns the first currency group when there's more than one item to pick with.
            foreach (KeyValuePair<string, int> pair in pickCostDict)
            {
                ProtoInventoryItem protoItem = PelneVexDatabase.GetDataByTypeAndId<ProtoInventoryItem>(pair.Key);
                if(protoItem != null)
                {
                    return protoItem.GetItemName();
                }
            }

            return string.Empty;

        }
    }

    /// <summary>
    /// Same lookup as getPickItemName, but returns the item's id rather than its localized name.
    /// </summary>
    public string getPickItemNameUnlocalized
    {
        get
        {
            Dictionary<string, int> pickCostDict = _model.GetPickCost();

            if (pickCostDict == null)
            {
                return string.Empty;
            }

            // Returns the first currency group when there's more than one item to pick with.
            foreach (KeyValuePair<string, int> pair in pickCostDict)
            {
                ProtoInventoryItem protoItem = PelneVexDatabase.GetDataByTypeAndId<ProtoInventoryItem>(pair.Key);
                if(protoItem != null)
                {
                    return protoItem.id;
                }
            }

            return string.Empty;
        }
    }

    public bool hasAnotherPick
    {
        get
        {
            return _model.CanPickReward;
        }
    }

    public bool hasPicked
    {
        get
        {
            if (_model == null)
            {
                return false;
            }
            // True once at least one reward has been revealed.
            return _model.NumberOfRewardsRevealed != 0;
        }
    }

    public bool playShuffleAnimation
    {
        get
        {
            return _playShuffleAnim;
        }
    }

    public GameOfChanceModel.GameState getState
    {
        get
        {
            // Without a model the view reports NOT_SHUFFLED.
            return _model != null ? _model.GetState() : GameOfChanceModel.GameState.NOT_SHUFFLED;
        }
    }

    public bool isPickingMoreRewards
    {
        get
        {
            return _isPickingMoreRewards;
        }
    }

    public bool showShuffleButton
    {
        get
        {
            return _showShuffleButton;
        }
    }

    public bool isPremiumGame
    {
        get
        {
            if (_model == null)
            {
                return false;
            }
            return _model.GetProtoData().canUseCredits;
        }
    }

    public int getNumberOfRewardsRemaining
    {
        get
        {
            if (_model == null)
            {
                return 0;
            }
            // Rewards configured for the game minus those revealed, e.g. 5 configured and 2
            // revealed gives 3.
            return _model.GetProtoData().numberOfRewards - _model.NumberOfRewardsRevealed;
        }
    }

    public bool showRemainingPrizes
    {
        get
        {
            return _showRemainingPrizes;
        }
    }

    public bool showRemainingPrizesButton
    {
        get
        {
            return _showRemainingPrizesButton;
        }
    }

    public bool showYouWonTitle
    {
        get
        {
            return _showYouWonTitle;
        }
    }

    public bool showPickChestTitle
    {
        get
        {
            return _showPickChestTitle;
        }
    }

    public string getGameName
    {
        get
        {
            if (_model == null || _gocManager == null)
            {
                return string.Empty;
            }
            var gameData = _model.GetProtoData();
            if (gameData == null)
            {
                return string.Empty;
            }
            return _gocManager.GetGameName(gameData.id);
        }
    }

    /// <summary>
    /// Returns the raw gameName from the prototype data, whereas getGameName asks the manager; it
    /// still returns empty when the manager is missing.
    /// </summary>
    public string getGameNameUnlocalized
    {
        get
        {
            if (_model == null || _gocManager == null)
            {
                return string.Empty;
            }
            var gameData = _model.GetProtoData();
            if (gameData == null)
            {
                return string.Empty;
            }
            return gameData.gameName;
        }
    }

    public string getGameId
    {
        get
        {
            if (_model == null || _gocManager == null)
            {
                return string.Empty;
            }
            var gameData = _model.GetProtoData();
            if (gameData == null)
            {
                return string.Empty;
            }
            return gameData.id;
        }
    }

    public int getGameIndex
    {
        get
        {
            return _index;
        }
    }

    /// <summary>
    /// Coroutine that waits t seconds, then advances the model to its next state.
    /// </summary>
    public IEnumerator DisplayRewards( float t )
    {
        yield return new WaitForSeconds( t );
        _model.ChangeState();
    }

    /// <summary>
    /// Starts another pick on the model, hides the pay-for-more prompt, shows the pick-chest title
    /// again, and restores the purchase button animation root to unit scale.
    /// </summary>
    public void PickMoreRewardsClicked()
    {
        _model.PickMoreRewards();
        _isPickingMoreRewards = false;
        NotifyPropertyChanged("isPickingMoreRewards");
        _showPickChestTitle = true;
        NotifyPropertyChanged("showPickChestTitle");

        if (null != _purchaseButtonAnimRoot)
        {
            _purchaseButtonAnimRoot.localScale = Vector3.one;
        }
    }

    /// <summary>
    /// Hides the shuffle button and raises the static ShuffleButtonPressed event for any listeners.
    /// </summary>
    public void OnShuffleButtonPressed()
    {
        _showShuffleButton = false;
        NotifyPropertyChanged("showShuffleButton");
        if(ShuffleButtonPressed != null)
        {
            ShuffleButtonPressed.Invoke();
        }
        
    }

    /// <summary>
    /// Toggles the remaining-prizes panel; also called automatically after the first reveal and
    /// when the treasure key pop-up opens.
    /// </summary>
    public void ShowRemainingPrizesClicked()
    {
        _showRemainingPrizes = !_showRemainingPrizes;
        NotifyPropertyChanged("showRemainingPrizes");
    }

    public void OnOutOfCurrencyClicked()
    {
        if(_model == null)
        {
            return;
        }

        // currencyType ends up as the last key enumerated, while numCurrency comes from
        // getPickCost, which reads the first entry.
        string currencyType = string.Empty;
        int numCurrency = getPickCost;
        string currentGameName = getGameName;
        foreach (KeyValuePair<string, int> pair in _model.GetPickCost())
        {
            currencyType = pair.Key;
        }

        if (currencyType.Equals(GameProtoDatabase.GetHardCostCurrencyName()))
        {
            // The source string is "game_of_chance" joined directly to the game name, with no
            // separator.
            TormeVexNotifications.RaiseNeedMorePremiumCurrency("game_of_chance" + currentGameName, "pick_chest", numCurrency);
        }
        else if (currencyType.Equals(GameProtoDatabase.GetSoftCostCurrencyName()))
        {
            TormeVexNotifications.RaiseNeedMoreSoftCurrency("game_of_chance" + currentGameName, "pick_chest", numCurrency);
        }
        else if(currencyType.Equals("treasure_key"))
        {
            TreasureKeyPopUp.OpenDialogStatic();
        }
    }

    /// <summary>
    /// Back is blocked while this view is up: a toast explains that it is disabled, and both the
    /// back action and the engine-side dialog close are turned off.
    /// </summary>
    public void OnHardwareBackButtonPressed(ref BackButtonFlags flags)
    {
        string toast = Legacy.Wellezo.Dravalin.ZLocalization.ZLoc.T2("Dialogs", "Toaster_BackButtonDisabled");
        ToasterHelper.ShowInfoToaster(toast);
        flags.BackButtonEnabled = false;
        flags.CloseDialogInEngine = false;
    }

    /// <summary>
    /// Closes the remaining-prizes panel if it is open, then unsubscribes, so only the first pop-up
    /// opening per view is handled. Removing the handler again in OnDestroy is harmless, because
    /// removing a delegate that is not subscribed does nothing.
    /// </summary>
    public void HandleTreasureKeyPopUpOpened()
    {
        //It's open, actual popup won't open until after the coroutine finishes, need to restore state to closed.
        if(showRemainingPrizes)
        {
            ShowRemainingPrizesClicked();
        }
        TreasureKeyPopUp.TreasureKeyPopUpOpened -= HandleTreasureKeyPopUpOpened;
    }

    public void OnDifferentPrizeLayoutVisible()
    {
        SVTooltip.DismissAllTooltips();
    }
}
