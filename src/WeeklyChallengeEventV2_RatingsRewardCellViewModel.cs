/*
 * Animates a single reward doober. Setup resolves the item by id and resets its position, scale,
 * boost state and title. Drop then tweens it to a target and attaches the tap handler, and a tap
 * collects it. An ordinary reward flies to a HUD point, raises its events and hides. A prize box
 * plays a transition effect and hides the box partway through. It then asks the parent ratings
 * reward view model to spawn up to two child cells for the box's next prizes before removing
 * itself. Dropping and ReadyToCollect track the lifecycle and are notified to bindings.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Legacy.Wellezo.Dravalin.ZLocalization;

public class WeeklyChallengeEventV2_RatingsRewardCellViewModel : ViewModelBase
{
	public WeeklyChallengeEventV2_RatingsRewardCellViewModel()
	{
	}

	public ProtoInventoryItem Item { get; private set; }

	public ProtoData ProtoItem { get; private set; }

	public GameObject DooberTarget { get; set; }

	public bool Collected { get; private set; }

	public bool Collecting { get; private set; }

	public bool Dropping { get; private set; }

	public bool ReadyToCollect { get; private set; }

	public bool IsPrizeBox { get; private set; }

	public string IconName
	{
		get
		{
			return this.Item.icon;
		}
	}

	public string AmountText
	{
		get
		{
			// Amounts of 0 or less show no text.
			return (this._amount <= 0) ? string.Empty : WellezoConvert.ToStringInvariant(this._amount);
		}
	}

	public override void Initialize(ViewModelBase parent, params object[] models)
	{
		base.Initialize(parent, models);
	}

	public void Setup(Vector3 start, string itemName, int amount, bool isBoosted = false)
	{
		ItemManager instance = ItemManager.Instance;
		// Without the item manager the cell is left unset.
		if (instance == null)
		{
			return;
		}
		// The same lookup is cast two ways, so ProtoItem can be set while Item is null when the
		// data is not an inventory item.
		IProtoItem dataByTypeAndId = PelneVexDatabase.GetDataByTypeAndId<IProtoItem>(itemName);
		this.ProtoItem = (dataByTypeAndId as ProtoData);
		this.Item = (dataByTypeAndId as ProtoInventoryItem);
		this._amount = amount;
		this._target = Vector3.zero;
		if (this.ProtoItem.id == "xp")
		{
			this.AnimTransform.localScale *= XPScale;
		}
		if (this.BoostSwitch != null)
		{
			this.BoostSwitch.SetState((!isBoosted) ? "noboost" : "boost", null);
		}
		// IsPrizeBox later chooses between the drop paths and between the collect paths.
		if (this.Item != null && PrizeBoxUtilities.IsPrizeBoxV2(this.Item))
		{
			this.IsPrizeBox = true;
		}
		else
		{
			this.IsPrizeBox = false;
		}
		if (this.Item != null && this.Item.isRare)
		{
			TormeVexNotifications.RaiseSound(this.Item.dooberCollectSound, null);
		}
		ProtoMarketItem protoMarketItem = this.ProtoItem as ProtoMarketItem;
		// Only market items with an expiring time key get a title.
		if (null != this.TitleLabel)
		{
			if (protoMarketItem != null && !string.IsNullOrEmpty(protoMarketItem.expiringTimeKey))
			{
				this.TitleLabel.text = ZLoc.T2("Dialogs", "WeeklyChallenge_CollectDialog_RewardTitle", new object[0]);
			}
			else
			{
				this.TitleLabel.text = string.Empty;
			}
		}
		// The transition effect stays hidden until a prize box is collected.
		this.TransitionEffect.gameObject.SetActive(false);
		this.AnimTransform.localPosition = start;
		this.AnimTransform.localScale = Vector3.one;
	}

	public void Drop(Vector3 target, float delay, Vector3 startVector = default(Vector3))
	{
		this._target = target;
		// Ordinary rewards sparkle and arc up then down. Prize boxes hide the sparkle, switch the
		// boost visual to the prize box state and slide in from startVector.
		if (!this.IsPrizeBox)
		{
			this.SparkleEffect.Play();
			this.DropReward(delay);
		}
		else
		{
			this.SparkleEffect.gameObject.SetActive(false);
			this.BoostSwitch.SetState("prizebox", null);
			this.PrizeBoxReward(delay, startVector);
		}
		this.Dropping = true;
		base.NotifyPropertyChanged("Dropping");
		// The handler is attached now, but a tap does nothing until the drop tween sets
		// ReadyToCollect.
		this.Button.OnActivateMethod = new SVButtonCallDelegate.OnActivate(this.OnTapReward);
	}

	protected void OnTapReward(SVButtonCallDelegate dispatchingComponent)
	{
		if (this.ReadyToCollect)
		{
			// Clearing the handler first keeps a second tap from collecting again, and Collecting
			// guards as well.
			this.Button.OnActivateMethod = null;
			this.CollectReward();
		}
	}

	private void DropReward(float delay)
	{
		Vector3 localPosition = this.AnimTransform.localPosition;
		// Rises 130 units in 0.25s, then falls to the target in 0.5s; starting at y 0, it peaks at
		// 130 before landing. The trailing zero wait runs the ready callback after both moves.
		Vector3 endValue = localPosition + new Vector3(0f, 130f, 0f);
		ZTween.Sequence sequence = ZTween.CreateSequence(true);
		sequence.WaitFor(delay, null, null);
		sequence.LocalMoveTo(this.AnimTransform.gameObject, endValue, 0.25f, ZTween.Ease.EaseOutQuad, 0f, null, null);
		sequence.LocalMoveTo(this.AnimTransform.gameObject, this._target, 0.5f, ZTween.Ease.EaseInQuad, 0f, null, null);
		sequence.WaitFor(0f, delegate(object data)
		{
			this.SetReadyToCollect(true);
		}, null);
		// The dropped event is raised when the sequence is built, not when it finishes.
		SVDoober.RaiseDooberDropped(this.ProtoItem.id);
	}

	private void PrizeBoxReward(float delay, Vector3 start)
	{
		// Starts at 0.8 scale at startVector, moves 10 units down and left while growing to full
		// size in 0.1s, then travels to the target in 0.45s.
		Vector3 localPosition = new Vector3(start.x - 10f, start.y - 10f, 0f);
		this.AnimTransform.localPosition = start;
		this.AnimTransform.localScale = Vector3.one * 0.8f;
		ZTween.Sequence sequence = ZTween.CreateSequence(true);
		sequence.WaitFor(delay, null, null);
		ZTween.Group group = sequence.AddGroup();
		group.LocalMoveTo(this.AnimTransform.gameObject, localPosition, 0.1f, ZTween.Ease.EaseOutQuad, 0f, null, null);
		group.ScaleTo(this.AnimTransform.gameObject, Vector3.one * 1f, 0.1f, ZTween.Ease.Linear, 0f, null, null);
		sequence.LocalMoveTo(this.AnimTransform.gameObject, this._target, 0.45f, ZTween.Ease.EaseBezierCubic, 0f, null, null);
		sequence.WaitFor(0f, delegate(object data)
		{
			this.SetReadyToCollect(true);
		}, null);
		SVDoober.RaiseDooberDropped(this.ProtoItem.id);
	}

	private void SetReadyToCollect(bool ready)
	{
		this.Dropping = false;
		base.NotifyPropertyChanged("Dropping");
		this.ReadyToCollect = ready;
		base.NotifyPropertyChanged("ReadyToCollect");
	}

	private void OnReachHudReadout(object data)
	{
		this.Collected = true;
		// Also clears Dropping and notifies, so the cell ends in a finished state before it is
		// hidden.
		this.SetReadyToCollect(true);
		base.gameObject.SetActive(false);
		if (this.SparkleEffect.isPlaying)
		{
			this.SparkleEffect.gameObject.SetActive(false);
			this.SparkleEffect.Stop();
		}
		SVDoober.RaiseDooberToHUDTweenComplete(this.ProtoItem.id);
	}

	private void SpawnFlyOffText()
	{
		string text;
		if (this.ProtoItem.id == "xp" || this.ProtoItem.id == "mastery")
		{
			text = "+" + WellezoConvert.ToStringInvariant(this._amount) + " " + this.Item.GetItemName();
		}
		else
		{
			text = ZLoc.T2("App", "doober_positive", new object[]
			{
				"count",
				this._amount,
				"thing",
				ZLoc.TK("Item", this.ProtoItem.id + "_name", string.Empty, this._amount)
			});
		}
		SVFlyOffTextManager.Instance.SpawnText(text, this.AnimTransform.position, 1.5f, 0f, base.transform.parent, default(Color?), null, default(Vector3?), 1f, false);
	}

	private void CollectReward()
	{
		if (this.Collecting)
		{
			return;
		}
		this.Collecting = true;
		// A null Item also takes the ordinary, non prize box path.
		if (this.Item == null || !PrizeBoxUtilities.IsPrizeBoxV2(this.Item))
		{
			// The default target is the HUD camera's top-left viewport corner. A DooberTarget is
			// converted from the UI camera's viewport into HUD world space at the near clip plane.
			Vector3 hudTarget = SVUIManager.Instance.HudCamera.ViewportToWorldPoint(new Vector3(0f, 1f, SVUIManager.Instance.HudCamera.nearClipPlane));
			if (this.DooberTarget != null)
			{
				hudTarget = UICamera.currentCamera.WorldToViewportPoint(this.DooberTarget.transform.position);
				hudTarget.z = SVUIManager.Instance.HudCamera.nearClipPlane;
				hudTarget = SVUIManager.Instance.HudCamera.ViewportToWorldPoint(hudTarget);
			}
			// Negative amounts use the negative text key.
			string text = ZLoc.T2("App", (this._amount >= 0) ? "doober_positive" : "doober_negative", new object[]
			{
				"count",
				this._amount,
				"thing",
				ZLoc.TK("Item", this.ProtoItem.id + "_name", string.Empty, this._amount)
			});
			SVFlyOffTextManager.Instance.SpawnText(text, this.AnimTransform.position, 1.5f, 0f, null, default(Color?), null, default(Vector3?), 1f, false);
			ZTween.Sequence sequence = ZTween.CreateSequence(true);
			// Waits 0.6s, then moves to the HUD target in 0.5s, and OnReachHudReadout runs when
			// the move ends.
			sequence.WaitFor(0.6f, null, null);
			sequence.MoveTo(this.AnimTransform.gameObject, hudTarget, 0.5f, ZTween.Ease.EaseInQuad, 0f, new ZTween.OnTweenEnd(this.OnReachHudReadout), null);
		}
		else
		{
			// With a start lifetime of 2s, the box hides at 0.5s and the cell finishes at 2s.
			float startLifetime = this.TransitionEffect.startLifetime;
			float wait = startLifetime * 0.25f;
			this.TransitionEffect.gameObject.SetActive(true);
			this.TransitionEffect.Play();
			base.StartCoroutine(this.DelayedPrizeBoxHide(wait));
			base.StartCoroutine(this.DelayedTransitionEffect(startLifetime));
		}
		// Raised on both paths, as soon as collection begins.
		SVDoober.RaiseDooberCollected(this.ProtoItem.id);
	}

	private IEnumerator DelayedTransitionEffect(float wait)
	{
		yield return new WaitForSeconds(wait);
		this.OnReachHudReadout(null);
		yield break;
	}

	private IEnumerator DelayedPrizeBoxHide(float wait)
	{
		yield return new WaitForSeconds(wait);
		this.BoostSwitch.SetState(string.Empty, null);
		this.AnimTransform.gameObject.SetActive(false);
		ProtoPrizeBox prizeBox = PelneVexDatabase.GetDataByTypeAndId<ProtoPrizeBox>(this.Item.prizeBoxId);
		List<KeyValuePair<string, int>> prizeBoxRewards = PrizeBoxUtilities.PeekNonStackedNextPrizes(prizeBox);
		// At most two prizes are spawned, so three peeked prizes yield two cells.
		int rewardCount = prizeBoxRewards.Count;
		if (rewardCount > 2)
		{
			rewardCount = 2;
		}
		Vector3 dooberSpawnPosition = this.AnimTransform.localPosition;
		WeeklyChallengeEventV2_RatingsRewardViewModel controller = this._parent as WeeklyChallengeEventV2_RatingsRewardViewModel;
		if (controller != null)
		{
			// Child cells are added under this cell's parent object.
			GameObject wrapper = base.transform.parent.gameObject;
			float dropDelay = 0f;
			// Child i lands 100*(i+1) units right and 100 below the box, with drops staggered by
			// 0.2s. The first lands at +100,-100 with no delay, and the second at +200,-100 after
			// 0.2s.
			for (int i = 0; i < rewardCount; i++)
			{
				Vector3 endPosition = dooberSpawnPosition + new Vector3(100f * (float)(i + 1), -100f, 0f);
				KeyValuePair<string, int> prizeBoxReward = prizeBoxRewards[i];
				WeeklyChallengeEventV2_RatingsRewardCellViewModel rewardCell = controller.CreateAndAddReward(wrapper, dooberSpawnPosition, prizeBoxReward.Key, prizeBoxReward.Value);
				rewardCell.Drop(endPosition, dropDelay, dooberSpawnPosition);
				dropDelay += 0.2f;
			}
			// The box cell is removed only after its children exist; without a ratings reward
			// parent, no children are spawned.
			controller.RemoveReward(this);
		}
		yield break;
	}

	public SVButtonCallDelegate Button;

	public Transform AnimTransform;

	public GameObjectSwitch BoostSwitch;

	public UILabel TitleLabel;

	public ParticleSystem SparkleEffect;

	public ParticleSystem TransitionEffect;

	public GameObject FlyOffTextPrefab;

	/// <summary>
	/// Raw amount from Setup, used by the amount label and the fly-off text.
	/// </summary>
	private int _amount;

	private Vector3 _target;

	private const float XPScale = 1.25f;
}
