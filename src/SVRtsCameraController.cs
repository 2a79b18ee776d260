using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// The farm camera: it looks down at a focus point on the ground from a distance along a fixed
/// tilt. A drag pans the focus, a pinch zooms between the minimum and maximum distance, and focus
/// moves glide there over a time and then call back (RestorePreFocus glides back to where the camera
/// was before). While bounds are on, the focus stays within the farm's bounds. As the last gesture
/// listener of the play state it gets the gestures nothing else took.
/// </summary>
public class SVRtsCameraController : MonoBehaviour, IGestureListener
{
	public static SVRtsCameraController Instance { get; private set; }

	/// <summary>
	/// Raised when the camera's distance changed, with the new distance.
	/// </summary>
	public static event Action<float> CameraZoomed;

	public float minPerspectiveDistance = 20f;
	public float maxPerspectiveDistance = 120f;
	public float maxInteractibleDistancePhone = 90f;
	public float defaultDistance = 60f;
	public Vector3 viewDirection = new Vector3(0f, -1f, 1f);
	public float panSpeed = 0.1f;
	public float zoomSpeed = 0.1f;
	public float shakeSeconds = 0.4f;
	public float shakeAmount = 1f;
	public Vector2 boundsMin = new Vector2(-500f, -500f);
	public Vector2 boundsMax = new Vector2(500f, 500f);

	Vector3 _focus = Vector3.zero;
	float _distance;
	Coroutine _move;
	float _shakeLeft;
	bool _boundsEnabled = true;
	bool _hasPreFocus;
	Vector3 _preFocus;
	float _preDistance;

	void Awake()
	{
		Instance = this;
		_distance = Mathf.Clamp(defaultDistance, minPerspectiveDistance, maxPerspectiveDistance);
		Place();
	}

	void OnDestroy()
	{
		if (Instance == this)
		{
			Instance = null;
		}
	}

	/// <summary>
	/// The point on the ground the camera looks at, moved by the offset.
	/// </summary>
	public Vector3 GetCameraFocus(Vector3 offset = default(Vector3))
	{
		return _focus + offset;
	}

	public float GetPerspectiveDistance()
	{
		return _distance;
	}

	/// <summary>
	/// The distance that lies the given share (0 to 1) of the way from the minimum to the maximum.
	/// </summary>
	public static float GetNonNormalizedDistance(float normalizedDistance)
	{
		SVRtsCameraController camera = Instance;
		if (camera == null)
		{
			return 0f;
		}
		return Mathf.Lerp(camera.minPerspectiveDistance, camera.maxPerspectiveDistance, normalizedDistance);
	}

	/// <summary>
	/// Puts the camera at the position at once, at its distance from the focus.
	/// </summary>
	public void SetPosition(Vector3 position)
	{
		StopMove();
		_focus = position + viewDirection.normalized * _distance;
		Place();
	}

	/// <summary>
	/// Keeps the focus within the farm's bounds, or lets it go anywhere.
	/// </summary>
	public void SetBounds(bool enabled)
	{
		_boundsEnabled = enabled;
		Place();
	}

	/// <summary>
	/// Glides back to the focus and distance from before the last focus move.
	/// </summary>
	public void RestorePreFocus()
	{
		if (_hasPreFocus)
		{
			_hasPreFocus = false;
			Vector3 focus = _preFocus;
			float distance = _preDistance;
			FocusAtLocation(focus, distance, 1f, true);
			_hasPreFocus = false;
		}
	}

	public void FocusAtLocation(Vector3 position)
	{
		FocusAtLocation(position, _distance);
	}

	/// <summary>
	/// Glides the focus to the position and the distance over the given seconds (at once when not
	/// animated), then calls back.
	/// </summary>
	public void FocusAtLocation(Vector3 position, float distance, float seconds = 1f, bool animate = true, Action callback = null, bool clamp = false, bool interruptible = false)
	{
		StopMove();
		_preFocus = _focus;
		_preDistance = _distance;
		_hasPreFocus = true;
		if (clamp)
		{
			distance = Mathf.Clamp(distance, minPerspectiveDistance, maxPerspectiveDistance);
		}
		if (!animate || seconds <= 0f || !gameObject.activeInHierarchy)
		{
			_focus = position;
			SetDistance(distance);
			Place();
			if (callback != null)
			{
				callback();
			}
			return;
		}
		_move = StartCoroutine(Move(position, distance, seconds, callback));
	}

	public void FocusAtLocation(Vector3 position, float distance, Action callback, float seconds = 1f, bool animate = true)
	{
		FocusAtLocation(position, distance, seconds, animate, callback);
	}

	/// <summary>
	/// Focuses at the position with the distance kept between the minimum and the maximum.
	/// </summary>
	public void FocusAtClampedLocation(Vector3 position, float distance)
	{
		FocusAtLocation(position, distance, 1f, true, null, true);
	}

