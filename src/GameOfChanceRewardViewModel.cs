/*
 * View model for one reward chest in a game-of-chance slot machine screen. Initialize takes a
 * Reward and an integer slot index, reads the shared game model from the parent slot machine view
 * model, and subscribes handlers to static model, animation and shuffle-button events. Handlers
 * flip private flags and raise property-change notifications whose names match the public getters
 * below. When a bound animation finishes, its name comes back through HandleAnimationComplete,
 * which chains the next step (open, drop, collect, close). Clicking the chest opens it or starts
 * the reveal-all sequence; clicking its icon grants the picked rewards and later unpauses prize
 * box dialogs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GameOfChanceRewardViewModel : ViewModelBase {
    /// <summary>
    /// Initialize returns early unless the models array has exactly this many entries, with the
    /// Reward first and the slot index second.
    /// </summary>
    private const int REQUIRED_ARGUMENT_COUNT = 2;

    /// <summary>
    /// These names are both sent through NotifyPropertyChanged and compared with the bindProperty
    /// given to HandleAnimationComplete, so they must match the getter names below.
    /// </summary>
    public const string CLOSE_CHEST_PROPERTY_NAME = "playCloseAnimation";
    public const string OPEN_CHEST_PROPERTY_NAME = "playOpenAnimation";
    public const string DROP_REWARD_PROPERTY_NAME = "dropReward";
    private const string SHOW_REWARD_PROPERTY_NAME = "shouldShowReward";

    private GameOfChanceModel _currentModel;
    private GameOfChanceModel.Reward _reward;
    private GameOfChanceModel.GameState _currentState;
    
    /// <summary>
    /// Slot index of this chest; compared with the index carried by RewardOpened and RewardGranted
    /// to tell this chest's events from other chests'.
    /// </summary>
    private int _index;

    /// <summary>
    /// Filled by PickReward when the chest opens and iterated in OnIconClicked to spawn one doober
    /// per entry; it starts empty, so a click before any pick spawns nothing.
    /// </summary>
    private Dictionary<string, int> _actualReward;

    private bool _canOpen = false;
    private bool _shouldShowReward = false;

    private bool _playBobAnimation = false;
    private bool _revealAllOpened = false;
    private bool _isRevealAllReward = false;

    private bool _playOpenAnimation = false;
    private bool _playCloseAnimation = false;
    private bool _playShrinkAnimation = false;
    private bool _dropReward = false;
    private bool _collectReward = false;

    /// <summary>
    /// Hidden by the shuffle button or by opening a chest; nothing in this class shows it again.
    /// </summary>
    private bool _showTooltip = true;

    public override void Initialize(ViewModelBase parent, params object[] models) {
        base.Initialize(parent, models);
        // On an early return no event is subscribed and _currentModel stays null, which is why
        // several getters check it; models[1] is unboxed as int, so the second argument must be a
        // boxed int.
        if (models.Length != REQUIRED_ARGUMENT_COUNT || !(models[0] is GameOfChanceModel.Reward)) {
            return;
        }
        // The parent must be a GameOfChanceSlotMachineViewModel; with any other parent the as-cast
        // yields null and the member access throws.
        _currentModel = (_parent as GameOfChanceSlotMachineViewModel).getCurrentModel;
        _reward = (GameOfChanceModel.Reward)models[0];
        _index = (int)models[1];
        _actualReward = new Dictionary<string, int>(0);

        // The events are static, so removing each handler before adding it keeps a repeated
        // Initialize on the same instance from subscribing twice and running each handler twice.
        GameOfChanceModel.ChangeStateEvent -= HandleChangeStateEvent;
        GameOfChanceModel.RewardGranted -= HandleRewardGranted;
        GameOfChanceModel.RewardOpened -= HandleRewardOpened;
        GameOfChanceModel.RevealAll -= HandleRevealAll;
        GameOfChanceModel.PickMoreRewardsEvent -= HandlePickMoreRewardsEvent;
        UIAnimationBinder.AnimationComplete -= HandleAnimationComplete;
        GameOfChanceSlotMachineViewModel.ShuffleButtonPressed -= HandleShuffleButtonPressed;

        GameOfChanceModel.ChangeStateEvent += HandleChangeStateEvent;
        GameOfChanceModel.RewardGranted += HandleRewardGranted;
        GameOfChanceModel.RewardOpened += HandleRewardOpened;
        GameOfChanceModel.RevealAll += HandleRevealAll;
        GameOfChanceModel.PickMoreRewardsEvent += HandlePickMoreRewardsEvent;
        UIAnimationBinder.AnimationComplete += HandleAnimationComplete;
        GameOfChanceSlotMachineViewModel.ShuffleButtonPressed += HandleShuffleButtonPressed;

        // In the INITIAL_SHOW_ALL state the chest opens and shows its reward straight away, before
        // any shuffle.
        if(_currentModel.GetState() == GameOfChanceModel.GameState.INITIAL_SHOW_ALL) {
            SneakPeek();
        }
    }

    private void HandlePickMoreRewardsEvent() {
        _canOpen = true;
        NotifyPropertyChanged("canOpenReward");
    }

    /// <summary>
    /// Shuffle disables clicks, cancels a pending drop and raises collectReward; when that
    /// animation completes, HandleAnimationComplete hides the reward and closes the chest.
    /// </summary>
    private void HandleShuffleButtonPressed() {
        _showTooltip = false;
        NotifyPropertyChanged("showTooltip");

        _canOpen = false;
        _dropReward = false;
        _collectReward = true;

        NotifyPropertyChanged("collectReward");
    }

    private void SneakPeek() {
        _playOpenAnimation = true;
        _shouldShowReward = true;

        NotifyPropertyChanged(OPEN_CHEST_PROPERTY_NAME);
        NotifyPropertyChanged(SHOW_REWARD_PROPERTY_NAME);
    }

    /// <summary>
    /// Removes the same seven handlers added in Initialize so the static events stop calling into a
    /// destroyed object.
    /// </summary>
    private void OnDestroy() {
        GameOfChanceModel.ChangeStateEvent -= HandleChangeStateEvent;
        GameOfChanceModel.RewardGranted -= HandleRewardGranted;
        GameOfChanceModel.RewardOpened -= HandleRewardOpened;
        GameOfChanceModel.RevealAll -= HandleRevealAll;
        GameOfChanceModel.PickMoreRewardsEvent -= HandlePickMoreRewardsEvent;
        UIAnimationBinder.AnimationComplete -= HandleAnimationComplete;
        GameOfChanceSlotMachineViewModel.ShuffleButtonPressed -= HandleShuffleButtonPressed;
        base.OnDestroy();
    }

    /// <summary>
    /// Setting _revealAllOpened first makes the click path below take the open branch even on a
    /// reveal-all chest, so a reveal-all does not start another one; _canOpen is forced on so the
    /// click passes its check.
    /// </summary>
    private void HandleRevealAll() {
        _revealAllOpened = true;
        _canOpen = true;
         
        OnTresureChestClick();
    }

    /// <summary>
    /// Every chest receives every completion event, so each branch keys on bindProperty and, for
    /// open and drop, also on this chest's own flag.
    /// </summary>
    private void HandleAnimationComplete(string bindProperty, Animation animation, int index) {
        if (bindProperty.Equals("playShuffleAnimation")) {
            _canOpen = true;
            NotifyPropertyChanged("canOpenReward");
        }

        // Only a chest that started opening reacts, and clearing the flag ignores a repeated
        // completion; the opened chest then drops its reward and, during a shuffled game, also
        // shrinks.
        if (bindProperty.Equals(OPEN_CHEST_PROPERTY_NAME) && _playOpenAnimation) {
            _playOpenAnimation = false;
            _dropReward = true;
            NotifyPropertyChanged(DROP_REWARD_PROPERTY_NAME);

            if (_currentModel.GetState() == GameOfChanceModel.GameState.SHUFFLED_GAME_IN_PROGRESS) {
                _playShrinkAnimation = true;
                NotifyPropertyChanged("playShrinkAnimation");
            }
        }

        // No notification here; shouldShowReward stays true until _shouldShowReward is also false.
        if (bindProperty.Equals(DROP_REWARD_PROPERTY_NAME) && _dropReward) {
            _dropReward = false;
        }

        if (bindProperty.Equals("collectReward")) {
            _playCloseAnimation = true;
            _shouldShowReward = false;

            NotifyPropertyChanged(SHOW_REWARD_PROPERTY_NAME);
            NotifyPropertyChanged(CLOSE_CHEST_PROPERTY_NAME);
        }

        // Runs after the earlier block for the same property, so a finished shuffle both enables
        // the chest and starts its bob while hiding the reward.
        if(bindProperty.Equals("playShuffleAnimation")) {
            // play bob anim
            _playBobAnimation = true;
            
            NotifyPropertyChanged("playBobAnimation");

            _shouldShowReward = false;
            NotifyPropertyChanged(SHOW_REWARD_PROPERTY_NAME);
        }
    }

    /// <summary>
    /// Another chest being opened disables this one; this chest's own open leaves _canOpen as
    /// OnTresureChestClick already set it.
    /// </summary>
    private void HandleRewardOpened(int index, GameOfChanceModel.Reward reward) {
        if(_index != index) {
            _canOpen = false;
            NotifyPropertyChanged("canOpenReward");
        }
    }

    /// <summary>
    /// Only notifies; the isRewardGranted getter reads the Granted flag on the reward.
    /// </summary>
    private void HandleRewardGranted(int index, GameOfChanceModel.Reward reward) {
        if(_index == index) {
            // we are the one who need to collect the reward
            NotifyPropertyChanged("isRewardGranted");
        }
    }

    /// <summary>
    /// Reads the model's current state rather than the state argument; on any state except DONE the
    /// reward is hidden.
    /// </summary>
    private void HandleChangeStateEvent(GameOfChanceModel.GameState state) {
        if(_currentModel.GetState() != GameOfChanceModel.GameState.DONE) {
            _shouldShowReward = false;
            NotifyPropertyChanged(SHOW_REWARD_PROPERTY_NAME);
        }
    }

    #region data sync
    /// <summary>
    /// Returns the icon of the first reward key that resolves to a ProtoInventoryItem, skipping
    /// keys that do not resolve; empty string when nothing resolves or there is no reward.
    /// </summary>
    public string getRewardSprite {
        get {
            if (_reward == null) {
                return string.Empty;
            }

            foreach (KeyValuePair<string, int> kvp in _reward.GetReward()) {
                ProtoInventoryItem item =
                    PelneVexDatabase.GetDataByTypeAndId<ProtoInventoryItem>(kvp.Key);

                if (item != null) {
                    return item.icon;
                }
            }

            return string.Empty;
        }
    }

    /// <summary>
    /// Same lookup as getRewardSprite but returns the item's localized name; it has no null check
    /// on _reward.
    /// </summary>
    public string getRewardName {
        get {
            foreach (KeyValuePair<string, int> kvp in _reward.GetReward()) {
                ProtoInventoryItem item =
                    PelneVexDatabase.GetDataByTypeAndId<ProtoInventoryItem>(kvp.Key);

                if (item != null) {
                    return item.GetItemName();
                }
            }

            return string.Empty;
        }
    }

    /// <summary>
    /// Returns the id of the first resolving item rather than a display name.
    /// </summary>
    public string getRewardNameUnlocalized {
        get {
            foreach (KeyValuePair<string, int> kvp in _reward.GetReward()) {
                ProtoInventoryItem item =
                    PelneVexDatabase.GetDataByTypeAndId<ProtoInventoryItem>(kvp.Key);

                if (item != null) {
                    return item.id;
                }
            }

            return string.Empty;
        }
    }

    /// <summary>
    /// Amount of the first entry in enumeration order, which is not the item used by the sprite and
    /// name getters when earlier keys fail to resolve; 0 for an empty reward.
    /// </summary>
    public int getRewardAmount {
        get {
            foreach (KeyValuePair<string, int> kvp in _reward.GetReward()) {
                return kvp.Value;
            }
            return 0;
        }
    }
    
    /// <summary>
    /// Only the first boost entry is examined: nonzero returns true, otherwise the loop breaks;
    /// with entries {a: 0, b: 5} in that order the result is false.
    /// </summary>
    public bool isBoosted {
        get {
            Dictionary<string, int> rewardBoosts = _reward.GetRewardBoosts();
            if(rewardBoosts != null) {
                foreach (KeyValuePair<string, int> kvp in rewardBoosts) {
                    if(kvp.Value != 0) {
                        return true;
                    }
                    break;
                }
            }
                
            return false;
        }
    }

    public bool isRareItem {
        get {
            if(_reward == null) {
                return false;
            }
            return _reward.IsSpecialReward();
        }
    }

    public GameOfChanceModel.GameState getState {
        get {
            return _currentState;
        }
    }

    /// <summary>
    /// The reward stays visible while it is dropping, even after _shouldShowReward has been cleared
    /// by a state change.
    /// </summary>
    public bool shouldShowReward {
        get {
            return _shouldShowReward || _dropReward;
        }
    }

    public bool playBobAnimation {
        get {
            return _playBobAnimation;
        }
    }

    public bool isRewardGranted {
        get {
            return _reward.Granted;
        }
    }

    public bool removeChest {
        get {
            return _currentModel.GetState() == GameOfChanceModel.GameState.SHUFFLED_GAME_IN_PROGRESS;
        }
    }

    public bool canOpenReward {
        get {
            return _canOpen;
        }
    }

    public string getRevealAllIcon {
        get {
            if (_currentModel == null) {
                return string.Empty;
            }

            ProtoGameOfChance protoData = _currentModel.GetProtoData();

            return protoData == null ? string.Empty : protoData.revealAllIcon;
        }
    }

    public bool isRevealAllOpened {
        get {
            return _revealAllOpened;
        }
    }

    public bool isRevealAllReward {
        get {
            return _isRevealAllReward;
        }
    }

    public bool playOpenAnimation {
        get {
            return _playOpenAnimation;
        }
    }

    public bool playCloseAnimation {
        get {
            return _playCloseAnimation;
        }
    }

    public bool playShrinkAnimation {
        get {
            return _playShrinkAnimation;
        }
    }

    public bool dropReward {
        get {
            return _dropReward;
        }
    }

    public bool collectReward {
        get {
            return _collectReward;
        }
    }

    public bool showTooltip {
        get {
            return _showTooltip;
        }
    }

    /// <summary>
    /// Hint text is looked up with the item id plus the suffix "_description_goc".
    /// </summary>
    public string ItemHintToken {
        get {
            foreach (KeyValuePair<string, int> kvp in _reward.GetReward()) {
                ProtoInventoryItem item =
                    PelneVexDatabase.GetDataByTypeAndId<ProtoInventoryItem>(kvp.Key);

                if (item != null) {
                    string fullKey = item.id + "_description_goc";
                    return item.GetHintTextForCustomKey(fullKey, null);
                }
            }

            return string.Empty;
        }
    }

    public int getNumberOfChestsOpened {
        get {
            if (_currentModel == null) {
                return 0;
            }

            return _currentModel.NumberOfRewardsRevealed;
        }
    }

    /// <summary>
    /// Needs both the model and the manager instance; the manager turns the proto id into the game
    /// name.
    /// </summary>
    public string getGameName {
        get {
            if (_currentModel == null || GameOfChanceManager.Instance == null) {
                return string.Empty;
            }

            ProtoGameOfChance protoData = _currentModel.GetProtoData();

            if (protoData == null) {
                return string.Empty;
            }

            return GameOfChanceManager.Instance.GetGameName(protoData.id);
        }
    }

    /// <summary>
    /// Checks the manager instance as well, although only the proto id is returned.
    /// </summary>
    public string getGameId {
        get {
            if (_currentModel == null || GameOfChanceManager.Instance == null) {
                return string.Empty;
            }

            ProtoGameOfChance protoData = _currentModel.GetProtoData();

            if (protoData == null) {
                return string.Empty;
            }

            return protoData.id;
        }
    }

    public string getGameNameUnlocalized {
        get {
            if (_currentModel == null) {
                return string.Empty;
            }

            ProtoGameOfChance protoData = _currentModel.GetProtoData();

            if (protoData == null) {
                return string.Empty;
            }

            return protoData.gameName;
        }
    }

    #endregion
    #region button callbacks
    /// <summary>
    /// Acts only while enabled and in a shuffled game; disabling the chest before branching makes
    /// repeat clicks do nothing, and the dialog pause set here is released after the icon click.
    /// </summary>
    public void OnTresureChestClick() {
        if(_canOpen && _currentModel.GetState() == GameOfChanceModel.GameState.SHUFFLED_GAME_IN_PROGRESS) {

            PrizeBoxV2Manager.Instance.PauseDialogs = true;

            _canOpen = false;
            NotifyPropertyChanged("canOpenReward");

            _showTooltip = false;
            NotifyPropertyChanged("showTooltip");

            bool isRevealAllReward = _reward.IsRevealAllReward();

            // An unopened reveal-all reward shows its reveal-all state and, 4 seconds later,
            // raises reveal-all on the model, which reruns this method on every subscribed chest.
            if (isRevealAllReward && !_revealAllOpened) {
                _isRevealAllReward = isRevealAllReward;
                NotifyPropertyChanged("isRevealAllReward");
                StartCoroutine(RevealAllAction(4.0f));
            }
            else {
                _playOpenAnimation = true;
                _shouldShowReward = true;

                NotifyPropertyChanged(SHOW_REWARD_PROPERTY_NAME);
                NotifyPropertyChanged(OPEN_CHEST_PROPERTY_NAME);

                bool isRareItem = false;

                // The rare-item output is discarded; the picked amounts are kept for the doobers
                // in OnIconClicked, and the model grants them to the player right away.
                _actualReward = _currentModel.PickReward(_index, true, out isRareItem);
                _currentModel.GrantRewardsToPlayer(_index);
            }
        }
    }

    /// <summary>
    /// Collects an opened chest: it acts only when the chest is disabled and its reward is not yet
    /// marked granted.
    /// </summary>
    public void OnIconClicked() {
        if (_currentModel == null) {
            return;
        }

        if (!_canOpen && !_reward.Granted) {
            NotifyPropertyChanged("removeChest");
            if(_currentModel.GetState() == GameOfChanceModel.GameState.SHUFFLED_GAME_IN_PROGRESS) {
                // Advances the model state, grants this index's rewards, then spawns a doober from
                // the chest's position for each picked entry.
                _currentModel.ChangeState();
                _currentModel.GrantRewards(_index);

                if(_actualReward != null) {
                    foreach (KeyValuePair<string, int> kvp in _actualReward) {
                        UIHelper.DooberReward(kvp.Key, kvp.Value, transform.position, 0, true, false, false, true, true, true, 0.5f, null);
                    }
                }

                // Releases the pause set in OnTresureChestClick with a one-time callback 1500
                // scheduler units later.
                SchedulerManager.Instance.Scheduler().OneTimeCallbackRelative(1500L, UnpausePrizeBoxDialogs);
            }
        }
    }

    public void UnpausePrizeBoxDialogs() {
        PrizeBoxV2Manager.Instance.PauseDialogs = false;
    }
    #endregion
    /// <summary>
    /// Waits t seconds, marks reveal-all as opened, then raises the model event; this chest's
    /// HandleRevealAll therefore takes the open branch instead of starting another wait.
    /// </summary>
    private IEnumerator RevealAllAction(float t) {
        yield return new WaitForSeconds(t);
        _revealAllOpened = true;
        NotifyPropertyChanged("isRevealAllOpened");
        _currentModel.RaiseRevealAll();
    }

    private IEnumerator DisplayReward(float t) {
        yield return new WaitForSeconds(t);
        _collectReward = true;
        NotifyPropertyChanged("collectReward");
    }
}
