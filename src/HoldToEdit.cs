/*
 * Turns a touch-and-hold on this object into edit mode. OnTouch starts a hold on an SVHoldEvent,
 * raising OnStartHold and showing the hold meter. CustomUpdate is registered with
 * GameUpdateBehaviour from Awake; it adds frame time while the hold is active and, at HoldSeconds,
 * ends the hold and, only in PlayState, pushes EditState and selects the entity. Release, end and
 * hover-exit gestures go through Reset, which raises OnCancelHold unless edit began. _holdActive
 * and _timer are the state shared between the touch callbacks and the update loop.
 */
using System;
using UnityEngine;

public class HoldToEdit : SVTouchBehavior, ICustomUpdate
{
  // This much "hold" time before the building goes into edit mode
  private const float HoldSeconds = 0.5f;

  // Check if we have an active hold
  private bool _holdActive = false;

  // Button time measured since last edit
  private float _timer = 0;

  // Hold meter "effect"
  public int UIOffset;
  public GameObject HoldMeterPrefab;
  private GameObject _holdMeter;
  private Animation _arrowAnim;

  // Currency sellable/moveable
  public bool SellEnabled = true;

  // Activate hold UI
  public static event Action<HoldToEdit> OnStartHold;
  public static void RaiseStartHold(HoldToEdit component)
  {
    if (OnStartHold != null)
    {
      OnStartHold(component);
    }
  }
  
  // Deactivate hold UI
  public static event Action<HoldToEdit> OnCancelHold;
  public static void RaiseCancelHold(HoldToEdit component)
  {
    if (OnCancelHold != null)
    {
      OnCancelHold(component);
    }
  }

  // Successful hold, start edit mode
  public static event Action<HoldToEdit> OnStartEdit;
  public static void RaiseStartEdit(HoldToEdit component)
  {
    if (OnStartEdit != null)
    {
      OnStartEdit(component);
    }
  }

  // Touch event callback
  public override bool OnTouch(SVGestureEvent gesture)
  {
    // Check for Visit mode or invalid touch
    if (SVGameManager.VisitMode || gesture == null)
    {
      return false;
    }
    
    if (gesture is SVHoldEvent)
    {
      RaiseStartHold(this);
      StartHoldMeter();

      _holdActive = true;
      return true;
    }
    else if ((gesture.Phase == GesturePhase.End) || ((gesture is SVFingerHoverEvent) && ((gesture as SVFingerHoverEvent).hoverPhase == HoverPhase.Exit)))
    {
      // Once a hold has run 0.2 seconds or more, an end or hover-exit gesture is absorbed and the
      // hold keeps timing toward HoldSeconds. Before that it cancels: ending at 0.1 s calls
      // Reset(false), which raises OnCancelHold.
      if ((_holdActive) && (_timer >= 0.2))
      {
        return true;
      }
      Reset(false);
    }
    else if (gesture is SVFingerUpEvent)
    {
      // Passing _holdActive means a finger-up during an active hold clears the hold without
      // raising OnCancelHold.
      Reset(_holdActive);
      return true;
    }
    
    return false;
  }

  // Pinch event callback
  private void GlobalGestureHandler(SVGestureEvent e)
  {
    if (e is SVPinchEvent)
    {
      SVTouchManager.Gesture -= GlobalGestureHandler;
      Reset(false);
    }
  }
  
  /// <summary>
  /// Does nothing unless a hold is active, so repeated calls clear the meter and raise OnCancelHold
  /// at most once per hold. startedEdit only suppresses the cancel event.
  /// </summary>
  private void Reset(bool startedEdit)
  {
    if (_holdActive)
    {
      _timer = 0;
      _holdActive = false;
      ResetHoldMeter();
      if (!startedEdit)
      {
        RaiseCancelHold(this);
      }
    }
  }

  public void Awake()
  {
    RegisterForUpdate();
  }

  public void OnDestroy()
  {
    UnregisterForUpdate();
  }

  public void RegisterForUpdate()
  {
    GameUpdateBehaviour.RegisterForUpdate(CustomUpdate);
  }

  public void UnregisterForUpdate()
  {
    GameUpdateBehaviour.UnRegisterForUpdate(CustomUpdate);
  }
  
  public void CustomUpdate()
  {
    // Updates come through GameUpdateBehaviour rather than Unity's own Update, so disabled or
    // inactive objects have to be skipped here by hand.
    if (!enabled || !gameObject.activeInHierarchy)
    {
      return;
    }
    
    if (_holdActive)
    {
      _timer += Time.deltaTime;
    
      if (_timer >= HoldSeconds)
      {
        // Reset runs before the state check, so the hold ends at HoldSeconds even outside
        // PlayState, where edit mode is then not entered.
        Reset(true);
        if (SVGameStateManager.Instance.CurrentState() is PlayState)
        {
          StartEdit();
        }
      }
    }
  }

  private void StartHoldMeter()
  {
    if (HoldMeterPrefab == null)
    {
      return;
    }

    // The meter is created on the first hold and kept; later holds replay the arrow animation and
    // re-show it through SetActive.
    if (_holdMeter == null)
    {
      _holdMeter = SVUIManager.Instance.CreateUIElement(HoldMeterPrefab);
      _holdMeter.GetComponent<SVUIFollowTarget>().Target = transform;
      _arrowAnim = _holdMeter.GetComponentInChildren<Animation>();

      PlayArrowAnimation();
    }
    else
    {
      PlayArrowAnimation();

      _holdMeter.SetActive(true);
    }
  }


  private void PlayArrowAnimation()
  {
    // Play the arrow animation faster so it fully animates in the HoldSeconds interval
    foreach (AnimationState animState in _arrowAnim)
    {
      animState.speed = 1.1f;
    }
    
    _arrowAnim.Play();
  }

  private void ResetHoldMeter()
  {
    if (HoldMeterPrefab == null)
    {
      return;
    }
      
    if (_holdMeter != null)
    {
      _holdMeter.SetActive(false);
      _arrowAnim.Stop();
    }
  }

  private void StartEdit()
  {
    // EditState is pushed before the entity is selected and before OnStartEdit is raised, so
    // listeners see the new state.
    SVGameStateManager.Instance.PushGameState(EditState.Instance);
    EntityPlacementController.Instance.SelectEntity(gameObject, SellEnabled, true, UIOffset);

    RaiseStartEdit(this);
  }
}