	public static void FocusCameraAt(Vector3 position)
	{
		if (Instance != null)
		{
			Instance.FocusAtLocation(position);
		}
	}

	public static void FocusCameraAt(Vector3 position, Action callback)
	{
		if (Instance != null)
		{
			Instance.FocusAtLocation(position, Instance._distance, callback);
		}
	}

	public static void FocusCameraAt(Vector3 position, float distance, Action callback, float seconds = 1f, bool animate = true)
	{
		if (Instance != null)
		{
			Instance.FocusAtLocation(position, distance, callback, seconds, animate);
		}
	}

	/// <summary>
	/// Focuses so that the position shows at the given screen position instead of the centre,
	/// gliding over the given seconds; ignoreBounds lets this glide leave the farm's bounds, which
	/// hold again once it ends.
	/// </summary>
	public static void FocusCameraAtOffset(Vector3 position, Vector2 screenPosition, float distance, Action callback, float seconds = 1f, bool ignoreBounds = false)
	{
		SVRtsCameraController camera = Instance;
		if (camera == null)
		{
			return;
		}
		Vector2 fromCentre = screenPosition - new Vector2(Screen.width * 0.5f, Screen.height * 0.5f);
		float unitsPerPixel = distance / Mathf.Max(1f, Screen.height);
		Vector3 shift = new Vector3(fromCentre.x, 0f, fromCentre.y) * unitsPerPixel;
		if (ignoreBounds && camera._boundsEnabled)
		{
			camera._boundsEnabled = false;
			Action done = callback;
			callback = delegate
			{
				camera.SetBounds(true);
				if (done != null)
				{
					done();
				}
			};
		}
		camera.FocusAtLocation(position - shift, distance, callback, seconds);
	}

	/// <summary>
	/// Moves the focus by the offset over the given seconds.
	/// </summary>
	public static void ManualMove(Vector3 offset, float seconds)
	{
		SVRtsCameraController camera = Instance;
		if (camera != null)
		{
			camera.FocusAtLocation(camera._focus + offset, camera._distance, seconds, true);
		}
	}

	/// <summary>
	/// Shakes the camera for a moment.
	/// </summary>
	public static void Shake()
	{
		if (Instance != null)
		{
			Instance._shakeLeft = Instance.shakeSeconds;
		}
	}

	IEnumerator Move(Vector3 position, float distance, float seconds, Action callback)
	{
		Vector3 startFocus = _focus;
		float startDistance = _distance;
		float elapsed = 0f;
		while (elapsed < seconds)
		{
			elapsed += Time.deltaTime;
			float t = Mathf.SmoothStep(0f, 1f, Mathf.Clamp01(elapsed / seconds));
			_focus = Vector3.Lerp(startFocus, position, t);
			SetDistance(Mathf.Lerp(startDistance, distance, t));
			Place();
			yield return null;
		}
		_move = null;
		if (callback != null)
		{
			callback();
		}
	}

	void StopMove()
	{
		if (_move != null)
		{
			StopCoroutine(_move);
			_move = null;
		}
	}

	void SetDistance(float distance)
	{
		if (!Mathf.Approximately(distance, _distance))
		{
			_distance = distance;
			if (CameraZoomed != null)
			{
				CameraZoomed(_distance);
			}
		}
	}

	void Place()
	{
		if (_boundsEnabled)
		{
			_focus.x = Mathf.Clamp(_focus.x, boundsMin.x, boundsMax.x);
			_focus.z = Mathf.Clamp(_focus.z, boundsMin.y, boundsMax.y);
		}
		Vector3 look = viewDirection.normalized;
		transform.position = _focus - look * _distance;
		transform.rotation = Quaternion.LookRotation(look);
	}

	void LateUpdate()
	{
		if (_shakeLeft > 0f)
		{
			_shakeLeft -= Time.deltaTime;
			Place();
			if (_shakeLeft > 0f)
			{
				transform.position += UnityEngine.Random.insideUnitSphere * shakeAmount;
			}
		}
	}

	public bool HandleGesture(SVGestureEvent gesture)
	{
		SVDragEvent drag = gesture as SVDragEvent;
		if (drag != null)
		{
			StopMove();
			Vector2 delta = drag.Delta * panSpeed * (_distance / Mathf.Max(1f, defaultDistance));
			_focus -= new Vector3(delta.x, 0f, delta.y);
			Place();
			return true;
		}
		SVPinchEvent pinch = gesture as SVPinchEvent;
		if (pinch != null)
		{
			StopMove();
			SetDistance(Mathf.Clamp(_distance - pinch.DistanceDelta * zoomSpeed, minPerspectiveDistance, maxPerspectiveDistance));
			Place();
			return true;
		}
		return false;
	}
}
