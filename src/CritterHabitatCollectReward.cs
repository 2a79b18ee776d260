/*
 * Drives one reward pickup in the habitat collect dialog. Setup looks the item up in the database,
 * fills in the photo cell or icon and the amount labels, and starts one of two tweens to the
 * target spot. A zero startVector drops the reward from a fixed point below; any other value moves
 * it out from a prize box position. When the tween ends, ReadyToCollect is set and
 * OnReadyToCollect fires. A tap or a collision then calls CollectReward, which either flies the
 * reward to the HUD or plays the prize box transition, spawns up to two follow-up rewards through
 * HabitatDialog and deactivates this object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Legacy.Wellezo.Dravalin.ZLocalization;
using UnityEngine;

public class CritterHabitatCollectReward : MonoBehaviour
{
    public SVButtonCallDelegate Button;
    public CollisionCallDelegate CollisionTrigger;
    public Animation IdleAnimation;
    public GameObjectSwitch BoostSwitch;
    public UISprite Icon;
    public UILabel Amount;
    public UILabel BoostedAmount;
    public UILabel PrizeBoxAmount;
    public UILabel TitleLabel;
    public ItemAmountCellViewModel PhotoCell;
    public ParticleSystem SparkleEffect;
    public ParticleSystem TransitionEffect;
    public GameObject FlyOffTextPrefab;
    /// <summary>
    /// Item, IItem and ProtoItem hold the same database entry seen through three types. Item is
    /// null when the entry is not an inventory item, and several paths check for that.
    /// </summary>
    public ProtoInventoryItem Item { get; private set; }
    public IProtoItem IItem { get; private set; }
    public ProtoData ProtoItem { get; private set; }
    public GameObject DooberTarget { get; set; }
    public CritterHabitatCollectDialog HabitatDialog { get; set; }
    /// <summary>
    /// Collected is set only in OnReachHudReadout, at the end of either collect path, while
    /// Collecting is set as soon as collection starts.
    /// </summary>
    public bool Collected { get; private set; }
    public bool Collecting { get; private set; }
    public bool ReadyToCollect { get; private set; }
    public bool IsPrizeBox { get; private set; }
    public event Action OnReadyToCollect;

    /// <summary>
    /// This is the "AnimationController" child, assigned by DropReward or PrizeBoxReward.
    /// CollectReward moves it, so Setup must run before any collection.
    /// </summary>
    private Transform _animTransform;
    private int _amount;
    private Vector3 _target;
    /// <summary>
    /// For xp rewards the collision trigger is enlarged by this factor, so a scale of 1 becomes
    /// 1.25.
    /// </summary>
    private const float XPScale = 1.25f;

    public virtual void Setup(string itemName, int amount, Vector3 target, float delay, bool isBoosted = false, Vector3 startVector = default(Vector3))
    {
        // If there is no ItemManager instance, Setup returns before any field, label or handler is
        // set, and the reward stays inert.
        var itemManager = ItemManager.Instance;
        if (itemManager == null)
            return;

        IItem = PelneVexDatabase.GetDataByTypeAndId<IProtoItem>(itemName);
        ProtoItem = IItem as ProtoData;
        Item = IItem as ProtoInventoryItem;
        _amount = amount;
        _target = target;

        // The photo cell is used only for inventory items that have a 3D visual; any other item
        // falls back to the 2D icon sprite.
        if (PhotoCell != null && Item != null && !string.IsNullOrEmpty(Item.visual3D))
        {
            PhotoCell.gameObject.SetActive(true);
            PhotoCell.Initialize(null, itemName, amount);
        }
        else
        {
            UIHelper.SetIcon(IItem.icon, Icon, true);
        }

        if (ProtoItem.id == "xp")
        {
            CollisionTrigger.transform.localScale *= XPScale;
        }

        // A zero or negative amount hides the label, but its text is still written.
        if (Amount != null)
        {
            Amount.gameObject.SetActive(amount > 0);
            Amount.text = WellezoConvert.ToStringInvariant(amount);
        }

        if (BoostedAmount != null)
        {
            BoostedAmount.gameObject.SetActive(amount > 0);
            BoostedAmount.text = WellezoConvert.ToStringInvariant(amount);
        }

        if (PrizeBoxAmount != null)
        {
            PrizeBoxAmount.gameObject.SetActive(amount > 0);
            PrizeBoxAmount.text = WellezoConvert.ToStringInvariant(amount);
        }

        if (BoostSwitch != null)
        {
            BoostSwitch.SetState(isBoosted ? "boost" : "noboost");
        }

        // IsPrizeBox only records the result; CollectReward runs the prize box check again on Item
        // itself.
        if (Item != null && PrizeBoxUtilities.IsPrizeBoxV2(Item))
        {
            IsPrizeBox = true;
        }
        else
        {
            IsPrizeBox = false;
        }
        
        if (Item != null && Item.isRare)
        {
            // special sound for rare doobers
            TormeVexNotifications.RaiseSound(Item.dooberCollectSound, null);
        }

        var marketItem = ProtoItem as ProtoMarketItem;
        if (null != TitleLabel)
        {
            // Only market items that carry an expiring time key get a title; every other reward
            // clears the label.
            if (null != marketItem && !string.IsNullOrEmpty(marketItem.expiringTimeKey))
            {
                // This is an event specific dialog so let's
                // override the title
                TitleLabel.text = ZLoc.T2("Dialogs", "WeeklyChallenge_CollectDialog_RewardTitle");
            }
            else
            {
                TitleLabel.text = string.Empty;
            }
        }

        // Any animation already playing on this object is halted before the new tween takes over
        // its position.
        var anim = GetComponent<Animation>();
        if (anim != null)
        {
            anim.Stop();
        }
        // The transition effect stays hidden until a prize box reward is collected.
        TransitionEffect.gameObject.SetActive(false);

        // The default startVector has zero length, so callers that leave it out get the drop path.
        // Vectors shorter than about Mathf.Epsilon squared count as zero too.
        if (startVector.sqrMagnitude < Mathf.Epsilon)
        {
            SparkleEffect.Play();
            DropReward(delay);   
        }
        else
        {
            SparkleEffect.gameObject.SetActive(false);
            // The "prizebox" state replaces the boost or noboost state set earlier in this method.
            BoostSwitch.SetState("prizebox");
            PrizeBoxReward(delay, startVector);    
        }

        // OnTapReward does not check ReadyToCollect, so a tap or collision while the tween is
        // still running starts collection at once.
        Button.OnActivateMethod = OnTapReward;

        if (CollisionTrigger != null)
        {
            CollisionTrigger.OnActivateMethod = OnCollide;
        }
    }

    public void OnCollide(CollisionCallDelegate dispatchingComponent)
    {
        // A collision takes the same path as a tap, with no button as the dispatcher.
        OnTapReward(null);
    }

    protected virtual void OnTapReward(SVButtonCallDelegate dispatchingComponent)
    {
        // Clearing the button handler blocks further taps. The collision trigger stays wired, and
        // CollectReward's Collecting flag absorbs repeat calls.
        Button.OnActivateMethod = null;
        CollectReward();
    }

    private void DropReward(float delay)
    {
        // The reward starts below the origin, rises to a midpoint halfway across in x at a fixed
        // height, then falls to the target. For example, a target x of 100 gives a midpoint of
        // (50, 85.57, 0).
        var start = new Vector3(0.0f, -47.65f, 0.0f);
        var middle = new Vector3((start.x + _target.x) * 0.5f, 85.57f, 0.0f);

        if (IdleAnimation != null && IdleAnimation.clip != null)
        {
            var state = IdleAnimation[IdleAnimation.clip.name];
            // A random start point in the idle clip keeps several rewards on screen from bobbing
            // in sync.
            state.normalizedTime = UnityEngine.Random.value;
        }

        _animTransform = transform.FindChild("AnimationController");
        _animTransform.localPosition = start;
        _animTransform.localScale = Vector3.one * 0.1f;

        var seq = ZTween.CreateSequence(true);
        seq.WaitFor(delay);

        // The rise takes 0.2 s while the growth from 0.1 to 0.8 scale runs over 0.8 s, both inside
        // one group. The 0.6 s ease-in move to the target follows the group.
        var group = seq.AddGroup();
        group.LocalMoveTo(_animTransform.gameObject, middle, 0.2f, ZTween.Ease.EaseOutQuad);
        group.ScaleTo(_animTransform.gameObject, Vector3.one * 0.8f, 0.8f);

        seq.LocalMoveTo(_animTransform.gameObject, _target, 0.6f, ZTween.Ease.EaseInQuad);
        // A zero-length wait with a callback at the end of the sequence marks the reward ready
        // once it lands.
        seq.WaitFor(0.0f, (data) => { SetReadyToCollect(true); });

        // The dropped event is raised when the tween is set up, not when it finishes.
        SVDoober.RaiseDooberDropped(ProtoItem.id);
    }

    private void PrizeBoxReward(float delay, Vector3 start)
    {
        // The midpoint is 10 units left of and below the start, so a start of (200, 50) gives
        // (190, 40). The reward grows from 0.8 to full scale on the way.
        var middle = new Vector3(start.x - 10f, start.y - 10f, 0.0f);

        if (IdleAnimation != null && IdleAnimation.clip != null)
        {
            var state = IdleAnimation[IdleAnimation.clip.name];
            state.normalizedTime = UnityEngine.Random.value;
        }

        _animTransform = transform.FindChild("AnimationController");
        _animTransform.localPosition = start;
        _animTransform.localScale = Vector3.one * 0.8f;

        var seq = ZTween.CreateSequence(true);
        seq.WaitFor(delay);

        var group = seq.AddGroup();
        group.LocalMoveTo(_animTransform.gameObject, middle, 0.1f, ZTween.Ease.EaseOutQuad);
        group.ScaleTo(_animTransform.gameObject, Vector3.one * 1.0f, 0.1f);

        seq.LocalMoveTo(_animTransform.gameObject, _target, 0.45f, ZTween.Ease.EaseBezierCubic);
        seq.WaitFor(0.0f, (data) => { SetReadyToCollect(true); });

        SVDoober.RaiseDooberDropped(ProtoItem.id);
    }
    
    private void SetReadyToCollect(bool ready)
    {
        // The event fires before the property changes, so handlers that read ReadyToCollect still
        // see the old value. It fires on every call with true, including the one from
        // OnReachHudReadout.
        if (ready && OnReadyToCollect != null)
        {
            OnReadyToCollect();
        }
        ReadyToCollect = ready;
    }

    private void OnReachHudReadout(object data)
    {
        Collected = true;
        SetReadyToCollect(true);
        // Deactivating this object also stops any coroutines still running on it.
        gameObject.SetActive(false);

        if (SparkleEffect.isPlaying)
        {
            SparkleEffect.gameObject.SetActive(false);
            SparkleEffect.Stop();
        }
        SVDoober.RaiseDooberToHUDTweenComplete(ProtoItem.id);

    }

    private void SpawnFlyOffText()
    {
        string text;
        // XP and mastery show a plain "+amount name" string; every other item uses the localized
        // doober text with a count.
        if (ProtoItem.id == "xp" || ProtoItem.id == "mastery")
        {
            text = "+" + WellezoConvert.ToStringInvariant(_amount) + " " + Item.GetItemName();
        }
        else
        {
            text = ZLoc.T2("App", "doober_positive", "count", _amount, "thing", ZLoc.TK("Item", ProtoItem.id + "_name", string.Empty, _amount));
        }       
        SVFlyOffTextManager.Instance.SpawnText(text, Icon.transform.position, 1.5f, 0.0f, transform.parent);
    }

    private void CollectReward()
    {
        if (Collecting)
            return;

        Collecting = true;

        // Non-prize-box items fly to the HUD. The default target is the top-left corner of the HUD
        // camera viewport, at its near clip plane.
        if (Item == null || !PrizeBoxUtilities.IsPrizeBoxV2(Item))
        {
            var target = SVUIManager.Instance.HudCamera.ViewportToWorldPoint(new Vector3(0.0f, 1.0f, SVUIManager.Instance.HudCamera.nearClipPlane));

            // DooberTarget's world position is turned into a viewport point with the current UI
            // camera and then back into HUD camera world space, so the reward lands on that object
            // on screen.
            if (DooberTarget != null)
            {
                target = UICamera.currentCamera.WorldToViewportPoint(DooberTarget.transform.position);
                target.z = SVUIManager.Instance.HudCamera.nearClipPlane;
                target = SVUIManager.Instance.HudCamera.ViewportToWorldPoint(target);
            }

                // A negative amount selects the negative doober text.
                string text = ZLoc.T2("App", _amount < 0 ? "doober_negative" : "doober_positive", "count", _amount, "thing", ZLoc.TK("Item", ProtoItem.id + "_name", string.Empty, _amount));
                SVFlyOffTextManager.Instance.SpawnText(text, transform.position, 1.5f, 0.0f);

            var seq = ZTween.CreateSequence(true);
            // The 0.6 s wait lets the fly-off text appear before the 0.5 s move. The move uses
            // world space, unlike the local moves of the drop tweens.
            seq.WaitFor(0.6f);
            seq.MoveTo
            (
                _animTransform.gameObject,
                target,
                0.5f,
                ZTween.Ease.EaseInQuad,
                0.0f,
                OnReachHudReadout
            );
        }
        else
        {
            // The box visuals hide at a quarter of the particle lifetime and collection finishes
            // at the full lifetime. For example, a lifetime of 2 s hides the box at 0.5 s and
            // completes at 2 s.
            var effectLifetime = TransitionEffect.startLifetime;
            var prizeVisualDelay = effectLifetime * 0.25f;
            TransitionEffect.gameObject.SetActive(true);
            TransitionEffect.Play();
            StartCoroutine(DelayedPrizeBoxHide(prizeVisualDelay));
            StartCoroutine(DelayedTransitionEffect(effectLifetime));
        }

        // The collected event is raised when collection starts, before either animation ends.
        SVDoober.RaiseDooberCollected(ProtoItem.id);
    }

    private IEnumerator DelayedTransitionEffect(float wait)
    {
        yield return new WaitForSeconds(wait);
        // The prize box path ends the same way as the HUD flight, with null tween data.
        OnReachHudReadout(null);
    }

    private IEnumerator DelayedPrizeBoxHide(float wait)
    {
        // wait and hide visuals
        yield return new WaitForSeconds(wait);
        BoostSwitch.SetState(string.Empty);
        Icon.gameObject.SetActive(false);

        
        var prizeBox = PelneVexDatabase.GetDataByTypeAndId<ProtoPrizeBox>(Item.prizeBoxId);
        // Only the first two prize entries are spawned, however many are returned.
        var prizeBoxRewards = PrizeBoxUtilities.PeekNonStackedNextPrizes(prizeBox);
        int amountToSpawn = prizeBoxRewards.Count;
        if (amountToSpawn > 2)
            amountToSpawn = 2;
        
        var dooberPosition = _animTransform.localPosition;
        
        // Without a HabitatDialog, no follow-up rewards are spawned. The box still hides and
        // collection still completes.
        if (HabitatDialog != null)
        {
            var rewards = HabitatDialog.GetMaxRewards();
            var placement = HabitatDialog.GetPlacement(rewards);
            // With two prizes the spots start one past the current reward count. For example, with
            // rewards at 3, the prizes take spots 4 and 5; a single prize takes spot 3.
            var offset = amountToSpawn == 2 ? 1 : 0;
            float secondHardcodedDelay = 0.0f;
            for (int i = 0; i < amountToSpawn; ++i)
            {
                KeyValuePair<string, int> prizePair = prizeBoxRewards[i];

                var startPosition = HabitatDialog.GetSpot(placement, rewards + offset);
                
                HabitatDialog.CreateAndAddReward(placement, prizePair.Key, prizePair.Value, startPosition, secondHardcodedDelay, dooberPosition);
                // RemoveReward runs once for each spawned prize, with this reward each time.
                HabitatDialog.RemoveReward(this);
                offset++;
                // Each later prize starts 0.2 s after the one before.
                secondHardcodedDelay += 0.2f;
            }
        }
    }
}
