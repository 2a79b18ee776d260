/*
 * Moves a plane for one wholesale orderboard. The plane lands along an enter path and idles while
 * the orderboard is unlocked and can fill orders, takes off along an exit path and hides when an
 * order is dismissed or collected, and returns on unlock or when the cooldown ends. OnBind
 * resolves the full state and runs when entities finish loading, when visit mode ends, and, while
 * visiting, when help requests change. Path runs share _currentPath with a coroutine that calls
 * the end callback only if no newer path has started. Events are subscribed in Start and removed
 * in OnDestroy.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

public class WholesaleAnimationController : UIBinderBase
{
	[BindableProperty(BindableProperty.PropertyType.Property)]
	public string _orderboardIdProperty;
	public GameObject _plane;
	public string landingSoundName;
	public float landingSoundDelay;
	public string takeoffSoundName;
	public float takeoffSoundDelay; 
	public WaypointPathControllerTrigger _enterPath;
	public WaypointPathControllerTrigger _exitPath;
	public Transform _defaultLocation;

	private string _orderboardId;
	private WholesaleOrderboard _orderboard;
	private bool _isActive;
	private WaypointPathControllerTrigger _currentPath;

	protected override void Start ()
	{
		SVEntityChunkManager.LoadAddedEntitiesCompleteLate += HandleGameDidLoad;
		SVGameManager.VisitModeChanged += HandleVisitModeChanged;
		AbstractOrderboard.Unlocked += HandleUnlocked;
		TimedOrderboard.OrderDismissedOrCollected += HandleActiveEnded;
		AbstractOrderboard.CooldownEnded += HandleCooldownEnded;
		SocialHelpManager.HelpRequestsChanged += HandleHelpRequestsChanged;
	}

	void HandleGameDidLoad ()
	{
		OnBind();
	}

	void HandleVisitModeChanged (bool visitMode)
	{
		// Leaving visit mode reevaluates the plane for the player's own orderboard.
		if(!visitMode)
		{
			OnBind();
		}
	}

	void HandleHelpRequestsChanged (string orderboardId)
	{
		// While visiting, a help change for any orderboard rebinds; the id is not checked.
		if(SVGameManager.VisitMode)
		{
			OnBind();
		}
	}

	protected override void OnBind ()
	{
		// The orderboard is looked up again on every bind. Outside visit mode, a missing or
		// non-wholesale orderboard hides the plane.
		_orderboardId = GetPropertyValue<string>(_orderboardIdProperty);
		_orderboard = OrderboardManager.Instance.GetOrderboard(_orderboardId) as WholesaleOrderboard;
		if(_orderboard != null)
		{
			_isActive = _orderboard.CanFillOrders();
		}

		if(SVGameManager.VisitMode)
		{
			bool help = false;
			bool receive = false;

			// While visiting, the plane shows only when help badging applies to the visited
			// neighbor.
			if(SocialHelpManager.Instance.IsFeatureAvailable() && SocialHelpManager.Instance.ShouldShowBadgingForPlayer(NeighborVisitManager.NeighborFriend, out receive))
			{
				help = true;
			}

			if(!help)
			{
				HidePlane();
			}
			else
			{
				// Return(true) plays no landing sound, and EndPathing is called on the enter path
				// right after it starts. Any queued animation on the plane is also cancelled and
				// stopped.
				Return(true);
				_enterPath.EndPathing();
				
				AnimationPlayer animationPlayer = _plane.GetComponent<AnimationPlayer>();
				if(null != animationPlayer)
				{
					animationPlayer.CancelQueue();
					animationPlayer.Stop(false);
				}
				
			}
		}
		else if(_orderboard != null && _orderboard.IsUnlocked && _isActive)
		{
			bool skipping = false;
			
			AnimationPlayer animationPlayer = _plane.GetComponent<AnimationPlayer>();
			if(null != animationPlayer)
			{
				animationPlayer.CancelQueue();
				animationPlayer.Stop(false);
			}
			
			// If the orderboard became available more than 60 seconds ago, the landing is skipped:
			// Return(true) plays no sound and the enter path is ended at once. Within 60 seconds,
			// the landing runs with its sound.
			if(SVTime.CurrentUnix() - _orderboard.AvailableTimestamp > 60 * 1)
			{
				skipping = true;
			}

			Return(skipping);

			if(skipping)
			{
				_enterPath.EndPathing();
			}
		}
		else
		{
			HidePlane();
		}

	}

	protected override void OnDestroy ()
	{
		base.OnDestroy ();

		SVEntityChunkManager.LoadAddedEntitiesCompleteLate -= HandleGameDidLoad;
		AbstractOrderboard.Unlocked -= HandleUnlocked;
		TimedOrderboard.OrderDismissedOrCollected -= HandleActiveEnded;
		AbstractOrderboard.CooldownEnded -= HandleCooldownEnded;
		SVGameManager.VisitModeChanged -= HandleVisitModeChanged;
		SocialHelpManager.HelpRequestsChanged -= HandleHelpRequestsChanged;
	}

	public override bool OnTouch (SVGestureEvent gesture)
	{
		// Taps on a locked orderboard are always reported as handled, but the locked dialog only
		// opens outside visit mode.
		if(gesture is SVTapEvent && !_orderboard.IsUnlocked)
		{
			if(!SVGameManager.VisitMode)
			{
				GenericLockedPanel.SpawnGenericLockedDialog (DialogManager.DIALOG_SORT_VALUES.HORSE_UNLOCK_PRIORITY, "Wholesaler", "Wholesaler_Locked_UnlockLevel", "Wholesaler_Locked_Text", GenericLockedPanel.IconType.EagleEyeEddie, false, false);
			}
			return true;
		}
		return false;
	}

	private void HandleCooldownEnded (string orderboardId)
	{
		if(orderboardId == _orderboardId)
		{
			Return();
		}
	}

	void HandleActiveEnded (string orderboardId)
	{
		if(orderboardId == _orderboardId)
		{
			Leave();
		}
	}

	void HandleUnlocked (string orderboardId)
	{
		if(orderboardId == _orderboardId)
		{
			Return();
		}
	}

	void IdlePlane()
	{
		// Reparents the plane to the default location at its local origin, where it rests after
		// landing.
		_plane.transform.parent = _defaultLocation;
		_plane.transform.localPosition = Vector3.zero;
	}

	void HidePlane()
	{
		_plane.SetActive(false);
	}

	void ShowPlane()
	{
		_plane.SetActive(true);
	}

	void Leave()
	{
		ShowPlane();
		// The plane is hidden once the exit path finishes.
		TakePath(_exitPath, HidePlane);
	}

	void Return(bool skippingAnimation = false)
	{
		ShowPlane();
		TakePath(_enterPath, IdlePlane, skippingAnimation);
	}

	void TakePath(WaypointPathControllerTrigger trigger, System.Action callback = null, bool skippingAnimation = false)
	{
		if(trigger == null)
		{
			return;
		}

		trigger.BeginPathing();

		float soundDelay = 0.0f;
		string soundName = null;

		// Sound plays only for the two known paths and not when skipping; visit mode also mutes it
		// below.
		if(trigger == _exitPath && !skippingAnimation)
		{
			soundName = takeoffSoundName;
			soundDelay = takeoffSoundDelay;
		}
		else if(trigger == _enterPath && !skippingAnimation)
		{
			soundName = landingSoundName;
			soundDelay = landingSoundDelay;
		}

		if(!string.IsNullOrEmpty(soundName) && !SVGameManager.VisitMode)
		{
			SVSoundManager.Instance.QueueSoundEvent(soundName, soundDelay, _plane, 0.0f, -1);
		}

		if(callback != null)
		{
			// Starting a new path replaces _currentPath, so an earlier coroutine then stops without
			// running its own callback.
			_currentPath = trigger;
			StartCoroutine(CallbackAfterDonePathing(callback));
		}
	}

	IEnumerator CallbackAfterDonePathing(System.Action callback)
	{
		// The path is captured at start, and a later TakePath or a finished callback changes
		// _currentPath and ends this loop early. At least one frame passes before IsPathing is
		// checked.
		WaypointPathControllerTrigger path = _currentPath;
		do
		{
			yield return null;

			if(_currentPath == null || _currentPath != path)
			yield break;
		}
		while(_currentPath.IsPathing());

		if(callback != null)
		{
			// _currentPath is cleared before the callback so that a finished path no longer counts
			// as current.
			_currentPath = null;
			callback();
		}
	}
}
