using UnityEngine;

/// <summary>
/// The little flight of an item from a tool window to the farm object it was dropped on: a copy
/// of the dragged sprite moves, in the interface, from the sprite to where the target shows on
/// screen, and the animation object is then destroyed.
/// </summary>
public class AnimalFeedAnim : MonoBehaviour
{
	/// <summary>
	/// Seconds the flight takes.
	/// </summary>
	public float Duration = 0.5f;

	private GameObject _flyer;
	private Vector3 _from;
	private Vector3 _to;
	private float _elapsed;

	/// <summary>
	/// Starts the flight of a copy of the sprite towards the world position.
	/// </summary>
	public void Setup(GameObject sprite, Vector3 worldTarget)
	{
		_flyer = Instantiate(sprite);
		_flyer.transform.SetParent(transform);
		_from = sprite.transform.position;
		_flyer.transform.position = _from;
		_to = _from;
		Camera worldCamera = Camera.main;
		Camera uiCamera = UICamera.mainCamera;
		if (worldCamera != null && uiCamera != null)
		{
			Vector3 screen = worldCamera.WorldToScreenPoint(worldTarget);
			_to = uiCamera.ScreenToWorldPoint(new Vector3(screen.x, screen.y, 0f));
			_to.z = _from.z;
		}
		_elapsed = 0f;
	}

	private void Update()
	{
		if (_flyer == null)
		{
			return;
		}
		_elapsed += Time.deltaTime;
		float t = Duration > 0f ? Mathf.Clamp01(_elapsed / Duration) : 1f;
		_flyer.transform.position = Vector3.Lerp(_from, _to, t);
		if (t >= 1f)
		{
			Destroy(gameObject);
		}
	}
}
