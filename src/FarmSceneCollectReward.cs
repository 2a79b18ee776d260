/*
 * Drives one reward cell in the collect dialog: it resolves the item, fills the labels and icon,
 * animates the cell into its spot and lets the player collect it by tap or by collision. Setup
 * picks a drop-in arc from below or, for a non-zero start vector, a short reveal move out of a
 * prize box; either path ends by setting ReadyToCollect. CollectReward then either flies the cell
 * to a HUD point or, for a prize box, plays a transition effect, hides the box and asks
 * FarmSceneDialog to spawn up to two revealed rewards. Both paths end in OnReachHudReadout, which
 * sets the Collected flag that the dialog polls.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Legacy.Wellezo.Dravalin.ZLocalization;

public class FarmSceneCollectReward : MonoBehaviour
{
	/// <summary>
	/// Multiplier applied to the collision trigger's scale for the xp item, giving it a larger hit
	/// area.
	/// </summary>
	private const float XPScale = 1.25f;

	/// <summary>
	/// Raised by SetReadyToCollect before the ReadyToCollect property changes.
	/// </summary>
	public event System.Action OnReadyToCollect;

	public ProtoInventoryItem Item { get; private set; }
	public IProtoItem IItem { get; private set; }
	public ProtoData ProtoItem { get; private set; }
	/// <summary>
	/// When set, the collect flight aims at this object instead of the HUD camera's top-left
	/// corner.
	/// </summary>
	public GameObject DooberTarget { get; set; }
	/// <summary>
	/// Assigned by the dialog before Setup; a prize box uses it to spawn its revealed rewards.
	/// </summary>
	public FarmSceneCollectDialog FarmSceneDialog { get; set; }

	public bool Collected { get; private set; }
	public bool Collecting { get; private set; }
	public bool ReadyToCollect { get; private set; }
	/// <summary>
	/// True only for a V2 prize box whose prize box data has no dialog prefab; such a box opens in
	/// place instead of flying to the HUD.
	/// </summary>
	public bool IsPrizeBox { get; private set; }

	public SVButtonCallDelegate Button;
	public CollisionCallDelegate CollisionTrigger;
	public Animation IdleAnimation;
	public GameObjectSwitch BoostSwitch;
	public UISprite Icon;
	public UILabel Amount;
	public UILabel BoostedAmount;
	public UILabel PrizeBoxAmount;
	public UILabel TitleLabel;
	public ParticleSystem SparkleEffect;
	public ParticleSystem[] SparkleEffects;
	public ParticleSystem TransitionEffect;
	public GameObject FlyOffTextPrefab;

	private Transform _animTransform;
	/// <summary>
	/// Kept for the fly-off text; a negative value selects the negative doober text.
	/// </summary>
	private int _amount;
	/// <summary>
	/// Local end position of the entry animation, taken from the dialog's spot.
	/// </summary>
	private Vector3 _target;

	public virtual void Setup(string itemName, int amount, Vector3 target, float delay, bool isBoosted = false, Vector3 startVector = new Vector3())
	{
		ItemManager itemManager = ItemManager.Instance;
		// Without an ItemManager the cell stays unset, with no animation and no tap handler.
		if (null == itemManager)
		{
			return;
		}

		// The same record is read through three views; ProtoItem and Item are null when the record
		// is not of that type.
		IItem = (IProtoItem)PelneVexDatabase.GetDataByTypeAndId<IProtoItem>(itemName);
		ProtoItem = IItem as ProtoData;
		Item = IItem as ProtoInventoryItem;
		_amount = amount;
		_target = target;

		UIHelper.SetIcon(IItem.icon, Icon, true);

		if (ProtoItem.id == "xp")
		{
			CollisionTrigger.transform.localScale *= XPScale;
		}

		if (null != Amount)
		{
			// Amount labels are hidden for zero or negative amounts, but their text is still set.
			Amount.gameObject.SetActive((0 < amount));
			Amount.text = WellezoConvert.ToStringInvariant(amount);
		}
		if (null != BoostedAmount)
		{
			BoostedAmount.gameObject.SetActive((0 < amount));
			BoostedAmount.text = WellezoConvert.ToStringInvariant(amount);
		}
		if (null != PrizeBoxAmount)
		{
			PrizeBoxAmount.gameObject.SetActive((0 < amount));
			PrizeBoxAmount.text = WellezoConvert.ToStringInvariant(amount);
		}
		if (null != BoostSwitch)
		{
			BoostSwitch.SetState(isBoosted ? "boost" : "noboost");
		}
		
		// A prize box that has its own dialog prefab is treated as a normal reward.
		if (null != Item && PrizeBoxUtilities.IsPrizeBoxV2(Item))
		{
			ProtoPrizeBox prizeBox = (ProtoPrizeBox)PelneVexDatabase.GetDataByTypeAndId<ProtoPrizeBox>(Item.prizeBoxId);
			if (prizeBox.prizeBoxDialogPrefab.IsNullOrEmpty())
			{
				IsPrizeBox = true;
			}
			else
			{
				IsPrizeBox = false;
			}
		}
		else
		{
			IsPrizeBox = false;
		}

		// Did we find the item? It may be a ProtoSilo or maybe just a stack of some resource.
		if (null != Item)
		{
			// check if the item if a rare drop then trigger reward sound effect
			if (Item.isRare)
			{
				TormeVexNotifications.RaiseSound(Item.dooberCollectSound);
			}
		}

		ProtoMarketItem market = ProtoItem as ProtoMarketItem;
		if (null != TitleLabel)
		{
			if (market != null && !string.IsNullOrEmpty(market.expiringTimeKey))
			{
				TitleLabel.text = ZLoc.T2("Dialogs", "WeeklyChallenge_CollectDialog_RewardTitle", new object[0]);
			}
			else
			{
				TitleLabel.text = string.Empty;
			}
		}

		Animation myAnimation = GetComponent<Animation>();
		if (null != myAnimation)
		{
			myAnimation.Stop();
		}

		// Effects start off; DropReward turns the sparkles on after its delay, while
		// PrizeBoxReward leaves them off.
		TransitionEffect.gameObject.SetActive(false);
		ToggleSparkleEffects(false);

		// A zero startVector, the default, means a normal drop; any other value marks a reward
		// revealed from a prize box.
		if (startVector.sqrMagnitude < Mathf.Epsilon)
		{
			DropReward(delay);
		}
		else
		{
			BoostSwitch.SetState("prizebox");
			PrizeBoxReward(delay, startVector);
		}
		// Tap and collision handlers are hooked up only after the animation has started, and both
		// lead to CollectReward.
		Button.OnActivateMethod = OnTapReward;
		if (null != CollisionTrigger)
		{
			CollisionTrigger.OnActivateMethod = OnCollide;
		}
	}

	public void OnCollide(CollisionCallDelegate dispatchingComponent)
	{
		OnTapReward(null);
	}
	
	protected virtual void OnTapReward(SVButtonCallDelegate dispatchingComponent)
	{
		// Clearing the handler stops further taps; the Collecting flag in CollectReward also
		// blocks repeated collision calls.
		Button.OnActivateMethod = null;
		CollectReward();
	}

	/// <summary>
	/// Applies to SparkleEffect and to every non-null entry of SparkleEffects; when disabling, only
	/// systems that are playing are stopped.
	/// </summary>
	private void ToggleSparkleEffects(bool enabled)
	{
		if (null != SparkleEffect)
		{
			SparkleEffect.gameObject.SetActive(enabled);
		}
		foreach (ParticleSystem p in SparkleEffects)
		{
			if (null != p)
			{
				p.gameObject.SetActive(enabled);
			}
		}
		if (null != SparkleEffect)
		{
			if (enabled)
			{
				SparkleEffect.Play();
			}
			else if (SparkleEffect.isPlaying)
			{
				SparkleEffect.Stop();
			}
		}
		foreach (ParticleSystem p in SparkleEffects)
		{
			if (null != p)
			{
				if (enabled)
				{
					p.Play();
				}
				else if (p.isPlaying)
				{
					p.Stop();
				}
			}
		}
	}

	private void DropReward(float delay)
	{
		// The cell starts below the spot at scale 0.1 and arcs through a peak whose x is halfway
		// to the target, so a target x of 120 gives a peak at x 60, y 85.57.
		Vector3 start = new Vector3(0.0f, -47.65f, 0.0f);
		Vector3 animArcMidPoint = new Vector3((start.x + _target.x) * 0.5f, 85.57f, 0.0f);

		// randomize starting frame of idle animation to hide any syncrhonization
		if (null != IdleAnimation && null != IdleAnimation.clip)
		{
			AnimationState state = IdleAnimation[IdleAnimation.clip.name];
			state.normalizedTime = UnityEngine.Random.value;
		}
		
		_animTransform = transform.FindChild("AnimationController");
		_animTransform.localPosition = start;
		_animTransform.localScale = Vector3.one * 0.1f;

		ZTween.Sequence sequence = ZTween.CreateSequence();
		// Sparkles turn on once the per-cell stagger delay ends.
		sequence.WaitFor(delay, (data) => ToggleSparkleEffects(true));

		ZTween.Group floatGroup = sequence.AddGroup();
		floatGroup.LocalMoveTo(_animTransform.gameObject, animArcMidPoint, 0.2f, ZTween.Ease.EaseOutQuad);
		// The 0.2 s rise and the 0.8 s scale-up to 0.8 run together as one group step.
		floatGroup.ScaleTo(_animTransform.gameObject, Vector3.one * 0.8f, 0.8f, ZTween.Ease.Linear);

		// Peak so now arc down:
		sequence.LocalMoveTo(_animTransform.gameObject, _target, 0.6f, ZTween.Ease.EaseInQuad);

		// Zero-length step placed last, so the cell is marked ready only after it reaches its
		// spot.
		sequence.WaitFor(0.0f, (data) => SetReadyToCollect(true));

		SVDoober.RaiseDooberDropped(ProtoItem.id);
	}

	private void PrizeBoxReward(float delay, Vector3 start)
	{
		// The reveal starts at the prize box position at scale 0.8, nudges 10 units down and left,
		// then moves to the target; a start of (50, 20) gives a midpoint of (40, 10).
		Vector3 startMidPoint = new Vector3(start.x - 10, start.y - 10, 0.0f);

		// randomize starting frame of idle animation to hide any syncrhonization
		if (null != IdleAnimation && null != IdleAnimation.clip)
		{
			AnimationState state = IdleAnimation[IdleAnimation.clip.name];
			state.normalizedTime = UnityEngine.Random.value;
		}
		
		_animTransform = transform.FindChild("AnimationController");
		_animTransform.localPosition = start;
		_animTransform.localScale = Vector3.one * 0.8f;

		ZTween.Sequence sequence = ZTween.CreateSequence();
		sequence.WaitFor(delay, null);

		ZTween.Group floatGroup = sequence.AddGroup();
		floatGroup.LocalMoveTo(_animTransform.gameObject, startMidPoint, 0.1f, ZTween.Ease.EaseOutQuad);
		floatGroup.ScaleTo(_animTransform.gameObject, Vector3.one * 1f, 0.1f, ZTween.Ease.Linear);

		// Peak so now arc down:
		sequence.LocalMoveTo(_animTransform.gameObject, _target, 0.45f, ZTween.Ease.EaseBezierCubic);

		sequence.WaitFor(0.0f, (data) => SetReadyToCollect(true));

		SVDoober.RaiseDooberDropped(ProtoItem.id);
	}

	private void SetReadyToCollect(bool ready)
	{
		// Listeners run while ReadyToCollect still holds its old value.
		if (ready && OnReadyToCollect != null)
		{
			OnReadyToCollect();
		}
		ReadyToCollect = ready;
	}

	private void OnReachHudReadout(object data)
	{
		// Collected is the flag the dialog waits for; the object is then deactivated.
		Collected = true;
		SetReadyToCollect(true);
		gameObject.SetActive(false);
		ToggleSparkleEffects(false);

		SVDoober.RaiseDooberToHUDTweenComplete(ProtoItem.id);
	}

	private void SpawnFlyOffText()
	{
		string flyoffText;
		// xp and mastery use a plus sign with the item name, and other items use the localized
		// doober text with the amount.
		if (ProtoItem.id == "xp" || ProtoItem.id == "mastery")
		{
			flyoffText = "+" + WellezoConvert.ToStringInvariant(_amount) + " " + Item.GetItemName();
		}
		else
		{
			flyoffText = ZLoc.T2("App", "doober_positive", new object[] { "count", _amount,
				"thing", ZLoc.TK("Item", ProtoItem.id + "_name", string.Empty, _amount) });
		}
		SVFlyOffTextManager.Instance.SpawnText(flyoffText, Icon.transform.position, 1.5f, 0.0f, transform.parent);
	}

	private void CollectReward()
	{
		// Stops a tap and a collision from both collecting the same cell.
		if (Collecting)
		{
			return;
		}
		Collecting = true;

		//if not a silo or prize box, we don't need to transition to the pan canister effect
		if (null == Item || !IsPrizeBox)
		{
			// The default target is the HUD camera's top-left viewport corner at its near clip
			// plane; when DooberTarget is set, its position is mapped from the UI camera's
			// viewport into the HUD camera's world space instead.
			Vector3 target = SVUIManager.Instance.HudCamera.ViewportToWorldPoint(new Vector3(0.0f, 1.0f, SVUIManager.Instance.HudCamera.nearClipPlane));
			if (null != DooberTarget)
			{
				target = UICamera.currentCamera.WorldToViewportPoint(DooberTarget.transform.position);
				target.z = SVUIManager.Instance.HudCamera.nearClipPlane;
				target = SVUIManager.Instance.HudCamera.ViewportToWorldPoint(target);
			}
			
			string flyoffText = ZLoc.T2("App", (_amount < 0 ? "doober_negative" : "doober_positive"),
				new object[] { "count", _amount, "thing",
					ZLoc.TK("Item", ProtoItem.id + "_name", string.Empty, _amount) });

			SVFlyOffTextManager.Instance.SpawnText(flyoffText, transform.position);

			ZTween.Sequence sequence = ZTween.CreateSequence();
			// Waits 0.6 s, then flies to the target in 0.5 s and calls OnReachHudReadout at the
			// end.
			sequence.WaitFor(0.6f);
			sequence.MoveTo(_animTransform.gameObject, target, 0.5f, ZTween.Ease.EaseInQuad, 0.0f, OnReachHudReadout);
		}
		else
		{
			// Timing follows the transition effect's start lifetime L: the box hides at L/4 and
			// counts as collected at L, so for L = 2 s that is 0.5 s and 2 s.
			float transitionEffectDuration = this.TransitionEffect.startLifetime;
			float dooberDespawnTime = transitionEffectDuration * 0.25f;
			TransitionEffect.gameObject.SetActive(true);
			TransitionEffect.Play();
			StartCoroutine(DelayedPrizeBoxHide(dooberDespawnTime));
			StartCoroutine(DelayedTransitionEffect(transitionEffectDuration));
		}

		// Raised when collecting starts on both paths, before the flight or the effect finishes.
		SVDoober.RaiseDooberCollected(ProtoItem.id);
	}

	private IEnumerator DelayedTransitionEffect(float wait)
	{
		yield return new WaitForSeconds(wait);
		OnReachHudReadout(null);
	}

	private IEnumerator DelayedPrizeBoxHide(float wait)
	{
		yield return new WaitForSeconds(wait);
		// Clears the boost switch state and hides the icon, so only the transition effect remains
		// visible.
		BoostSwitch.SetState("");
		Icon.gameObject.SetActive(false);

		ProtoPrizeBox prizeBox = (ProtoPrizeBox)PelneVexDatabase.GetDataByTypeAndId<ProtoPrizeBox>(Item.prizeBoxId);
		List<KeyValuePair<string, int>> prizeBoxRewards = PrizeBoxUtilities.PeekNonStackedNextPrizes(prizeBox);
		int rewardCount = prizeBoxRewards.Count;
		//2 is our default max for awarding reveal thingees
		if (rewardCount > 2)
		{
			rewardCount = 2;
		}
		Vector3 dooberPosition = _animTransform.localPosition;
		if (null != FarmSceneDialog)
		{
			int maxPossibleRewards = FarmSceneDialog.GetMaxRewards();
			GameObject rewardsPlacement = FarmSceneDialog.GetPlacement(maxPossibleRewards);
			// Revealed rewards use spots past the regular layout: with two rewards, indices max+1
			// and max+2, which are children max+2 and max+3; with one reward, index max, which is
			// child max+1.
			int rewardIndex = (rewardCount == 2) ? 1 : 0;
			float delayIndex = 0.0f;
			for (int index = 0; index < rewardCount; index++)
			{
				KeyValuePair<string, int> reward = prizeBoxRewards[index];
				Vector3 spot = FarmSceneDialog.GetSpot(rewardsPlacement, maxPossibleRewards + rewardIndex);
				// Each revealed cell starts from the box's current local position, staggered by
				// 0.2 s.
				FarmSceneDialog.CreateAndAddReward(rewardsPlacement, reward.Key, reward.Value, spot, delayIndex, dooberPosition);
				// Drops this box from the dialog's list, so the dialog's done check waits on the
				// revealed cells instead.
				FarmSceneDialog.RemoveReward(this);
				rewardIndex++;
				delayIndex += 0.2f;
			}
		}
	}
}
