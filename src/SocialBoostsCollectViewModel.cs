using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Wellezo.Core.Util;

public class SocialBoostsCollectViewModel : ViewModelBase, IRewardsDialog
{
	public Animation[] cardFadeInAnimations;
	public UIPrefabSpawnBinder bottleSpawner;
	public float summaryCardFadeInTime;
	public string firstScrollOpenAnimation;
	public string otherScrollOpenAnimation;
	public string scrollRemoveAnimation;

	private bool _hasOpenedBottle = false;
    private SchedulerProcess _nextCardTimer = null;
    private SchedulerProcess _cardStartFadeInTimer = null;
    private SchedulerProcess _nextSummaryCardTimer = null;
	private Animator[] _bottleAnimators = null;
    
	private List<KeyValuePair<string, int>> rewards = null;
	private Action closeCallback = null;
	private string mainIcon = null;
	private string visual3D = null;
	private int rewardIndex = 0;
	private int cardsShown;
	private ProtoBoostConfig config = null;
	private ProtoInventoryItem rewardItem = null;
	private int summaryCardIndex;
	
	private bool showingSummary = false;
	private int lastSpawnedSummaryCardIndex = -1;

	//variable to keep track of whether a series of card animations is still playing back.
	//stands so that the user can't click before the animations are done for no reason
	private bool _animating = false;

    /// <summary>
    /// Event fired when scroll is clicked by user... to take the scroll.
    /// </summary>
    public static event Action<ProtoBoostConfig> OnCollectScrollReward;
    public static void RaiseCollectScrollReward(ProtoBoostConfig protoConfig)
    {
        if (null != OnCollectScrollReward)
        {
            OnCollectScrollReward(protoConfig);
        }
    }

    /// <summary>
    /// Event fired when scroll is revealed in UI.
    /// </summary>
    public static event Action<ProtoBoostConfig> OnScrollReveal;
    public static void RaiseScrollReveal(ProtoBoostConfig protoConfig)
    {
        if (null != OnScrollReveal)
        {
            OnScrollReveal(protoConfig);
        }
    }

	/// <summary>
	/// Event fired when the bottle shakes open for the first scroll.
	/// </summary>
	public static event Action OnScrollBottleShakeOpen;
	public static void RaiseOnScrollBottleShakeOpen()
	{
		if (null != OnScrollBottleShakeOpen)
		{
			OnScrollBottleShakeOpen();
		}
	}

	/// <summary>
	/// Event fired when the bottle opens for a following scroll.
	/// </summary>
	public static event Action OnScrollBottleAccordionOpen;
	public static void RaiseOnScrollBottleAccordionOpen()
	{
		if (null != OnScrollBottleAccordionOpen)
		{
			OnScrollBottleAccordionOpen();
		}
	}

	/// <summary>
	/// Handle starting the dialog
	/// </summary>
	public void Start()
	{
		SVDialog dialog = gameObject.GetComponent<SVDialog>();
		dialog.CloseDelegate = OnClose;
	}

    /// <summary>
    /// Initialize the dialog with the Icon, Name, and quantity of rewards
    /// to be dispensed.
    /// </summary>
    /// <param name="parent"></param>
    /// <param name="models"></param>
    public override void Initialize( ViewModelBase parent,
									 params object[] models)
    {
        // Null is allowed for the first three models, but the rewards list is sorted and indexed
        // below, so a null list throws.
        if (models.Length < 3 ||
            ((!(models[0] is string) && models[0] != null) ||
            (!(models[1] is string) && models[1] != null) ||
            (!(models[2] is List<KeyValuePair<string , int>>) && models[2] != null)))
        {
            return;
        }

		// The handler is added on every initialization, so calling SetRewards repeatedly registers
		// OnBottleSpawned again each time.
		bottleSpawner.OnSpawned += OnBottleSpawned;

        this.mainIcon = models[0] as string;
		this.visual3D = models[1] as string;
		this.rewards = models[2] as List<KeyValuePair<string, int>>;
        this.closeCallback = (models.Length > 3) ? models[3] as Action : null;

		rewardIndex = 0;
		cardsShown = 0;

		// order by rarity, rewards without a config go last
		this.rewards.Sort(new Comparison<KeyValuePair<string, int>>((KeyValuePair<string, int> a, KeyValuePair<string, int> b) =>
		{
			BoostConfig configA = DynamicBoostManager.Instance.GetConfigFromItem(a.Key);
			BoostConfig configB = DynamicBoostManager.Instance.GetConfigFromItem(b.Key);

			if (configA == null)
			{
				if (configB == null)
				{
					return 0;
				}
				return 1;
			}
			else if (configB == null)
			{
				return -1;
			}

			return ((int)configA.Data.rarity - (int)configB.Data.rarity);
		}));

        // Refresh reads rewards[0], so an empty rewards list throws here.
        this.Refresh();

        //final init
        base.Initialize( parent, models );
    }

