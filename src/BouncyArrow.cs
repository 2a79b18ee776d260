using UnityEngine;

/// <summary>
/// The bouncing arrow that points the player at what to tap next. One arrow is shown at a time:
/// attaching it elsewhere moves it. It sits beside its target on the side its direction says,
/// offset by the given amounts, and bounces toward the target.
/// </summary>
public class BouncyArrow : MonoBehaviour
{
	const string kPrefabPath = "Prefabs/UI/BouncyArrow";
	const float kBounceHeight = 0.03f;
	const float kBounceSpeed = 8f;

	/// <summary>
	/// The side of the target the arrow is on, pointing at it.
	/// </summary>
	public enum ArrowDirection
	{
		Up,
		Down,
		Left,
		Right
	}

	public enum ArrowStyle
	{
		Tap,
		TapXL
	}

	/// <summary>
	/// Whether the arrow turns to the other side when it would leave the screen.
	/// </summary>
	public enum ArrowFlipping
	{
		Auto,
		None
	}

	static BouncyArrow _current;

	public GameObject target;
	public ArrowDirection direction;
	public ArrowStyle style;
	public ArrowFlipping flipping;
	public Vector3 offset;
	public float rotation;
	public bool showParticles;

	/// <summary>
	/// Points the arrow at a target (an interface element or an object of the world).
	/// </summary>
	public static void AttachArrow(GameObject target, ArrowDirection direction, float xOffset = 0f, float yOffset = 0f, ArrowStyle style = ArrowStyle.Tap, float rotation = 0f, ArrowFlipping flipping = ArrowFlipping.Auto)
	{
		if (target == null)
		{
			return;
		}
		BouncyArrow arrow = Create(target);
		arrow.target = target;
		arrow.direction = direction;
		arrow.style = style;
		arrow.rotation = rotation;
		arrow.flipping = flipping;
		arrow.offset = new Vector3(xOffset, yOffset, 0f);
		arrow.Place();
	}

	/// <summary>
	/// Points the arrow at the interface element of the given name.
	/// </summary>
	public static void AttachArrowToUI(string elementName, ArrowDirection direction, float xOffset, float yOffset, ArrowStyle style)
	{
		GameObject element = GameObject.Find(elementName);
		if (element != null)
		{
			AttachArrow(element, direction, xOffset, yOffset, style);
		}
	}

	/// <summary>
	/// Points the arrow at a place of the world, held by the given object.
	/// </summary>
	public static void AttachArrowToWorld(GameObject owner, Vector3 position, ArrowDirection direction, float xOffset, float yOffset, ArrowStyle style)
	{
		if (owner == null)
		{
			return;
		}
		AttachArrow(owner, direction, xOffset, yOffset, style);
		_current.offset += position - owner.transform.position;
		_current.Place();
	}

	static BouncyArrow Create(GameObject target)
	{
		if (_current != null)
		{
			_current.transform.parent = target.transform;
			return _current;
		}
		GameObject prefab = SVAssetManager.Load<GameObject>(kPrefabPath);
		GameObject arrowObject = prefab != null ? (GameObject)Instantiate(prefab) : new GameObject("BouncyArrow");
		arrowObject.transform.parent = target.transform;
		_current = arrowObject.GetComponent<BouncyArrow>() ?? arrowObject.AddComponent<BouncyArrow>();
		return _current;
	}

	/// <summary>
	/// Takes the arrow off the target, if it points at it.
	/// </summary>
	public static void DetachArrow(GameObject target)
	{
		if (IsAttachedTo(target))
		{
			RemoveArrow();
		}
	}

	/// <summary>
	/// Takes the arrow away, wherever it is.
	/// </summary>
	public static void RemoveArrow()
	{
		if (_current != null)
		{
			Destroy(_current.gameObject);
			_current = null;
		}
	}

	public static bool IsAttached()
	{
		return _current != null && _current.target != null;
	}

	public static bool IsAttachedTo(GameObject target)
	{
		return target != null && IsAttached() && _current.target == target;
	}

	/// <summary>
	/// Adds the sparkle to the arrow on the target.
	/// </summary>
	public static void PlayParticles(GameObject target)
	{
		if (IsAttachedTo(target))
		{
			_current.showParticles = true;
		}
	}

	/// <summary>
	/// Moves the arrow on the target by the given offset.
	/// </summary>
	public static void SetOffset(GameObject target, Vector3 offset)
	{
		if (IsAttachedTo(target))
		{
			_current.offset = offset;
			_current.Place();
		}
	}

	Vector3 Side()
	{
		switch (direction)
		{
			case ArrowDirection.Up:
				return Vector3.down;
			case ArrowDirection.Down:
				return Vector3.up;
			case ArrowDirection.Left:
				return Vector3.right;
			default:
				return Vector3.left;
		}
	}

	void Place()
	{
		if (target != null)
		{
			transform.position = target.transform.position + offset + Side() * kBounceHeight;
		}
	}

	void Update()
	{
		if (target == null)
		{
			if (_current == this)
			{
				_current = null;
			}
			Destroy(gameObject);
			return;
		}
		float bounce = Mathf.Abs(Mathf.Sin(Time.time * kBounceSpeed)) * kBounceHeight;
		transform.position = target.transform.position + offset + Side() * (kBounceHeight + bounce);
	}

	void OnDestroy()
	{
		if (_current == this)
		{
			_current = null;
		}
	}
}
