/*
 * Toaster that counts a water amount up from startValue to targetValue against the water limit.
 * Awake reads the limit and hooks DeployComplete, and Start draws the starting state. OnDeploy
 * runs on deploy or from UpdateTargetValue: it tweens TweenedAmount over half a second, waits
 * postTweenDelay, then dismisses the toaster. preemptiveProgress jumps straight to the target,
 * while followupProgress and the label follow the tween.
 */
using UnityEngine;
using Legacy.Wellezo.Dravalin.ZLocalization;

[RequireComponent(typeof(SVToaster))]
public class WaterToaster : MonoBehaviour
{
    public UISlider preemptiveProgress;
    public UISlider followupProgress;
    public UILabel amountLabel;
    public float postTweenDelay = 1.0f;

    /// <summary>
    /// Setting this redraws the label and followupProgress. The bar is skipped when the limit is 0
    /// or less. Example: amount 50 with limit 200 sets the bar to 0.25.
    /// </summary>
    public int TweenedAmount
    {
        get { return _tweenedAmount; }
        set
        {
            _tweenedAmount = value;

            if (amountLabel != null)
            {
                amountLabel.text = ZLoc.T2("Dialogs", "WaterToaster_Total", new object[]{"current", _tweenedAmount, "max", _itemLimit});
            }

            if (_itemLimit > 0 && followupProgress != null)
            {
                followupProgress.value = (float)_tweenedAmount / (float)_itemLimit;
            }
        }
    }

    public int startValue;
    public int targetValue;

    /// <summary>
    /// One sequence is reused and cleared with Reset before each new tween.
    /// </summary>
    private ZTween.Sequence _tweener = ZTween.CreateSequence(true);
    private SVToaster _toaster;

    private int _itemLimit;
    private int _tweenedAmount;

    private void Awake()
    {
        _itemLimit = FarmStorageManager.GetWaterLimit();

        _toaster = GetComponent<SVToaster>();
        _toaster.DeployComplete += OnDeploy;
    }

    private void Start()
    {
        TweenedAmount = startValue;

        if (preemptiveProgress != null)
        {
            preemptiveProgress.value = (float)targetValue / (float)_itemLimit;
        }

        if (followupProgress != null)
        {
            followupProgress.value = (float)startValue / (float)_itemLimit;
        }
    }

    private void OnDestroy()
    {
        _toaster.DeployComplete -= OnDeploy;
    }

    public void UpdateTargetValue(int updatedTargetValue)
    {
        targetValue = updatedTargetValue;

        if (preemptiveProgress != null)
        {
            preemptiveProgress.value = (float)targetValue / (float)_itemLimit;
        }

        OnDeploy();
    }

    private void OnDeploy()
    {
        _tweener.Reset();

        _tweener.Custom(gameObject,
                        (float)targetValue,
                        0.5f,
                        delegate(GameObject go, object to)
                        {
                            // Each tween starts from the current TweenedAmount, so an updated
                            // target continues from the count already shown.
                            return (float)TweenedAmount;
                        },
                        delegate(GameObject go, object from, object to, ZTween.EaseFunction ease, float ratio)
                        {
                            // Unity's overloaded == treats a destroyed component as null, so
                            // frames after destruction are skipped.
                            if (this != null)
                            {
                                float fromFloat = (float)from;
                                float toFloat = (float)to;
                                // The eased value is truncated. Example: from 10 to 20 at ratio
                                // 0.55 gives 15.5, shown as 15.
                                TweenedAmount = (int)ease(fromFloat, toFloat, ratio);
                            }
                        },
                        ZTween.Ease.Linear);

        _tweener.WaitFor(postTweenDelay, OnTweenComplete);
    }

    private void OnTweenComplete(object data)
    {
        _toaster.Dismiss();
    }
}