	/// <summary>
	/// Callback from clicking the bottle. any time, essentially
	/// </summary>
    public void OnClick()
    {
		if (!_hasOpenedBottle)
		{
			//Animate heavily
			_hasOpenedBottle = true;
			// Setting _hasOpenedBottle changes ShowCards, so observers must re-read before the
			// first animation starts.
			NotifyAllPropertiesChanged();

			PlayCardAnimation();
		}
		else if (!showingSummary)
		{
			//Animate pulling them out one at a time
            RaiseCollectScrollReward(this.config);

            NextCard();
        }
    }

    /// <summary>
    /// Skip the card animation by immediately showing the card.
    /// Nothing happens to the bottle in this case.
    /// </summary>
    public void SkipAnimations()
    {
        // A pending next-card timer means the remove animation is still playing; in that case the
        // skip rewinds the card and advances at once.
        if (_nextCardTimer != null)
        {
            foreach (Animation cardAnimation in cardFadeInAnimations)
            {
                cardAnimation[cardAnimation.clip.name].speed = -1f;
                cardAnimation[cardAnimation.clip.name].time = 0f;
                cardAnimation.Play();
            }
            NextCard();
        }
        else
        {
            foreach (Animation cardAnimation in cardFadeInAnimations)
            {
                cardAnimation[cardAnimation.clip.name].speed = 1f;
                // Otherwise the fade-in jumps to its last frame so the card appears fully shown.
                cardAnimation[cardAnimation.clip.name].time = cardAnimation[cardAnimation.clip.name].length;
                cardAnimation.Play();
            }
            NotifyPropertyChanged("Quantity");
			_animating = false;
        }
    }

    /// <summary>
    /// Animate the card movement.
    /// First the bottle has to shake or open, then the scroll fades in.
    /// </summary>
    public void PlayCardAnimation()
    {
        //Make sure the warm up animation is on the start
		foreach (Animation cardAnimation in cardFadeInAnimations)
		{
			// A speed of 0 at time 0 holds the card at its hidden first frame while the bottle
			// animates.
			cardAnimation[cardAnimation.clip.name].speed = 0f;
			cardAnimation[cardAnimation.clip.name].time = 0f;
			cardAnimation.Play();
		}

		String bottleAnimName;

		//Find, depending on if this is the first scroll or not which animation to use
		if (rewardIndex == 0)
		{
			bottleAnimName = firstScrollOpenAnimation;
			RaiseOnScrollBottleShakeOpen();
		}
		else
		{
			bottleAnimName = otherScrollOpenAnimation;
			RaiseOnScrollBottleAccordionOpen();
		}

		//Play the animation on all bottle animators.
		foreach (Animator bottleAnimator in _bottleAnimators)
		{
			// Each animator is restarted from time 0 on layer -1.
			bottleAnimator.Play(bottleAnimName, -1, 0f);
		}

		//figure out how long it should take to play that animation 
		Animator first = _bottleAnimators[0];
		float animLength = 0;
		RuntimeAnimatorController ac = first.runtimeAnimatorController;
		for (var i = 0; i < ac.animationClips.Length; i++)
		{
			if (ac.animationClips[i].name == bottleAnimName)
			{
				// If no clip matches, animLength stays 0 and the fade-in is scheduled right away.
				animLength = ac.animationClips[i].length;
			}
		}

		//Do the warm up fade in after the animation is complete
		this._cardStartFadeInTimer = SchedulerManager.Instance.Scheduler().CancellableOneTimeCallbackRelative((long)(animLength * 1000), CardFadeInTimer);
	}

