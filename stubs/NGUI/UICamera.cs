// Stands in for the NGUI interface kit's UICamera: the camera that turns touches into the kit's
// events. Nothing is drawn, so nothing is found under a screen point; the host and the tests
// deliver a tap on a given object with Tap (or any event with Notify), which sends the messages
// NGUI sends to the object under a tap: OnPress(true), OnSelect(true), OnPress(false), OnClick.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Sends OnPress, OnClick, OnDrag, OnHover and OnSelect to the objects touched.
/// </summary>
public class UICamera : MonoBehaviour
{
	public delegate void VoidDelegate(GameObject go);
	public delegate void VectorDelegate(GameObject go, Vector2 delta);

	/// <summary>
	/// Called with the object of every click delivered.
	/// </summary>
	public static VoidDelegate onClick;

	/// <summary>
	/// Called with the object and the movement of every drag delivered.
	/// </summary>
	public static VectorDelegate onDrag;

	/// <summary>
	/// The camera of the event being delivered (the first interface camera until one is).
	/// </summary>
	public static Camera currentCamera;

	/// <summary>
	/// What the last event hit.
	/// </summary>
	public static RaycastHit lastHit;

	/// <summary>
	/// Gets the events that hit no interface object.
	/// </summary>
	public static GameObject fallThrough;

	/// <summary>
	/// The object under the last touch.
	/// </summary>
	public static GameObject hoveredObject;

	/// <summary>
	/// The object that has the selection (OnSelect).
	/// </summary>
	public static GameObject selectedObject;

	/// <summary>
	/// Screen position of the last touch.
	/// </summary>
	public static Vector2 lastTouchPosition = Vector2.zero;

	public bool useMouse = true;
	public bool useTouch = true;

	/// <summary>
	/// Layers whose objects get events.
	/// </summary>
	public LayerMask eventReceiverMask = -1;

	private static readonly List<UICamera> mList = new List<UICamera>();

	public Camera cachedCamera
	{
		get { return GetComponent<Camera>(); }
	}

	/// <summary>
	/// The camera of the first interface camera.
	/// </summary>
	public static Camera mainCamera
	{
		get
		{
			UICamera first = First();
			return first != null ? first.cachedCamera : null;
		}
	}

	private static UICamera First()
	{
		mList.RemoveAll(c => c == null);
		foreach (UICamera cam in mList)
		{
			if (cam.enabled && cam.gameObject.activeInHierarchy)
			{
				return cam;
			}
		}
		return null;
	}

	private void Awake()
	{
		if (!mList.Contains(this))
		{
			mList.Add(this);
		}
	}

	private void OnEnable()
	{
		if (!mList.Contains(this))
		{
			mList.Add(this);
		}
		if (currentCamera == null)
		{
			currentCamera = cachedCamera;
		}
	}

	private void OnDisable()
	{
		mList.Remove(this);
		if (currentCamera == cachedCamera)
		{
			UICamera first = First();
			currentCamera = first != null ? first.cachedCamera : null;
		}
	}

	/// <summary>
	/// The interface camera for the layer, or null: the one on an object of that layer, else
	/// the first whose eventReceiverMask holds the layer.
	/// </summary>
	public static UICamera FindCameraForLayer(int layer)
	{
		int mask = 1 << layer;
		mList.RemoveAll(c => c == null);
		foreach (UICamera cam in mList)
		{
			if (cam.gameObject.layer == layer)
			{
				return cam;
			}
		}
		foreach (UICamera cam in mList)
		{
			if ((cam.eventReceiverMask.value & mask) != 0)
			{
				return cam;
			}
		}
		return null;
	}

	/// <summary>
	/// Looks for an interface object under the screen point. Nothing is drawn, so none is there:
	/// false, with no hovered object.
	/// </summary>
	public static bool Raycast(Vector3 inPos)
	{
		lastTouchPosition = inPos;
		hoveredObject = null;
		return false;
	}

	/// <summary>
	/// Sends the message to the object (when it is active), as NGUI delivers every event.
	/// </summary>
	public static void Notify(GameObject go, string funcName, object obj)
	{
		if (go == null || !go.activeInHierarchy)
		{
			return;
		}
		if (obj == null)
		{
			go.SendMessage(funcName, SendMessageOptions.DontRequireReceiver);
		}
		else
		{
			go.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
		}
	}

	/// <summary>
	/// The object a touch on go reaches: go when it is active and its collider (if it has one) is
	/// enabled, else fallThrough. It becomes the hovered object and the last hit; the event's
	/// camera is the interface camera of its layer.
	/// </summary>
	private static GameObject Target(GameObject go)
	{
		if (go != null)
		{
			Collider col = go.GetComponent<Collider>();
			if (!go.activeInHierarchy || (col != null && !col.enabled))
			{
				go = null;
			}
		}
		if (go == null)
		{
			go = fallThrough;
		}
		hoveredObject = go;
		if (go != null)
		{
			UICamera cam = FindCameraForLayer(go.layer);
			if (cam != null)
			{
				currentCamera = cam.cachedCamera;
			}
			RaycastHit hit = new RaycastHit();
			hit.point = go.transform.position;
			hit.collider = go.GetComponent<Collider>();
			lastHit = hit;
			if (currentCamera != null)
			{
				lastTouchPosition = currentCamera.WorldToScreenPoint(hit.point);
			}
		}
		return go;
	}

	private static void Select(GameObject go)
	{
		if (selectedObject != go)
		{
			GameObject old = selectedObject;
			selectedObject = go;
			Notify(old, "OnSelect", false);
			Notify(go, "OnSelect", true);
		}
	}

	/// <summary>
	/// Delivers a tap on the object the way a touch does (to fallThrough when the object is null,
	/// inactive or has a disabled collider): OnPress(true),
	/// OnSelect(true) when the selection moves to it, OnPress(false), OnClick, then onClick.
	/// </summary>
	public static void Tap(GameObject go)
	{
		go = Target(go);
		if (go == null)
		{
			return;
		}
		Notify(go, "OnPress", true);
		Select(go);
		Notify(go, "OnPress", false);
		Notify(go, "OnClick", null);
		if (onClick != null)
		{
			onClick(go);
		}
	}

	/// <summary>
	/// Delivers a drag of the object by delta (screen units), reaching it as a tap does:
	/// OnPress(true), OnDrag(delta) and
	/// onDrag, OnPress(false).
	/// </summary>
	public static void Drag(GameObject go, Vector2 delta)
	{
		go = Target(go);
		if (go == null)
		{
			return;
		}
		Notify(go, "OnPress", true);
		Notify(go, "OnDrag", delta);
		if (onDrag != null)
		{
			onDrag(go, delta);
		}
		Notify(go, "OnPress", false);
	}

	/// <summary>
	/// Delivers a drag of the object by delta that ends over the world point where the finger is
	/// released, as NGUI's lastHit is then: OnPress(true), OnDrag(delta) and onDrag with lastHit at
	/// that point, OnPress(false).
	/// </summary>
	public static void Drag(GameObject go, Vector2 delta, Vector3 releasePoint)
	{
		go = Target(go);
		if (go == null)
		{
			return;
		}
		Notify(go, "OnPress", true);
		RaycastHit hit = lastHit;
		hit.point = releasePoint;
		lastHit = hit;
		if (currentCamera != null)
		{
			lastTouchPosition = currentCamera.WorldToScreenPoint(releasePoint);
		}
		Notify(go, "OnDrag", delta);
		if (onDrag != null)
		{
			onDrag(go, delta);
		}
		Notify(go, "OnPress", false);
	}
}
