/*
 * Shows the player's count of one currency resource in a label. It can add "/max", switch to a
 * colour once over the cap, and hide the plus icon and its collider once the amount reaches the
 * max. It registers with the current HUD while enabled and active, and moves to the new HUD on
 * HudSwitched. SetDisplayAmount either sets the number at once or tweens it over half a second
 * with a scale pulse and FX, and FinishTween then snaps it to the exact total.
 */
using UnityEngine;
using Legacy.Wellezo.Dravalin.ZLocalization;

public class SVHudResourceDisplay : MonoBehaviour, ISVHudResourceDisplay
{
    public string ResourceName;
    
    public int Amount = 0;
    public GameObject DooberAnchor;
    public UILabel AmountLabel;
    public Color AboveInventoryMaxColor = Color.white;
    public bool ShowMax = false;
    public GameObject PlusIcon;
    public GameObject FXObject;
    public bool HideIfResourceLocked;
    public bool isNotOnHUD;

    private int FinishTweenAmount;
    private Vector3 _originalScale = Vector3.zero;
    private ZTween.Sequence FinishTweener = ZTween.CreateSequence(true);

    private SVHud svHud;
    private Collider _collider;

    /// <summary>
    /// svHud is taken from the current HUD only if both the UI manager and the HUD exist, and it
    /// has to be set before AddToHud can register. A missing item, or an unlock level above the
    /// player's level, deactivates the object, which also unregisters it through OnDisable.
    /// </summary>
    private void Start()
    {
        _collider = GetComponent<Collider>();
        
        if (SVUIManager.Instance != null 
                && SVUIManager.Instance.CurrentHud != null)
        svHud = SVUIManager.Instance.CurrentHud.GetComponent<SVHud>();
        AddToHud();
        if(HideIfResourceLocked)
        {
            var resourceItem = PelneVexDatabase.GetDataByTypeAndId<ProtoInventoryItem>(ResourceName);
            if(resourceItem == null || resourceItem.levelUnlock > SVLevelManager.Instance.Level)
            {
                gameObject.SetActive(false);
            }
        }
        TormeVexNotifications.HudSwitched += OnHudSwitched;
    }

    private void OnDestroy()
    {
        RemoveFromHud();
        TormeVexNotifications.HudSwitched -= OnHudSwitched;
    }

    /// <summary>
    /// On the first enable this runs before Start while svHud is still null, so registration
    /// happens in Start. Later enables register straight away and reload the count from the
    /// "currency" inventory.
    /// </summary>
    private void OnEnable()
    {
        AddToHud();
        SetAmount(SVPlayer.Instance.GetInventory("currency").GetCount(ResourceName));
    }

    private void OnDisable()
    {
        RemoveFromHud();
    }

    private void OnHudSwitched(SVHud oldHud, SVHud newHud)
    {
        RemoveFromHud();
        svHud = newHud;
        AddToHud();
    }

    /// <summary>
    /// Repeated calls are harmless because SVHud ignores duplicates.
    /// </summary>
    private void AddToHud()
    {
        if (enabled && gameObject.activeInHierarchy && SVUIManager.Instance != null && svHud != null)
        {
            svHud.AddHudResourceDisplay(this);
        }
    }

    private void RemoveFromHud()
    {
        if (svHud != null)
        {
            svHud.RemoveHudResourceDisplay(this);
        }
    }

