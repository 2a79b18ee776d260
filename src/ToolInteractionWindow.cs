/*
 * Drives a draggable tool widget that spends a resource on a target. Setup loads the resource, the
 * currency inventory and the target, then starts idle. OnPress switches to active and records the
 * drag origin. Update polls the inventory for the amount label and watches for a drag over the
 * target. Once the tool has moved far enough, DoInteraction notifies the target's
 * IToolInteractDelegate and goes inactive; releasing the press ends interaction mode and destroys
 * the window.
 */
using Legacy.Wellezo.Dravalin.ZLocalization;
using UnityEngine;

public class ToolInteractionWindow : MonoBehaviour
{
	public UISprite ResourceIcon;

	public UILabel ResourceAmount;

	public PlatformSpecificUIResize PlatformResize;

	public GameObject IdleBackground;

	public GameObject ActiveBackground;

	public GameObject ToolContainer;

	public Animation TouchInteractAnimation;

	public ParticleSystem TouchTrail;

	public Color NormalResourceColor;

	public Color NormalResourceOutlineColor;

	public Color OutOfResourceColor;

	public Color OutOfResourceOutlineColor;

	public SVUIFollowTarget FollowTarget;

	private ProtoInventoryItem _resourceType;

	private int _currentAmount;

	private SVInventory _currentInventory;

	private int _requirement;

	private ToolInteractionState _currentState;

	private bool _dragging;

	private BoxCollider _dragCollider;

	/// <summary>
	/// Original drag-collider size, saved in Setup so the idle state can restore it after the
	/// active state enlarges the collider.
	/// </summary>
	private Vector3 _pickSize;

	private Vector3 _startPosition;

	private Transform _transform;

	/// <summary>
	/// Last seen position of the drag target, so the raycast in Update runs only on frames where
	/// the tool moved.
	/// </summary>
	private Vector3 _prevPos;

	private Collider _targetCollider;

	private UIDragObject _dragObject;

	private bool _isFTUEActive;

	public bool IsActive => _currentState == ToolInteractionState.active;

	public bool IsActiveOrIdle
	{
		get
		{
			if (_currentState != ToolInteractionState.active && _currentState != ToolInteractionState.idle)
			{
				return false;
			}
			return true;
		}
	}

	/// <summary>
	/// Must run before the window is used, because SetRequirement, UpdateResource and DoInteraction
	/// read the resource type, inventory and target set here.
	/// </summary>
	public void Setup(string resourceType, int requiredAmount, Collider targetCollider = null)
	{
		_resourceType = PelneVexDatabase.GetDataByTypeAndId<ProtoInventoryItem>(resourceType);
		_requirement = requiredAmount;
		_targetCollider = targetCollider;
		_transform = base.transform;
		_dragObject = GetComponent<UIDragObject>();
		_dragCollider = GetComponent<BoxCollider>();
		if (_dragCollider != null)
		{
			_pickSize = _dragCollider.size;
		}
		// Captured once here; UpdateResource keeps the amount label hidden while this flag is set.
		_isFTUEActive = FTUEManager.IsFTUEActive();
		SwitchState(ToolInteractionState.idle);
		SVPlayer player = SVPlayer.Instance;
		_currentInventory = player.GetInventory("currency");
		if (_resourceType != null && _currentInventory != null)
		{
			if (ResourceIcon != null)
			{
				ResourceIcon.atlas = SVUIManager.Instance.GetAtlasForSpriteName(_resourceType.Icon, null);
				ResourceIcon.spriteName = _resourceType.Icon;
				ResourceIcon.MakePixelPerfect();
				ResourceIcon.transform.localScale *= 1f;
			}
			UpdateResource();
		}
		SVGameManager.VisitModeChanging += OnVisitModeChanging;
	}

	private void OnDestroy()
	{
		SVGameManager.VisitModeChanging -= OnVisitModeChanging;
	}

	private void OnVisitModeChanging(bool visit)
	{
		// Unity's overloaded equality treats a destroyed component as null, so this skips the call
		// once the object is gone.
		if (this != null)
		{
			base.gameObject.SetActive(!visit);
		}
	}

	public void SetRequirement(int requirement)
	{
		// Clamped to at least 1, e.g. 0 or -4 become 1, so after this call the amount label shows
		// unless the FTUE flag was set.
		_requirement = Mathf.Max(1, requirement);
		UpdateResource();
	}

