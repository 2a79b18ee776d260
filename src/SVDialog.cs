/*
 * Manages one dialog's lifetime: OpenDialog tweens it in and raises DialogOpening, and CloseDialog
 * tweens or animates it out and then has SVUIManager destroy it. Transition style, anchors, ease
 * and duration each come from this component when set, and otherwise from the SVUIManager
 * defaults. Awake caches every child UIPanel, including inactive ones, and records the lowest and
 * highest depths among them. AdjustDialogPanelDepths later uses that range to place the scrim
 * panel one depth behind the dialog.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using static ZTween;

[ExecuteInEditMode]
public class SVDialog : MonoBehaviour {
	public string dialogIdentifier = "DefaultDialog";
	public bool isModal = true;
	public bool hideBackDialogs = false;
	public bool doesFreezeUI = false;
	public bool letTouchFallThrough = false;
	/// <summary>
	/// TweenIn and TweenOut use half of hitZone, shifted by hitZoneOffset, to place the dialog past
	/// its screen anchor.
	/// </summary>
	public Vector2 hitZone = Vector2.one;
	public Vector2 hitZoneOffset = Vector2.zero;

	public bool AnimateOnOpen = false;
	public bool AnimateOnClose = false;
	public bool AnimateOnFocusOutside = false;
	public bool DismissOnFocusOutside = false;

	public UISprite ModalDimmer { get; set; }

	// Optional overrides for dialog open settings
	public bool overrideDefaultOpenTransitionSettings = false;
    public UIScreenAnchor OpenStartScreenAnchor;
    public UIScreenAnchor OpenEndScreenAnchor;
    public UITransitionStyle OpenTransitionStyle;
	public Vector3 ZoomToSize = new Vector3(1.2f, 1.2f, 1);
	public EaseType openEaseType = EaseType.EaseOutBack;
	public float openDuration = 0.5f;

	public bool overrideDefaultCloseTransitionSettings = false;
    public UIScreenAnchor CloseEndScreenAnchor;
    public UITransitionStyle CloseTransitionStyle;
	public EaseType closeEaseType = EaseType.EaseOutBack;
	public float closeDuration = 0.5f;

    [HideInInspector]
    public GameObject dialogContainer = null; // will get instantiated when the dialog is shown

    [HideInInspector]
    public GameObject dialogScrim = null; // scrim gets instantiated with dialog, this just keeps track for animation purposes if necessary

    public event System.Action DismissedOnTap;

    /// <summary>
    /// The farthest depth starts at int.MaxValue and the closest at 0, and both stay there if the
    /// dialog has no child panels.
    /// </summary>
    private int _farthestPanelDepth = int.MaxValue;
    public int FarthestPanelDepth {
        get { return _farthestPanelDepth; }
    }
    private int _closestPanelDepth = 0;
    public int ClosestPanelDepth {
        get { return _closestPanelDepth; }
    }
    public System.Action CloseDelegate { get; set; }
    public System.Action CancelDelegate { get; set; }

    private UIPanel[] _panels;

	public bool showScrim = true;

    public bool IgnoreOpen { get; set; }

	public bool dismissToastersOnClose = false;

	public static event UIDialogHandler DialogOpening;

	public static event UIDialogHandler DialogClosing;

	public delegate void UIDialogHandler (GameObject target, bool sliding);

	public static event System.Action DialogFinishOpening;

    public virtual void Awake() 
    {
        _panels = GetComponentsInChildren<UIPanel>(true);
        CalculateDepthRange();
    }

    public void CalculateDepthRange()
    {
        for(int i = 0; i < _panels.Length; i++)
        {
            // Seeding both bounds from the first panel discards values left by an earlier call;
            // for example, depths 3, 7 and 5 give a farthest depth of 3 and a closest depth of 7.
            if(i == 0 || _panels[i].depth < _farthestPanelDepth)
            {
                _farthestPanelDepth = _panels[i].depth;
            }

            if(i == 0 || _panels[i].depth > _closestPanelDepth)
            {
                _closestPanelDepth = _panels[i].depth;
            }
        }
    }

    /// <summary>
    /// Turns off the scrim's collider and every active child collider so that a closing dialog
    /// stops taking taps.
    /// </summary>
    private void DisableDialog() {
        if(dialogScrim != null) {
            Collider c = dialogScrim.GetComponent<Collider>();
            if(c != null) {
                c.enabled = false;
            }
        }

        Collider[] cols = GetComponentsInChildren<Collider>();
        foreach(Collider col in cols) {
            col.enabled = false;
        }
    }

    public void OpenDialog() {
		// Plays the "<dialogIdentifier>_In" clip if one exists, then forces a linear, zero-length
		// tween so the clip alone drives the visuals; the override flag stays set on the component
		// afterwards.
		if (AnimateOnOpen) {
			string opening = dialogIdentifier + "_In";
			Animation anim = GetComponent<Animation> ();
			if (anim != null) {
				if (anim [opening]) {
					anim.Play (opening);
				}
			}

			overrideDefaultOpenTransitionSettings = true;
			openEaseType = EaseType.Linear;
			openDuration = 0f;
		}

        // Animate In -> Do custom dialog open instead of just having it show up
		UITransitionStyle tStyle = (OpenTransitionStyle == UITransitionStyle.None) ? SVUIManager.Instance.DialogOpenTransition : OpenTransitionStyle;
		// A value of None on this dialog means the manager's default is used.
		UIScreenAnchor startAnchor = (OpenStartScreenAnchor == UIScreenAnchor.None) ? SVUIManager.Instance.DialogOpenStartScreenAnchor : OpenStartScreenAnchor;
		UIScreenAnchor endAnchor = (OpenEndScreenAnchor == UIScreenAnchor.None) ? SVUIManager.Instance.DialogOpenEndScreenAnchor : OpenEndScreenAnchor;
        TweenIn(gameObject, tStyle, startAnchor, endAnchor);

		if (DialogOpening != null) {
			// The second argument tells listeners whether the open transition is a slide.
			DialogOpening (this.gameObject, tStyle == UITransitionStyle.Slide);
		}

        // dismiss on dialog open
        SVTooltip.DismissAllTooltips();
    }

    public void CloseDialog(bool isCancel = false, bool immediately = false, bool showNextDialog = true) {
        // Removal from the manager runs on every call, including repeated ones; only the steps
        // below are limited to the first call.
        SVUIManager.Instance.RemoveDialog(this, isCancel, showNextDialog);

		if(dismissToastersOnClose) {
			SVToaster.DismissAllToasters();
		}

        // dismiss on dialog close
        SVTooltip.DismissAllTooltips();

        // _isClosing limits the disable, notify and destroy sequence to a single run.
        if( !_isClosing ) {
            _isClosing = true;
            DisableDialog();
            
            // DontRequireReceiver lets this call go through even when no component implements
            // OnDialogClosing.
            gameObject.SendMessage("OnDialogClosing", SendMessageOptions.DontRequireReceiver);

			if (DialogClosing != null) {
				UITransitionStyle tStyle = (CloseTransitionStyle == UITransitionStyle.None) ? SVUIManager.Instance.DialogCloseTransition : CloseTransitionStyle;
				DialogClosing (this.gameObject, tStyle == UITransitionStyle.Slide);
			}
            
            // Each of the three branches ends in DestroyDialog: at once, after the "_Out" clip, or
            // when the TweenOut sequence completes.
            if(immediately) {
                SVUIManager.Instance.DestroyDialog(this);
            } else if(AnimateOnClose) {
                // The coroutine runs on the manager rather than on this dialog.
                SVUIManager.Instance.StartCoroutine( AnimateClose( isCancel ) );
            } else {
				UIScreenAnchor endAnchor = (CloseEndScreenAnchor == UIScreenAnchor.None) ? SVUIManager.Instance.DialogCloseEndScreenAnchor : CloseEndScreenAnchor;
				UITransitionStyle tStyle = (CloseTransitionStyle == UITransitionStyle.None) ? SVUIManager.Instance.DialogCloseTransition : CloseTransitionStyle;

                TweenOut(gameObject, tStyle, endAnchor, (object data) => {
                    // destroy dialog
                    SVUIManager.Instance.DestroyDialog( this );
                });
            }
        }
    }

    /// <summary>
    /// Waits for the clip's length before destroying the dialog, or destroys it at once when no
    /// "_Out" clip exists.
    /// </summary>
    private IEnumerator AnimateClose(bool isCancel) {
        string closing = dialogIdentifier + "_Out";
        Animation anim = this.GetComponent<Animation>();
        
        if(anim != null && anim[closing] != null) {
            AnimationState s = anim[closing];
            anim.Play(closing);

            yield return new WaitForSeconds(s.length);
        }
        
        SVUIManager.Instance.DestroyDialog(this);
    }

    /// <summary>
    /// Set by CloseDialog and never cleared in this class.
    /// </summary>
    bool _isClosing = false;

    #region ZTween Animations
    /// <summary>
    /// Zooms in without moving, because both anchors are None.
    /// </summary>
    public static Sequence TweenIn(GameObject target) {
        return TweenIn(target, UITransitionStyle.Zoom, UIScreenAnchor.None, UIScreenAnchor.None);
    }

	private static Sequence TweenIn(GameObject target, UITransitionStyle transitionStyle, UIScreenAnchor startAnchor, UIScreenAnchor endAnchor) {
		SVDialog dialogComponent = target.GetComponent<SVDialog>();

		// Uses the manager's open ease and duration unless this dialog sets
		// overrideDefaultOpenTransitionSettings.
		Ease easeType = SVUIManager.Instance.DialogOpenEase.Convert();
		float duration = SVUIManager.Instance.DialogOpenDuration;
		if(dialogComponent != null && dialogComponent.overrideDefaultOpenTransitionSettings) {
			easeType = dialogComponent.openEaseType.Convert();
			duration = dialogComponent.openDuration;
		}

		Sequence animation = ZTween.CreateSequence();
		Group g = animation.AddGroup();

		// Adjust starting position if necessary
		if(startAnchor != UIScreenAnchor.None) {
			// Moves the start half a hitZone beyond the anchor; with hitZone (4,2) and offset
			// (0,0.5), Top gives y = 1 + 0.5 = 1.5 and Right gives x = 2 - 0 = 2.
			Vector3 screenControl = Vector3.zero;
			if(dialogComponent != null) {
				Vector3 dialogSize = dialogComponent.hitZone;
				Vector3 dialogOffset = dialogComponent.hitZoneOffset;
				switch(startAnchor) {
				case UIScreenAnchor.Top:
					screenControl.y = dialogSize.y * 0.5f + dialogOffset.y;
					break;
				case UIScreenAnchor.Right:
					screenControl.x = dialogSize.x * 0.5f - dialogOffset.x;
					break;
				case UIScreenAnchor.Bottom:
					screenControl.y = -dialogSize.y * 0.5f - dialogOffset.y;
					break;
				case UIScreenAnchor.Left:
					screenControl.x = -dialogSize.x * 0.5f - dialogOffset.x;
					break;
				}
			}

			Vector3 pos = SVUIManager.Instance.GetWorldPositionForScreenAnchor(startAnchor, screenControl);
			// Keeps the dialog's own depth so only x and y jump to the anchor.
			pos.z = target.transform.position.z;

			target.transform.position = pos;
		}

		// Use a slide from somewhere to the dialog's end position
		if(endAnchor != UIScreenAnchor.None) {
			// This position is where the move ends; it is converted into the parent's space for
			// LocalMoveTo.
			Vector3 startingPos = SVUIManager.Instance.GetWorldPositionForScreenAnchor(endAnchor);
			// Get the local position of this item in its parent (as the localPositon setting needs to be in terms of the dialog's parent)
			startingPos = target.transform.parent.InverseTransformPoint(startingPos);

			startingPos.z = target.transform.localPosition.z;
			
			g.LocalMoveTo(target, startingPos, duration, easeType);
		}

		Vector3 endSize = Vector3.one;
		// For a zoom, a dialog whose openEaseType is EaseOutBounce grows from 1 to ZoomToSize,
		// which defaults to 1.2. Any other ease starts at 0.8 and grows to 1. The check reads
		// openEaseType even when the override is off.
		if(dialogComponent != null && transitionStyle == UITransitionStyle.Zoom) {
			if(dialogComponent.openEaseType == EaseType.EaseOutBounce) {
				target.transform.localScale = Vector3.one;
				endSize = dialogComponent.ZoomToSize;
			} else {
				target.transform.localScale = new Vector3(0.8f, 0.8f, 1);
			}
		}

		// The scale tween is always added; for styles other than Zoom it tweens toward 1 from
		// whatever scale the dialog already has.
		g.ScaleTo(target, endSize, duration, easeType);

		// The zero-length wait queued after the group fires DialogFinishOpening.
		animation.WaitFor(0, OnTweenInComplete);

		return animation;
    }

	private static void OnTweenInComplete(object param) {
		if (DialogFinishOpening != null) {
			DialogFinishOpening ();
		}
	}

	/// <summary>
	/// Mirrors TweenIn for closing; onComplete is run by a zero-length wait queued after the move
	/// and scale group.
	/// </summary>
	private static Sequence TweenOut(GameObject target, UITransitionStyle transitionStyle, UIScreenAnchor endAnchor, OnTweenEnd onComplete) {
		SVDialog dialogComponent = target.GetComponent<SVDialog>();

		Ease easeType = SVUIManager.Instance.DialogCloseEase.Convert();
		float duration = SVUIManager.Instance.DialogCloseDuration;
		if(dialogComponent != null && dialogComponent.overrideDefaultCloseTransitionSettings) {
			easeType = dialogComponent.closeEaseType.Convert();
			duration = dialogComponent.closeDuration;
		}

		Sequence animation = ZTween.CreateSequence();
		Group g = animation.AddGroup();

		// Slide the dialog out towards the end anchor
		if(endAnchor != UIScreenAnchor.None) {
			Vector3 screenControl = Vector3.zero;
			if(dialogComponent != null) {
				Vector3 dialogSize = dialogComponent.hitZone;
				Vector3 dialogOffset = dialogComponent.hitZoneOffset;
				switch(endAnchor) {
				case UIScreenAnchor.Top:
					screenControl.y = dialogSize.y * 0.5f + dialogOffset.y;
					break;
				case UIScreenAnchor.Right:
					screenControl.x = dialogSize.x * 0.5f - dialogOffset.x;
					break;
				case UIScreenAnchor.Bottom:
					screenControl.y = -dialogSize.y * 0.5f - dialogOffset.y;
					break;
				case UIScreenAnchor.Left:
					screenControl.x = -dialogSize.x * 0.5f - dialogOffset.x;
					break;
				}
			}

			Vector3 endPosition = SVUIManager.Instance.GetWorldPositionForScreenAnchor(endAnchor, screenControl);
			endPosition = target.transform.parent.InverseTransformPoint(endPosition);
			endPosition.z = target.transform.localPosition.z;
			
			g.LocalMoveTo(target, endPosition, duration, easeType);
		} else {
			// Without an end anchor, a move to the current position still gives the group a tween
			// of the full duration when no scale tween is added.
			g.LocalMoveTo(target, target.transform.localPosition, duration, easeType);
		}

		if(transitionStyle == UITransitionStyle.Zoom) {
			// A zoom close shrinks the dialog to 0.01 in every axis.
			g.ScaleTo(target, new Vector3(0.01f, 0.01f, 0.01f), duration, easeType);
		}

		animation.WaitFor(0, onComplete);

		return animation;
	}
    #endregion

	/// <summary>
	/// SVDismissDialogOnTap calls this just before it closes the dialog.
	/// </summary>
	public void OnDismissOnTap() {
		if (DismissedOnTap != null) {
			DismissedOnTap ();
		}
	}

    // Will adjust down all panel depths by a set value (to account for new widget depths in the code)
    public void AdjustDialogPanelDepths(int offsetValue) {
        _panels = GetComponentsInChildren<UIPanel>(true); // re-initialize _panels in case there are new ones we need to adjust
        if(_panels != null) { // safety check
            for(int i = 0; i < _panels.Length; i++) {
                // Shifts every panel, including inactive ones; depths 3 and 7 with an offset of 10
                // become 13 and 17, so the recomputed range is 13 to 17 and the scrim goes to 12.
                _panels[i].depth += offsetValue;
            }

            //After panels depths are adjusted, recalculate the depth range
            CalculateDepthRange();

            UIPanel scrimPanel = dialogScrim.GetComponent<UIPanel>();
            if(scrimPanel != null) {
                // Puts the scrim one depth behind the farthest panel and 750 units further along z
                // than the dialog's local z.
                scrimPanel.depth = FarthestPanelDepth - 1;
                scrimPanel.transform.localPosition = new Vector3(scrimPanel.transform.localPosition.x, scrimPanel.transform.localPosition.y,
                                                                    transform.localPosition.z + 750);
            }
        }
    }

    public void AdjustAddedWidgetPanelDepthsToFront(GameObject widget) {
        UIPanel[] newPanels = widget.GetComponentsInChildren<UIPanel>(true);
        if(newPanels != null) { // safety check
            for(int i = 0; i < newPanels.Length; i++) {
                // Lifts the widget's panels by the dialog's closest depth, so a closest depth of
                // 17 turns depths 0 and 1 into 17 and 18; the stored range is not recomputed here.
                newPanels[i].depth += ClosestPanelDepth;
            }
        }
    }

    protected virtual void OnDestroy() {
        // Runs on every destruction of a dialog, whichever close path led to it.
        SVPlugin.AttemptToFreeMemory();
    }
}
