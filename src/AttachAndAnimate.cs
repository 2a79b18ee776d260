using System;
using UnityEngine;

/// <summary>
/// Puts a copy of a prefab (loaded by path) under this object, in its place, and plays an
/// animation on it. OnAttach tells listeners about each object attached.
/// </summary>
public class AttachAndAnimate : MonoBehaviour
{
	/// <summary>
	/// The animation (an Animator state, else an Animation clip) played on the attached object;
	/// none when empty.
	/// </summary>
	public string AnimationName;

	[SerializeField]
	private string _prefabPath;

	private GameObject _attached;

	public event Action<GameObject> OnAttach;

	/// <summary>
	/// Setting a new path attaches the prefab at that path instead of the current object.
	/// </summary>
	public string PrefabPath
	{
		get { return _prefabPath; }
		set
		{
			if (value == _prefabPath && _attached != null)
			{
				return;
			}
			_prefabPath = value;
			GameObject prefab = string.IsNullOrEmpty(value) ? null : SVAssetManager.Load<GameObject>(value);
			if (prefab == null)
			{
				Detach();
				return;
			}
			Attach(prefab);
		}
	}

	public GameObject AttachedObject
	{
		get { return _attached; }
	}

	private void Start()
	{
		if (_attached == null && !string.IsNullOrEmpty(_prefabPath))
		{
			PrefabPath = _prefabPath;
		}
	}

	/// <summary>
	/// Attaches a prefab already loaded from the path.
	/// </summary>
	public void Setup(GameObject prefab, string prefabPath)
	{
		_prefabPath = prefabPath;
		Attach(prefab);
	}

	private void Attach(GameObject prefab)
	{
		Detach();
		_attached = (GameObject)Instantiate(prefab);
		Transform attachedTransform = _attached.transform;
		attachedTransform.parent = transform;
		attachedTransform.localPosition = Vector3.zero;
		attachedTransform.localRotation = Quaternion.identity;
		_attached.layer = gameObject.layer;
		Animate(AnimationName);
		if (OnAttach != null)
		{
			OnAttach(_attached);
		}
	}

	/// <summary>
	/// Plays the named animation on the attached object.
	/// </summary>
	public void Animate(string animationName)
	{
		if (_attached == null || string.IsNullOrEmpty(animationName))
		{
			return;
		}
		Animator animator = _attached.GetComponentInChildren<Animator>();
		if (animator != null)
		{
			animator.Play(animationName);
			return;
		}
		Animation animation = _attached.GetComponentInChildren<Animation>();
		if (animation != null)
		{
			animation.Play(animationName);
		}
	}

	private void Detach()
	{
		if (_attached != null)
		{
			Destroy(_attached);
			_attached = null;
		}
	}
}