    /// <summary>
    /// The setter redraws the label. showPlusAsFull becomes true once Amount is at least the
    /// inventory max, so 100 of a max of 100 hides the plus icon and disables its collider. Without
    /// a player or inventory, the plus stays shown. The colour is changed only when
    /// AboveInventoryMaxColor is not white.
    /// </summary>
    public virtual int tweenedAmount
    {
        get { return Amount; }
        set 
        {
            Amount = value;
        
            if(AmountLabel != null)
            {
                AmountLabel.text = LocaleFormatter.formatNumber(Amount, "number", false);
                
                bool showPlusAsFull = false;
                if (SVPlayer.Instance != null)
                {
                    SVInventory inventory = SVPlayer.Instance.GetInventory("currency");
                    if (inventory != null)
                    {
                        if(ShowMax)
                        {
                            AmountLabel.text = AmountLabel.text + "/" + inventory.GetMaxValue(ResourceName);
                        }
                        
                        if (AboveInventoryMaxColor != Color.white)
                        {
                            AmountLabel.color = inventory.IsAboveInventoryCap(ResourceName) ? AboveInventoryMaxColor : Color.white;
                        }
                        showPlusAsFull = (Amount >= inventory.GetMaxValue(ResourceName));
                    }
                }
                
                if(PlusIcon != null)
                {
                    PlusIcon.SetActive(!showPlusAsFull);
                    if (_collider != null)
                    {
                        _collider.enabled = !showPlusAsFull;
                    }
                }
            }
            
        }
    }
    
    
    /// <summary>
    /// Defaults to an instant update with no tween.
    /// </summary>
    public virtual void SetDisplayAmount(string resource, int totalAmount, int deltaAmount = 0)
    {
        SetDisplayAmount(resource, totalAmount, deltaAmount, true);
    }
    
    /// <summary>
    /// Any running tween is reset and the FX hidden first, so a new call supersedes the old one. An
    /// instant call, or one where the total already matches the shown value, just sets the value.
    /// </summary>
    public virtual void SetDisplayAmount(string resource, int totalAmount, int deltaAmount, bool instantTween)
    {
        FinishTweener.Reset();
        if(FXObject != null)
        {
            FXObject.SetActive(false);
        }
        if(instantTween)
        {
            SetAmount(totalAmount);
            return;
        }
        if(totalAmount != tweenedAmount)
        {
            FinishTweenAmount = totalAmount;
            // The getter takes the currently shown value as the start, and the setter truncates
            // the linear value to int. For example, tweening from 40 to 100 shows 70 at ratio 0.5.
            // The this != null check skips updates after the component is destroyed.
            FinishTweener.Custom(gameObject, (float)totalAmount, 0.5f, 
                delegate(GameObject go, object to){ return (float)tweenedAmount; }, 
                delegate(GameObject go, object from, object to, ZTween.EaseFunction ease, float ratio) 
                {
                    if(this != null)
                    {
                        float valueFrom = (float)from;
                        float valueTo = (float)to;
                        tweenedAmount = (int)ease(valueFrom, valueTo, ratio);
                    }
                }, ZTween.Ease.Linear, 0f, FinishTween, null);
        } else
        {
            SetAmount(totalAmount);
            return;
        }
        
        // Vector3.zero marks the scale as not yet captured, so the first tween records
        // DooberAnchor's resting scale and later pulses return to it.
        if(_originalScale == Vector3.zero)
        {
            _originalScale = DooberAnchor.transform.localScale;
        }
        
        // Pulses the anchor to 1.5 times its size in 0.1 seconds and back in another 0.1 seconds.
        ZTween.Sequence AmountTweenScale = ZTween.CreateSequence(true);
        Vector3 scaleTo = _originalScale * 1.5f;
        AmountTweenScale.ScaleTo(DooberAnchor, scaleTo, 0.1f, ZTween.Ease.EaseOutQuad);
        AmountTweenScale.ScaleTo(DooberAnchor, _originalScale, 0.1f, ZTween.Ease.EaseInQuad);
        
        if(FXObject != null)
        {
            FXObject.SetActive(true);
        }
    }
    
    protected virtual void SetAmount(int totalAmount)
    {
        tweenedAmount = totalAmount;
    }
    
    /// <summary>
    /// Snaps to the exact target, since int truncation during the tween can leave the label short
    /// of it.
    /// </summary>
    protected virtual void FinishTween(object data)
    {
        SetAmount(FinishTweenAmount);
    }
    
    public virtual bool DisplaysResource(string resourceName)
    {
        return (ResourceName == resourceName);
    }
    
    public GameObject GetDooberAnchor()
    {
         return DooberAnchor;
    }
    
    public bool IsNotOnHUD()
    {
        return isNotOnHUD;
    }
}
