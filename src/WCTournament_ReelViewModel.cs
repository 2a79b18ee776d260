/*
 * Drives one reward reel's spin display. A spin request waits through a two-frame loading delay,
 * asks the reel model to spin, then moves the view through spinning, stopping and idle as
 * animation-complete callbacks arrive for the "IsSpinning" and "StopSpinning" bindings. Static
 * start and complete events let every reel instance know when another reel is spinning. At
 * initialization and after each stop, a reward that the parent buffs view model marks as a
 * free-spin item grants a free spin and schedules an automatic respin after a cooldown. The teaser
 * strip shown while spinning is built once per spin and cached until the next spin clears it.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class WCTournament_ReelViewModel : ViewModelBase
{
    // External
    public string reelStartSound;
    public string reelStopSound;
    /// <summary>
    /// Position in the teaser list where the pre-spin reward is inserted a second time; if the list
    /// is not longer than this index, that reward is appended instead.
    /// </summary>
    public int repeatOldIndex = 0;
    /// <summary>
    /// Static, so shared by every reel instance. OnSpinStart fires when any reel's spin succeeds,
    /// and OnSpinComplete fires when any reel finishes stopping.
    /// </summary>
    public static event Action OnSpinComplete;
    public static event Action OnSpinStart;

    // Private
    private RewardReel _reel;
    /// <summary>
    /// Seconds RespinForFree waits before the automatic respin. During the wait _pendingRespin
    /// blocks manual spins and drives the respin slot bindings.
    /// </summary>
    public float freeRespinCooldown = 0f;
    private bool _isInitialized = false;
    /// <summary>
    /// Loading (the frames before TrySpin), spinning and stopping follow each other in that order;
    /// IsSpinMode is true while any of the three is set.
    /// </summary>
    private bool _isSpinLoading = false;
    private bool _isSpinning = false;
    private bool _isStopping = false;
    /// <summary>
    /// Set by another reel's start broadcast only while this reel is idle, and cleared by any
    /// complete broadcast.
    /// </summary>
    private bool _otherReelsSpinning = false;
    private bool _pendingRespin = false;
    /// <summary>
    /// Slot index of the granted free respin, taken from the parent buffs view model; it stays -1
    /// until a free spin is granted, and only 1 and 2 are bound.
    /// </summary>
    private int _respinIndex = -1;

    // Reward information
    private IViewableReward _oldReward;
    /// <summary>
    /// Both caches belong to one spin; DoSpinRewards sets them to null so the getters rebuild them
    /// for the new result.
    /// </summary>
    private IViewableReward[] _cachedTeasers;
    private bool[] _cachedIsActives;

    public override void Initialize(ViewModelBase parent, params object[] models)
    {
        // On a rejected model the method returns before base initialization, leaving _reel null
        // and _isInitialized false.
        if (models.Length != 1)
        {
            return;
        }

        if (!(models[0] is RewardReel))
        {
            return;
        }
        
        _reel = models[0] as RewardReel;

        base.Initialize(parent, models);

        // Captured before any spin so the first teaser strip can begin with the reward already on
        // display.
        _oldReward = GetActiveReward;
        NotifyAllPropertiesChanged();

        // A reel that already shows a free-spin reward when it opens starts its automatic respin
        // at once.
        HandleFreeSpin();

        _isInitialized = true;
    }

    public void OnEnable()
    {
        // Refreshing is skipped until Initialize has assigned a reel, because the bound getters
        // read from it.
        if (_isInitialized)
        {
            NotifyAllPropertiesChanged();
        }
    }

    /// <summary>
    /// Only a buffs view model parent is asked; with any other parent no item grants a free spin.
    /// </summary>
    public bool IsItemFreeSpin(string id)
    {
        if (_parent is WCTournament_BuffsViewModel)
        {
            return (_parent as WCTournament_BuffsViewModel).IsItemFreeSpin(id);
        }
        return false;
    }
    
    /// <summary>
    /// These subscriptions are removed in OnDestroy; the static events would otherwise keep
    /// referencing this instance.
    /// </summary>
    public void Start()
    {
        // Animation events
        UIAnimationBinder.AnimationComplete += HandleSpinAnimationComplete;

        OnSpinStart += WCTournament_ReelViewModel_OnSpinStart;
        OnSpinComplete += WCTournament_ReelViewModel_OnSpinComplete;
    }

    public void OnDestroy()
    {
        UIAnimationBinder.AnimationComplete -= HandleSpinAnimationComplete;

        OnSpinStart -= WCTournament_ReelViewModel_OnSpinStart;
        OnSpinComplete -= WCTournament_ReelViewModel_OnSpinComplete;
        base.OnDestroy();
    }

    #region Spin Action

    /// <summary>
    /// Receives completions from every animation binder, not just this reel's, so each branch
    /// checks both the binding name and this reel's own state flags.
    /// </summary>
    private void HandleSpinAnimationComplete(string bindProperty, Animation animation, int index)
    {
        // Animate "Spin -> Stop"
        if (bindProperty == "StopSpinning" && !IsAnimating)
        {
            // A "StopSpinning" completion while this reel is idle only refreshes the cost and
            // availability bindings.
            NotifyPropertyChanged("SpinCurrency");
            NotifyPropertyChanged("SpinCost");
            NotifyPropertyChanged("PlayerCanSpin");
            NotifyPropertyChanged("HasBeenSpun");
            NotifyPropertyChanged("HasFreeSpin");
        }

        // The spin loop finished: switch to stopping, play the stop sound and end the looping
        // start sound.
        if (bindProperty == "IsSpinning" && _isSpinning)
        {
            _isSpinning = false;
            _isStopping = true;

            NotifyPropertyChanged("IsSpinMode");
            NotifyPropertyChanged("StopSpinning");

            TormeVexNotifications.RaiseSound(reelStopSound);
            SVSoundManager.Instance.StopLoopingSound(ProtoSoundGroup.fx, reelStartSound);
        }
        // Animate "Stop -> Idle"
        else if (bindProperty == "StopSpinning" && _isStopping)
        {
            // The stop animation finished, so the reel returns to idle.
            _isStopping = false;
            NotifyPropertyChanged("IsSpinMode");

            // The revealed reward becomes the reward shown before the next spin.
            _oldReward = GetActiveReward;

            // Cache last item as first ItemId
            if (_cachedTeasers != null && _cachedTeasers.Length > 0)
            {
                // Keeps the cached strip's first entry equal to the reward now on display.
                _cachedTeasers[0] = _oldReward;
                NotifyPropertyChanged("GetSpinningTeasers");
            }

            NotifyPropertyChanged("SpinCurrency");
            NotifyPropertyChanged("SpinCost");
            NotifyPropertyChanged("FirstSlotRespin");
            NotifyPropertyChanged("SecondSlotRespin");
            NotifyPropertyChanged("GetActiveReward");

            if (OnSpinComplete != null)
            {
                // Every reel, this one included, receives this, so all of them clear
                // OtherReelsSpinning.
                OnSpinComplete.Invoke();
            }

            // Runs before PlayerCanSpin is notified. StartCoroutine executes RespinForFree up to
            // its first yield, so _pendingRespin is already true for the notifications below.
            HandleFreeSpin();

            NotifyPropertyChanged("PlayerCanSpin");
            NotifyPropertyChanged("HasBeenSpun");
            NotifyPropertyChanged("HasFreeSpin");
        }
    }

    private void WCTournament_ReelViewModel_OnSpinStart()
    {
        // The reel that started the spin sets _isSpinning before broadcasting, so it skips its own
        // broadcast and never marks itself.
        if (!_isSpinning && !_isStopping)
        {
            _otherReelsSpinning = true;
            NotifyPropertyChanged("OtherReelsSpinning");

            // Reset any gem-to-skip animation
            if (this != null && gameObject != null)
            {
                // The true argument includes inactive children, so hidden gem spend binders are
                // reset as well.
                GemSpendFunctionBinder[] components = gameObject.GetComponentsInChildren<GemSpendFunctionBinder>(true);
                foreach (GemSpendFunctionBinder component in components)
                {
                    component.Reset();
                }
            }
        }
    }

    private void WCTournament_ReelViewModel_OnSpinComplete()
    {
        _otherReelsSpinning = false;
        NotifyPropertyChanged("OtherReelsSpinning");
    }

    /// <summary>
    /// Returns true when a free respin was scheduled; the calls in this class ignore the result.
    /// </summary>
    private bool HandleFreeSpin()
    {
        if (IsItemFreeSpin(GetActiveReward.ItemId))
        {
            // The cast holds because IsItemFreeSpin only returns true for a buffs view model
            // parent.
            _respinIndex = (_parent as WCTournament_BuffsViewModel).GetRelativeFreeSpinIndex(GetActiveReward.ItemId, _reel);
            _reel.GrantFreeSpin("Free Respin for Reward " + GetActiveReward.ItemId);
            StartCoroutine(RespinForFree());

            NotifyPropertyChanged("FirstSlotRespin");
            NotifyPropertyChanged("SecondSlotRespin");
            NotifyPropertyChanged("PlayerCanSpin");

            return true;
        }
        return false;
    }

    private IEnumerator RespinForFree()
    {
        _pendingRespin = true;
        yield return new WaitForSeconds(freeRespinCooldown);
        _pendingRespin = false;
        // The flag is cleared first, because PlayerCanSpin inside DoSpinRewards would otherwise
        // refuse this respin.
        SpinRewards();
    }

    public void SpinRewards()
    {
        StartCoroutine(DoSpinRewards());
    }

    private IEnumerator DoSpinRewards()
    {
        // A refused request ends without changing any state, so repeated taps during loading or
        // animation are ignored.
        if (PlayerCanSpin && !_isSpinLoading)
        {
            //  Set a delay so that sound is played for atleast one frame, after the user starts the spin
            _isSpinLoading = true;
            NotifyPropertyChanged("IsSpinMode");
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            _isSpinLoading = false;

            // Captured before TrySpin, so the stats below record the price and currency from
            // before the spin.
            int cost = SpinCost;
            string costItem = SpinCurrency;
            _cachedTeasers = null;
            _cachedIsActives = null;

            _reel.TrySpin((success) =>
            {
                // Success
                if (success)
                {
                    _isSpinning = true;
                    NotifyPropertyChanged("IsSpinMode");
                    NotifyPropertyChanged("IsSpinning");

                    // Cache values for cycling teasers
                    StartCoroutine(NotifyAfterFrame("GetSpinningTeasers"));

                    NotifyPropertyChanged("PlayerCanSpin");

                    // Play spin sound
                    TormeVexNotifications.RaiseSound(reelStartSound);

                    // Stop all other spins
                    if (OnSpinStart != null)
                    {
                        OnSpinStart.Invoke();
                    }

                    // Track stat
                    IViewableReward item = GetActiveReward;

                    if (item != null)
                    {
                        string itemId = item.ItemId;
                        // The multiplier stays "_" unless the reward is a boost.
                        string multi = "_";
                        if (item as BoostReward != null)
                        {
                            multi = (item as BoostReward).GetBoostMultiplier().ToString();
                            // For a boost reward, the boosted item's id replaces the reward id;
                            // "all" is used when no boosted item is found.
                            ProtoData boosted_item = (item as BoostReward).GetBoostedItemWithConventionDelimiter("_points_boost");
                            if (boosted_item != null)
                            {
                                itemId = boosted_item.id;
                            }
                            else
                            {
                                itemId = "all";
                            }
                        }

                        // Both stats are recorded only when there is an active reward.
                        StatManager.Instance.TrackCount("game_actions", "wpc_leaderboard", "boost_purchase", itemId, multi, cost.ToString(), 1);

                        // The cost is negated because this records an outflow of the spin
                        // currency.
                        StatManager.Instance.TrackEconomy(-cost, costItem, "outflow", 
                            "wpc_leaderboard", "boost_purchase", multi, itemId);
                    }
                }
                // Fail
                else
                {
                    // _isSpinLoading was already cleared, so this notification takes the view out
                    // of spin mode.
                    NotifyPropertyChanged("IsSpinMode");
                }
            });
        }
    }


    /// <summary>
    /// Waits one frame so the notification comes after the state changes made in the same callback.
    /// </summary>
    private IEnumerator NotifyAfterFrame(string propertyName)
    {
        yield return null;
        NotifyPropertyChanged(propertyName);
    }

    #endregion

    #region View Bindings

    public bool IsSpinMode
    {
        get { return _isSpinLoading || _isSpinning || _isStopping; }
    }

    public bool IsSpinning
    {
        get { return _isSpinning; }
    }

    public bool StopSpinning
    {
        get { return _isStopping; }
    }

    public bool IsAnimating
    {
        get { return _isSpinning || _isStopping; }
    }

    public bool PlayerCanSpin
    {
        get 
        {
            // This stays true during the loading frames, so DoSpinRewards also checks
            // _isSpinLoading.
            return !IsAnimating && !_pendingRespin; 
        }
    }

    public bool OtherReelsSpinning
    {
        get { return _otherReelsSpinning; }
    }

    public bool HasBeenSpun
    {
        get { return _reel.IsActive; }
    }

    public bool FirstSlotRespin
    {
        // Both slot flags are true only while a respin is pending, and at most one of them at a
        // time.
        get { return _respinIndex == 1 && _pendingRespin; }
    }

    public bool SecondSlotRespin
    {
        get { return _respinIndex == 2 && _pendingRespin; }
    }

    public bool HasFreeSpin
    {
        // A spin also counts as free when its price is zero, even if no free spin was granted.
        get { return _reel.HasFreeSpin() || SpinCost == 0; }
    }

    public string SpinCurrency
    {
        get { return _reel.GetSpinPurchaseCurrencyId(); }
    }

    public int SpinCost
    {
        get { return _reel.GetSpinPurchasePrice(); }
    }

    public IViewableReward GetActiveReward
    {
        get 
        {
            // Before the first spin the reel supplies a placeholder reward.
            if (!HasBeenSpun)
            {
                return _reel.GetFakeViewableRewardData();
            }

            return _reel.GetCurrentViewableRewardData(); 
        }
    }

    /// <summary>
    /// Example trace: teasers [a,b,c] and repeatOldIndex 3 give [A,a,b,c] after the active reward
    /// is inserted, [O,A,a,b,c] after the old reward, then [O,A,a,r,b,c], where r is the old reward
    /// or a's substitute.
    /// </summary>
    public IViewableReward[] GetSpinningTeasers
    {
        get
        {
            if (_cachedTeasers == null)
            {
                List<IViewableReward> teasers = _reel.GetCachedTeaserRewardObjects(true);
                IViewableReward reward = _oldReward;
                
                // Here the reward shown before the spin is still the reel's placeholder.
                if (_oldReward.ItemId == _reel.GetFakeViewableRewardData().ItemId && teasers.Count > 0)
                {
                    // Make sure rewards don't end up on respin of the same reward
                    reward = teasers[0];
                }

                // Reward to be revealed
                teasers.Insert(0, GetActiveReward);

                // Reel reward shown before the spin
                teasers.Insert(0, _oldReward);

                // Repeat old reward once in spin
                if (teasers.Count > repeatOldIndex)
                {
                    // Count 5 and index 3 insert at 3; if the index is at or past the end, the
                    // entry goes last.
                    teasers.Insert(repeatOldIndex, reward);
                }
                else
                {
                    teasers.Add(reward);
                }
                _cachedTeasers = teasers.ToArray();
            }
            return _cachedTeasers;
        }
    }

    public bool[] IsActiveRewards
    {
        get 
        {
            if (_cachedIsActives == null)
            {
                // Reading GetSpinningTeasers may build the teaser cache first; the flag array
                // always matches the strip's length.
                _cachedIsActives = new bool[GetSpinningTeasers.Length];
                for (int i = 0; i < GetSpinningTeasers.Length; i++)
                {
                    // Second index is the reward to be revealed
                    _cachedIsActives[i] = (i == 1);
                }
            }
            return _cachedIsActives; 
        }
    }

    #endregion
}
