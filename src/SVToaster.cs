/*
 * Shows toaster popups one at a time, sliding or growing each one from a hidden spot next to a
 * screen anchor to the anchor, then back again. All instances share a static queue and one active
 * slot. SpawnToaster creates an inactive copy and queues it, and CycleQueue either starts
 * dismissing the active toaster or, when the slot is empty, PopQueue deploys the front of the
 * queue. Update polls the transform until it reaches the tween target, and each finished dismiss
 * destroys the toaster and pops the next one. An Immediate toaster clears the queue and forces out
 * whatever is showing.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class SVToaster : MonoBehaviour 
{

	public GameObject ContentOffset;
	/// <summary>
	/// Toasters waiting to deploy, kept inactive; index 0 is the next one to show.
	/// </summary>
	static List<SVToaster> _queuedToasters = new List<SVToaster>(0);
	/// <summary>
	/// The only toaster that is deploying, shown or dismissing; null when none is.
	/// </summary>
	static SVToaster _activeToaster = null;
	public enum SpawnType
	{
		Immediate,
		Queued
	}

	private enum State
	{
		READY,
		DEPLOY,
		IDLE,
		DISMISS
	}
	private State _state;
	public UIScreenAnchor spawnLocation = UIScreenAnchor.Top;
	public SpawnType spawnType = SpawnType.Queued;
	Vector3 _targetLocation;
	Vector3 _targetScale;
	public ZTween.Ease deployEase = ZTween.Ease.EaseOutBack;
	public float deploySeconds = 0.5f;
	public ZTween.Ease dismissEase = ZTween.Ease.EaseInBack;
	public float dismissSeconds = 0.5f;
	Vector3 _dismissLocation = Vector3.zero;
	Vector3 _onScreenLocation = Vector3.zero;
	Vector3 _dismissScale = Vector3.one;
	ZTween.Group _tweener = ZTween.CreateGroup(true);
	public event Action DeployComplete;
	public static event Action<SVToaster> GlobalDeployBegin;
	public static event Action GlobalDeployComplete;    
	public static event Action<SVToaster> GlobalDismissBegin;
	public static event Action GlobalDismissComplete;
	public event Action DismissComplete;
	UIPanel _panel;

	/// <summary>
	/// Works out the on-screen and hidden positions from spawnLocation and parks the toaster at the
	/// hidden spot and scale.
	/// </summary>
	void Initialize()
	{
		_panel = GetComponent<UIPanel>();
		if(_panel != null)
		{
			_panel.depth = 101;
		}
		
		// find on screen location
		_onScreenLocation = SVUIManager.Instance.GetWorldPositionForScreenAnchor(spawnLocation);
		
		// find bounds for object and determine out of screen direction
		Bounds b = NGUIMath.CalculateAbsoluteWidgetBounds(transform);
		
		Vector3 adjust = Vector3.zero;
		// The adjustment is the pivot's offset from an edge of the widget bounds. For Top, with
		// pivot y 0.5, bounds min y 0.3 and anchor y 1, adjust is 0.2, so the hidden position is
		// 1.2 and the bottom edge sits on the anchor. For Bottom, the top edge sits on the anchor
		// instead. For Center, the toaster stays centred and grows from a near-zero scale.
		switch(spawnLocation)
		{
		case UIScreenAnchor.Center:
			adjust.y = transform.position.y - (b.max.y + b.min.y) * 0.5f;
			_dismissScale = Vector3.one * 0.0001f;
			break;
		case UIScreenAnchor.Bottom:
			adjust.y = (transform.position.y - b.max.y);
			break;
		default: // top
			adjust.y = (transform.position.y - b.min.y);
			break;            
		}
				
		_dismissLocation = _onScreenLocation + adjust;
		transform.position = _dismissLocation;
		transform.localScale = _dismissScale;
	}

	void Start()
	{
		Initialize();
	}

	public void PerformDeploy()
	{
		gameObject.SetActive(true);

		// Runs again here because SpawnToaster changes spawnLocation after instantiation, and the
		// object was inactive until now.
		Initialize();

		_targetLocation = _onScreenLocation;
		_targetScale = Vector3.one;
		_tweener.MoveTo(gameObject, _targetLocation, deploySeconds, deployEase);
		_tweener.ScaleTo(gameObject, _targetScale, deploySeconds, deployEase);

		_state = State.DEPLOY;
		if(GlobalDeployBegin != null)
			GlobalDeployBegin(this);
	}

	void Update()
	{
		// Completion is detected by polling, not by a tween callback. Only the y of the position
		// and the y of the scale are compared, within 0.01.
		if(_state == State.DEPLOY || _state == State.DISMISS)
		{
			if(Mathf.Abs(_targetLocation.y - transform.position.y) < 0.01f  && Mathf.Abs(_targetScale.y - transform.localScale.y) < 0.01f)
			{
				if(_state == State.DEPLOY)
				{
					OnDeployComplete();
				}
				else if(_state == State.DISMISS)
				{
					OnDismissComplete();
				}
			}
		}
	}

	void OnDeployComplete()
	{
		if(_state == State.DEPLOY)
		{
			_tweener.Reset();

			if(DeployComplete != null)
				DeployComplete();

			if(GlobalDeployComplete != null)
				GlobalDeployComplete();
			
			// Set before the check below so that PerformDismiss sees IDLE and starts a real
			// dismiss.
			_state = State.IDLE;
			// if a queued toaster exists, dismiss us
			if(_queuedToasters.Count > 0 && _queuedToasters[0].spawnType == SpawnType.Immediate)
			{
				_activeToaster.PerformDismiss();
			}
		}
	}

	public void Dismiss()
	{
		DismissToaster(this);
	}

	void PerformDismiss()
	{
		if(_state != State.DISMISS)
		{
			// if we're tweening in, stop tweening in
			if(_state == State.DEPLOY)
			{
				OnDeployComplete();
			}
			
			_state = State.DISMISS;

			if(GlobalDismissBegin != null)
				GlobalDismissBegin(this);

			_targetLocation = _dismissLocation;
			_targetScale = _dismissScale;
			_tweener.MoveTo(gameObject, _targetLocation, dismissSeconds, dismissEase);
			_tweener.ScaleTo(gameObject, _targetScale, dismissSeconds, dismissEase);
		}
	}

	void OnDismissComplete()
	{
		if(_state == State.DISMISS)
		{
			_tweener.Reset();

			transform.position = _dismissLocation;
			
			if(DismissComplete != null)
				DismissComplete();

			if(GlobalDismissComplete != null)
				GlobalDismissComplete();
			
			// Destroy takes effect later in the frame, so PopQueue below still runs and fills the
			// slot.
			Destroy(gameObject);

			PopQueue();
		}
	}

	public static SVToaster ActiveToaster
	{
		get { return _activeToaster; }
	}

	public static SVToaster SpawnToaster(SVToaster prefab)
	{
		return SpawnToaster(prefab, prefab.spawnLocation, prefab.spawnType);
	}

	public static SVToaster SpawnToaster(SVToaster prefab, UIScreenAnchor spawnLocation, SpawnType spawnType)
	{
		if(prefab != null)
		{
			SVToaster newToaster = SVUIManager.Instance.CreateUIElement<SVToaster>(prefab.gameObject);
			newToaster.spawnLocation = spawnLocation;
			newToaster.spawnType = spawnType;
			newToaster.gameObject.SetActive(false);
			AddToQueue(newToaster);	
			return newToaster;
		}

		return null;
	}

	/// <summary>
	/// The active toaster is tweened out and replaced. A queued one is only removed from the queue.
	/// </summary>
	public static void DismissToaster(SVToaster toaster)
	{
		if(toaster == _activeToaster)
		{
			CycleQueue(true);
		}
		else
		{
			_queuedToasters.Remove(toaster);
		}
	}

	public static void DismissAllToasters()
	{
		// get rid of all the queued toasters
		foreach(SVToaster toaster in _queuedToasters)
		{
			toaster.gameObject.SetActive(false);
			GameObject.Destroy(toaster.gameObject);
		}
		_queuedToasters.Clear();

		CycleQueue(true);
	}

	static void AddToQueue(SVToaster toaster)
	{
		if(toaster.spawnType == SpawnType.Immediate)
		{
			// Clears the queue and starts dismissing the current toaster, so the new toaster
			// becomes the next one shown.
			DismissAllToasters();
		}

		_queuedToasters.Add(toaster);
		// Immediate forces the active toaster out. Queued only deploys when the slot is empty;
		// otherwise it waits for the current toaster to be dismissed.
		CycleQueue(toaster.spawnType == SpawnType.Immediate);
	}

	static void CycleQueue(bool force)
	{
		if(_activeToaster != null && force)
		{
			_activeToaster.PerformDismiss();
		}
		else if(_activeToaster == null)
		{
			PopQueue();
		}
	}

	static void PopQueue()
	{
		// Cleared first so the slot reads as empty when the queue has nothing left.
		_activeToaster = null;
		if(_queuedToasters.Count > 0)
		{
			// pop from the front of the queue! (think immediate)
			_activeToaster = _queuedToasters[0];
			_queuedToasters.RemoveAt(0);

			// call tween to create another menu
			_activeToaster.PerformDeploy();
		}
	}
}