	public void SwitchState(ToolInteractionState state)
	{
		// Calls with the current state do nothing, so visuals and the drag flag are reset only on
		// a real change.
		if (_currentState == state)
		{
			return;
		}
		_currentState = state;
		// Every transition clears the drag flag, so UpdateDrag cannot fire until a new hit on the
		// target is detected.
		_dragging = false;
		switch (_currentState)
		{
		case ToolInteractionState.inactive:
			GameHelper.ResetAnimation(base.gameObject.GetComponent<Animation>());
			GameHelper.ResetAnimation(TouchInteractAnimation);
			base.gameObject.SetActive(value: true);
			ResourceAmount.gameObject.SetActive(value: false);
			if (IdleBackground != null)
			{
				IdleBackground.SetActive(value: false);
			}
			if (ActiveBackground != null)
			{
				ActiveBackground.SetActive(value: false);
			}
			if (ToolContainer != null)
			{
				ToolContainer.SetActive(value: false);
			}
			if (TouchTrail != null)
			{
				TouchTrail.Stop();
			}
			if (FollowTarget != null)
			{
				FollowTarget.enabled = false;
			}
			break;
		case ToolInteractionState.idle:
			GameHelper.ResetAnimation(base.gameObject.GetComponent<Animation>());
			GameHelper.ResetAnimation(TouchInteractAnimation);
			base.gameObject.SetActive(value: true);
			if (_dragCollider != null)
			{
				_dragCollider.size = _pickSize;
			}
			if (IdleBackground != null)
			{
				IdleBackground.SetActive(value: true);
			}
			if (ActiveBackground != null)
			{
				ActiveBackground.SetActive(value: false);
			}
			if (ToolContainer != null)
			{
				ToolContainer.SetActive(value: true);
			}
			if (TouchTrail != null)
			{
				TouchTrail.Stop();
			}
			if (FollowTarget != null)
			{
				FollowTarget.enabled = true;
			}
			break;
		case ToolInteractionState.active:
		{
			base.gameObject.SetActive(value: true);
			if (_dragCollider != null)
			{
				// Enlarged so the press keeps hitting the collider wherever the pointer moves; the
				// idle state restores the saved size.
				_dragCollider.size = new Vector3(1000f, 1000f, 1f);
			}
			if (IdleBackground != null)
			{
				IdleBackground.SetActive(value: false);
			}
			if (ActiveBackground != null)
			{
				ActiveBackground.SetActive(value: true);
			}
			if (ToolContainer != null)
			{
				ToolContainer.SetActive(value: true);
			}
			Animation animation = base.gameObject.GetComponent<Animation>();
			if (animation != null)
			{
				animation.Play();
			}
			if (TouchInteractAnimation != null)
			{
				TouchInteractAnimation.Play();
			}
			if (TouchTrail != null)
			{
				TouchTrail.Play();
			}
			if (FollowTarget != null)
			{
				FollowTarget.enabled = false;
			}
			break;
		}
		}
	}

	private void Update()
	{
		// The label is refreshed only when the inventory count differs from the amount cached by
		// UpdateResource.
		if (ResourceAmount != null && ResourceAmount.gameObject.activeInHierarchy && _resourceType != null && _currentInventory != null && _currentAmount != _currentInventory.GetCount(_resourceType.id))
		{
			UpdateResource();
		}
		// While active and not yet dragging, a move of the drag target casts a ray from the main
		// camera through the pointer; a hit on the target collider starts the drag.
		if (_currentState == ToolInteractionState.active && _targetCollider != null && !_dragging && null != _dragObject && _prevPos != _dragObject.target.transform.position)
		{
			Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
			if (_targetCollider.Raycast(ray, out var _, float.PositiveInfinity))
			{
				_dragging = true;
			}
			_prevPos = _dragObject.target.transform.position;
		}
		UpdateDrag(0.3f);
	}

	private void UpdateDrag(float distanceThreshold)
	{
		if (_currentState == ToolInteractionState.active && !(_targetCollider == null) && _dragging)
		{
			// Fires once the tool is more than 0.3 units from where the press began (0.5 passes,
			// 0.2 does not) and the pointer's x is not below the origin's x.
			float distance = Vector3.Distance(ToolContainer.transform.position, _startPosition);
			if (distance > distanceThreshold && !(Input.mousePosition.x < _startPosition.x))
			{
				DoInteraction();
			}
		}
	}

	public void DoInteraction()
	{
		// Without an IToolInteractDelegate on the target the state stays active, so UpdateDrag
		// calls this again on later frames.
		if (_targetCollider.GetComponent(typeof(IToolInteractDelegate)) is IToolInteractDelegate toolInteractDelegate)
		{
			toolInteractDelegate.OnInteract(_resourceType.id);
			SwitchState(ToolInteractionState.inactive);
		}
	}

	private void UpdateResource()
	{
		if (null == ResourceAmount)
		{
			return;
		}
		_currentAmount = _currentInventory.GetCount(_resourceType.id);
		// A negative requirement leaves the label unchanged. Otherwise, 3 owned against 5 required
		// shows "3/5" in the out-of-resource colours, 5 or more uses the normal colours, and a
		// requirement of 0 hides the label.
		if (_requirement >= 0)
		{
			if (_currentAmount < _requirement)
			{
				ResourceAmount.color = OutOfResourceColor;
				ResourceAmount.effectColor = OutOfResourceOutlineColor;
			}
			else
			{
				ResourceAmount.color = NormalResourceColor;
				ResourceAmount.effectColor = NormalResourceOutlineColor;
			}
			ResourceAmount.text = LocaleFormatter.formatNumber(_currentAmount, "number", false) + "/" + LocaleFormatter.formatNumber(_requirement, "number", false);
			ResourceAmount.gameObject.SetActive(_requirement > 0 && !_isFTUEActive);
		}
	}

	/// <summary>
	/// Release destroys the window whether or not an interaction happened, after telling the
	/// controller to end interaction mode.
	/// </summary>
	private void OnPress(bool pressed)
	{
		if (pressed)
		{
			SwitchState(ToolInteractionState.active);
			// UpdateDrag measures the tool's travel from this position.
			_startPosition = ToolContainer.transform.position;
		}
		else
		{
			ToolInteractController.Instance.EndInteractionMode();
			Object.Destroy(base.gameObject);
		}
	}
}
