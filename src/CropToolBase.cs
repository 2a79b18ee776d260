using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A tool in a tool window's cell (a seed, a harvest sickle, a mill recipe, a treat, a clearing
/// part). Pressing it lifts a copy of its sprite that follows the finger; each map object the
/// finger passes over (within HitRadius pixels of where the object shows on screen) is handed to
/// the tool once per drag, until the tool asks to stop. Releasing drops the copy.
/// </summary>
public abstract class CropToolBase : MonoBehaviour
{
	/// <summary>
	/// The last crop plot a seed tool planted; the seed controller taps it when the window closes.
	/// </summary>
	public static GenericCropStage lastPlanted;

	public delegate void DragAnyHandler(CropToolBase tool, bool started);

	/// <summary>
	/// Any tool's drag started or ended.
	/// </summary>
	public static event DragAnyHandler OnDragAnyEvent;

	public delegate void DragHandler(bool started);

	/// <summary>
	/// This tool's drag started or ended.
	/// </summary>
	public event DragHandler OnDragEvent;

	/// <summary>
	/// The tool's sprite, copied to follow the finger.
	/// </summary>
	public UISprite ModelSprite;

	/// <summary>
	/// The count shown under the tool.
	/// </summary>
	public GameObject CropCount;

	/// <summary>
	/// The arrow that hints to drag the tool onto the target.
	/// </summary>
	public GameObject Arrow;

	/// <summary>
	/// How near, in screen pixels, the finger must pass to a map object's position.
	/// </summary>
	public float HitRadius = 60f;

	/// <summary>
	/// A locked tool cannot be dragged.
	/// </summary>
	[NonSerialized]
	public bool locked;

	/// <summary>
	/// Set by a tool when its interaction should end the drag.
	/// </summary>
	protected bool shouldInterruptDrag;

	protected GameObject _modelContainer;

	private Transform _parent;
	private HashSet<GameObject> _mapObjects;
	private GameObject _scrollTarget;
	private readonly HashSet<GameObject> _interacted = new HashSet<GameObject>();
	private bool _dragging;

	/// <summary>
	/// The copy that follows the finger while dragging.
	/// </summary>
	public GameObject ModelContainer
	{
		get { return _modelContainer; }
	}

	/// <summary>
	/// A drag on the cell that does not lift the tool (a locked tool) scrolls this instead.
	/// </summary>
	public void SetScrollTarget(GameObject scrollTarget)
	{
		_scrollTarget = scrollTarget;
	}

	/// <summary>
	/// The copy is made under parent; the map objects are the objects the tool works on; the
	/// arrow points at the target unless hidden.
	/// </summary>
	protected void _Setup(Transform parent, HashSet<GameObject> mapObjects, GameObject targetObject, bool forceHideArrow)
	{
		_parent = parent;
		_mapObjects = mapObjects;
		if (Arrow != null)
		{
			Arrow.SetActive(!forceHideArrow && targetObject != null);
		}
	}

	/// <summary>
	/// The tool works on one map object the finger passed over.
	/// </summary>
	protected abstract void OnEntityInteraction(IToolInteractDelegate interactDelegate, GameObject targetObject);

	private void OnPress(bool pressed)
	{
		if (pressed)
		{
			if (!locked)
			{
				BeginDrag();
			}
		}
		else if (_dragging)
		{
			EndDrag();
		}
	}

	private void OnDrag(Vector2 delta)
	{
		if (!_dragging)
		{
			if (_scrollTarget != null)
			{
				_scrollTarget.SendMessage("OnDrag", delta, SendMessageOptions.DontRequireReceiver);
			}
			return;
		}
		Vector2 touch = UICamera.lastTouchPosition;
		if (_modelContainer != null && UICamera.mainCamera != null)
		{
			Vector3 position = UICamera.mainCamera.ScreenToWorldPoint(new Vector3(touch.x, touch.y, 0f));
			position.z = _modelContainer.transform.position.z;
			_modelContainer.transform.position = position;
		}
		InteractAt(touch);
	}

	private void BeginDrag()
	{
		_dragging = true;
		shouldInterruptDrag = false;
		_interacted.Clear();
		if (ModelSprite != null)
		{
			_modelContainer = Instantiate(ModelSprite.gameObject);
			_modelContainer.transform.SetParent(_parent != null ? _parent : transform.parent);
			_modelContainer.transform.position = ModelSprite.transform.position;
		}
		if (Arrow != null)
		{
			Arrow.SetActive(false);
		}
		RaiseDrag(true);
	}

	private void EndDrag()
	{
		_dragging = false;
		if (_modelContainer != null)
		{
			Destroy(_modelContainer);
			_modelContainer = null;
		}
		RaiseDrag(false);
	}

	private void RaiseDrag(bool started)
	{
		if (OnDragEvent != null)
		{
			OnDragEvent(started);
		}
		if (OnDragAnyEvent != null)
		{
			OnDragAnyEvent(this, started);
		}
	}

	/// <summary>
	/// Hands each map object showing near the screen position to the tool, once per drag.
	/// </summary>
	private void InteractAt(Vector2 screenPosition)
	{
		Camera worldCamera = Camera.main;
		if (_mapObjects == null || worldCamera == null)
		{
			return;
		}
		foreach (GameObject mapObject in new List<GameObject>(_mapObjects))
		{
			if (mapObject == null || _interacted.Contains(mapObject))
			{
				continue;
			}
			Vector3 onScreen = worldCamera.WorldToScreenPoint(mapObject.transform.position);
			if ((new Vector2(onScreen.x, onScreen.y) - screenPosition).magnitude > HitRadius)
			{
				continue;
			}
			IToolInteractDelegate interactDelegate = mapObject.GetComponent(typeof(IToolInteractDelegate)) as IToolInteractDelegate;
			if (interactDelegate == null)
			{
				interactDelegate = mapObject.GetComponentInChildren(typeof(IToolInteractDelegate)) as IToolInteractDelegate;
			}
			if (interactDelegate == null)
			{
				continue;
			}
			_interacted.Add(mapObject);
			OnEntityInteraction(interactDelegate, mapObject);
			if (shouldInterruptDrag)
			{
				EndDrag();
				return;
			}
		}
	}
}