    /// <summary>
    /// Timer callback for finished warm up animation. Now to fade in the card
    /// </summary>
    /// <param name="cardFadeInTimer"></param>
    public void CardFadeInTimer(SchedulerProcess cardFadeInTimer)
    {
        //cleanup the timer and set everything to invalid
        this._cardStartFadeInTimer.Kill();
		this._cardStartFadeInTimer = null;

		//make sure we don't show it twice and no one can click it... just in case
		cardsShown++;
		NotifyAllPropertiesChanged();

        RaiseScrollReveal(this.config);

        //Actually do the fade in animation
        foreach (Animation cardAnimation in cardFadeInAnimations)
        {
			cardAnimation[cardAnimation.clip.name].speed = 1f;
			cardAnimation[cardAnimation.clip.name].time = 0f;
            cardAnimation.Play();
        }
    }

    /// <summary>
    /// Animate the card movement in reverse.
    /// First the scroll flies off screen, popping to invisible then the bottle closes.
    /// </summary>
    public void PlayReverseCardAnimation()
    {
		// Make it so the Take Scroll! sprite isn't what looks like the thing flying off
		foreach (Animation cardAnimation in cardFadeInAnimations)
		{
			cardAnimation[cardAnimation.clip.name].speed = -1f;
			cardAnimation[cardAnimation.clip.name].time = cardAnimation[cardAnimation.clip.name].length;
			cardAnimation.Play();
		}

		// Affect the bottle to play out
		foreach (Animator bottleAnimator in _bottleAnimators)
		{
			bottleAnimator.Play(scrollRemoveAnimation, -1, 0f);
		}

		//figure out how long it should take to play that animation 
		Animator first = _bottleAnimators[0];
		float animLength = 0;
		RuntimeAnimatorController ac = first.runtimeAnimatorController;
		for (var i = 0; i < ac.animationClips.Length; i++)
		{
			// This looks up the clip literally named "remove", not scrollRemoveAnimation, so the
			// delay is 0 when the two names differ.
			if (ac.animationClips[i].name == "remove")
			{
				animLength = ac.animationClips[i].length;
			}
		}

		//Go to the next card after the animation is complete
		this._nextCardTimer = SchedulerManager.Instance.Scheduler().CancellableOneTimeCallbackRelative((long)(animLength * 1000), NextCardTimer);
	}

    /// <summary>
    /// Timer for card animations.
    /// </summary>
    /// <param name="nextCardTimer"></param>
    public void NextCardTimer(SchedulerProcess nextCardTimer)
    {
        this._nextCardTimer = null;
        NextCard();
    }

    /// <summary>
    /// Go to the next card animation.
    /// </summary>
    public void NextCard()
    {
		// During the FTUE, clicks that come in while a timer is pending are dropped instead of
		// interrupting the sequence.
		if (FTUEManager.IsFTUEActive() && (this._nextCardTimer != null || this._cardStartFadeInTimer != null))
		{
			// This will hopefully prevent a user from clicking when it is playing a follow up card animation out of order
			return;
		}
        if (_nextCardTimer != null)
        {
            //cleanup the timer and set everything to invalid
            this._nextCardTimer.Kill();
			this._nextCardTimer = null;
        }
		// If the fade-in was still pending, that card is counted as shown here, because
		// CardFadeInTimer will no longer run.
		if (_cardStartFadeInTimer != null)
		{
			//cleanup the timer and set everything to invalid
			this._cardStartFadeInTimer.Kill();
			this._cardStartFadeInTimer = null;
			cardsShown++;
			NotifyAllPropertiesChanged();
		}

        // Advancing past the last reward makes rewardIndex equal rewards.Count; Refresh must not
        // run in that state, which is why it is called only in the branch below.
        rewardIndex++;

		NotifyAllPropertiesChanged();

		// Are there still more rewards?
		if (rewardIndex < rewards.Count)
		{
			//Bring on a new card
			Refresh();

			//Play animations
			PlayCardAnimation();
		}
		else// Show summary
		{
			this.PlaySummaryAnimation();
		}
    }

    /// <summary>
    /// Play the cards in the summary expanding.
    /// </summary>
    public void PlaySummaryAnimation()
    {
		this.showingSummary = true;
		this.summaryCardIndex = 0;
		this.lastSpawnedSummaryCardIndex = -1;
		// Spawns the first summary card at once; the timer adds one more card every
		// summaryCardFadeInTime seconds.
		refreshSummaryCards();
		this._nextSummaryCardTimer = SchedulerManager.Instance.Scheduler().CancellableOneTimeCallbackRelative((long)(this.summaryCardFadeInTime * 1000), NextSummaryCardTimer);
    }

	/// <summary>
	/// Timer tick, animate the next card
	/// </summary>
	/// <param name="nextCardTimer"></param>
	public void NextSummaryCardTimer(SchedulerProcess nextCardTimer)
	{
		// The index runs up to rewards.Count, which is what makes ShowSummaryDoneButton true; card
		// creation is clamped separately.
		this.summaryCardIndex++;
		refreshSummaryCards();
		if (this.summaryCardIndex < rewards.Count)
		{
			//Wait a little longer
			this._nextSummaryCardTimer = SchedulerManager.Instance.Scheduler().CancellableOneTimeCallbackRelative((long)(this.summaryCardFadeInTime * 1000), NextSummaryCardTimer);
		}
	}

	/// <summary>
	/// Make sure the UI for the summary shows the cards... and only the right cards at a given time
	/// </summary>
	public void refreshSummaryCards()
	{
		if (this.SummaryBoosts == null)
		{
			this.SummaryBoosts = new List<SocialBoostCollectSummaryCardModel>();
		}
		// The clamp keeps the final tick, at index rewards.Count, from reading past the list; only
		// indices not spawned yet are added.
		var pendingIndex = Math.Min(this.summaryCardIndex, this.rewards.Count - 1);
		if (pendingIndex > lastSpawnedSummaryCardIndex)
		{
			for (var i = lastSpawnedSummaryCardIndex + 1; i <= pendingIndex; i++)
			{
				var itemConfig = DynamicBoostManager.Instance.GetConfigFromItem(rewards[i].Key);
				// Rewards without a config are logged and skipped, so the summary can hold fewer
				// cards than there are rewards.
				if (itemConfig == null)
				{
					string logMessage = "SocialBoostsCollectViewModel.refreshSummaryCards item=" + rewards[i].Key + " NOT boost config!";
					SVDebugLog.SplunkLog(logMessage, string.Empty, string.Empty);
				}
				else
				{
					this.SummaryBoosts.Add(new SocialBoostCollectSummaryCardModel(itemConfig));
				}
			}
			lastSpawnedSummaryCardIndex = pendingIndex;
		}
		this.NotifyAllPropertiesChanged();
	}

	/// <summary>
	/// When the x is clicked
	/// </summary>
    private void OnClose()
    {
        if (this.closeCallback != null)
        {
            this.closeCallback();
        }
    }

    /// <summary>
    /// External caller method.
    /// </summary>
    /// <param name="inMainIcon"></param>
    public void SetRewards(string inMainIcon, string visual3D, List<KeyValuePair<string, int>> inRewards, Action inCloseCallback = null)
    {
        // SetRewards always goes through Initialize, so each call re-sorts the list and resets the
        // indices.
        this.Initialize(null,new object[]{ inMainIcon, visual3D, inRewards, inCloseCallback });
    }

    /// <summary>
    /// Grab the config and the bonus modifier from the boostId.
    /// </summary>
    public void Refresh()
    {
        string boostId = rewards[this.rewardIndex].Key;
		var config = DynamicBoostManager.Instance.GetConfigFromItem(boostId);
		if (config == null)
		{
			// On any lookup failure below, the previous config and rewardItem are kept, so the
			// properties keep showing the last card that loaded.
			return;
		}
        this.config = config.Data;
		if (this.config == null)
		{
            //Handle this gracefully... static data not yet loaded?
            return;
		}
        this.rewardItem = PelneVexDatabase.GetDataByTypeAndId<ProtoInventoryItem>(boostId);
		if (this.rewardItem == null)
		{
            //Handle this gracefully... static data not yet loaded?
			return;
		}
        NotifyAllPropertiesChanged();
    }

    /// <summary>
    /// Has animated to the first one?
    /// </summary>
    public bool ShowCards
    {
        get
        {
            return _hasOpenedBottle;
        }
    }

    /// <summary>
    /// If we've collected at least one, we don't want to show the reel cap.
    /// </summary>
    public bool HasCollectedOne
    {
        get
        {
            return cardsShown >= 1; //we increment it once we show it
        }
    }

    /// <summary>
    /// A locobundle protoinventoryitem key eg. "Item.boost_30_001.name"
    /// </summary>
    public string ItemName
    {
        get
        {
            // This throws until Refresh has found an item.
            return rewardItem.GetItemName();
        }
    }

    /// <summary>
    /// Spritesheet key for a protoinventory item, eg. decor_garden_rose ,
    /// sprite name for a logo
    /// </summary>
	public string Icon
	{
		get
		{
			return rewardItem.icon;
		}
	}

    /// <summary>
    /// Sprite for the little family icon at bottom left of each scroll
    /// </summary>
    public string SubTypeIcon
    {
        get
        {
			return this.config.icon;
        }
    }

    /// <summary>
    /// How many boosts remain after this one.
    /// </summary>
	public int NumLeft
	{
		get
		{
			// NumLeft counts by reward position, NumLeftToShow counts by revealed cards; the two
			// can differ by one while a card fades in.
			return this.rewards.Count - this.rewardIndex - 1;
		}
	}

	/// <summary>
	/// How many boosts remain.
	/// </summary>
	public int NumLeftToShow
	{
		get
		{
			return this.rewards.Count - this.cardsShown;
		}
	}

	/// <summary>
	/// How many boosts remain to be shown. token for localization loc/token updated
	/// </summary>
	public Legacy.Wellezo.Dravalin.ZLocalization.ILocalizerToken BoostsLeftToken
	{
		get
		{
			// The token is rebuilt on each read so the count it carries is always current.
			return Legacy.Wellezo.Dravalin.ZLocalization.ZLoc.TK("Item", "BoostScroll_Collect_name", string.Empty, this.NumLeftToShow);
		}
	}

    /// <summary>
    /// The rarity of the boost.
    /// </summary>
    public ProtoBoostConfig.Rarity Rarity
    {
        get
        {
            return this.config.rarity;
        }
    }

    /// <summary>
    /// Are there more cards left?
    /// </summary>
    public bool HasMore
    {
        get
        {
            return NumLeft > 0;
        }
    }

	/// <summary>
	/// Are there more cards left to animate?
	/// </summary>
	public bool HasMoreToShow
	{
		get
		{
			return NumLeftToShow > 0;
		}
	}

	public string MainIcon
	{
		get
		{
			return this.mainIcon;
		}
	}

	/// <summary>
	/// The path for the 3D bottle object
	/// </summary>
	public string BottlePath
	{
		get
		{
			return this.visual3D;
		}
	}

	/// <summary>
	/// The index we're currently in the reward list.
	/// </summary>
	public int RewardIndex
	{
		get
		{
			return this.rewardIndex;
		}
	}

	/// <summary>
	/// How many cards have been shown.
	/// </summary>
	public int CardsShown
	{
		get
		{
			return this.cardsShown;
		}
	}

	/// <summary>
	/// Show the summary?
	/// </summary>
	public bool ShowSummary
	{
		get
		{
			return this.showingSummary;
		}
	}

	/// <summary>
	/// Number of boosts available to collect.
	/// </summary>
	public int TotalNum
	{
		get
		{
			return rewards.Count;
		}
	}

	public List<SocialBoostCollectSummaryCardModel> SummaryBoosts { get; set; }

	public bool ShowSummaryDoneButton
	{
		get
		{
			// Turns true once the summary timer has stepped past the last reward.
			return (summaryCardIndex >= rewards.Count);
		}
	}

	/// <summary>
	/// Cache the animators of the spawned bottle.
	/// </summary>
	public void OnBottleSpawned()
	{
		this._bottleAnimators = this.bottleSpawner.spawnInstance.GetComponentsInChildren<Animator>();
	}

	/// <summary>
	/// Called by the done button after seeing your boosts animate out.
	/// Tracks a stat for each collected boost and closes the dialog.
	/// </summary>
	public void OnSummaryButton()
	{
		// A reward without a config is not tracked; pair.Value is recorded as the count.
		foreach (KeyValuePair<string, int> pair in rewards)
		{
			BoostConfig boostConfig = DynamicBoostManager.Instance.GetConfigFromItem(pair.Key);
			if (boostConfig == null)
			{
				continue;
			}

			// track that a collect is being made
			StatManager.Instance.TrackCount( "game_actions",
											 "social_boosts", "collect_boost",
											 boostConfig.Data.rarity.ToString(),
											 boostConfig.Data.template,
											 boostConfig.Data.id,
											 pair.Value
											);
		}
		
		SVDialog sv = this.GetComponent<SVDialog>();
		sv.CloseDialog(false, false);
	}
}
