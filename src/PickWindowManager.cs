using System;
using UnityEngine;

/// <summary>
/// Opens the pick window: a small window over an object of the world (its choices are the content
/// given), one at a time. A tap anywhere else closes it. As a gesture listener of the play state it
/// sees taps before the world does.
/// </summary>
public sealed class PickWindowManager : MonoBehaviour, IGestureListener
{
	public static PickWindowManager Instance { get; private set; }

	/// <summary>
	/// The frame the content is put in.
	/// </summary>
	public GameObject pickWindowPrefab;

	/// <summary>
	/// The content of the window that introduces an object the first time it is tapped.
	/// </summary>
	public GameObject firstTimePickWindowPrefab;

	PickWindow _current;

	/// <summary>
	/// The open window's interface element, or null.
	/// </summary>
	public GameObject pickUIElement
	{
		get { return _current != null ? _current.gameObject : null; }
	}

	void Awake()
	{
		Instance = this;
	}

	void OnDestroy()
	{
		if (Instance == this)
		{
			Instance = null;
		}
	}

	public PickWindow currentWindow()
	{
		return _current;
	}

	public bool IsPickWindowOpen()
	{
		return _current != null;
	}

	/// <summary>
	/// Opens a window holding the content over the anchor, raised by the offset; an open window
	/// closes first.
	/// </summary>
	public PickWindow Create(GameObject content, Transform anchor, float yOffset)
	{
		ShutdownPickWindow();
		if (content == null || anchor == null || SVUIManager.Instance == null)
		{
			return null;
		}
		GameObject window = SVUIManager.Instance.CreateUIElement(pickWindowPrefab);
		window.name = "PickWindow";
		_current = window.GetComponent<PickWindow>() ?? window.AddComponent<PickWindow>();
		content.transform.parent = window.transform;
		content.transform.localPosition = Vector3.zero;
		SVUIFollowTarget follow = window.GetComponent<SVUIFollowTarget>() ?? window.AddComponent<SVUIFollowTarget>();
		follow.UIOffsetY = yOffset;
		follow.Target = anchor;
		return _current;
	}

	/// <summary>
	/// Opens the window that introduces an object; its button sets the flag and runs the callback.
	/// </summary>
	public void CreateFirstTimePickWindow(Transform anchor, string name, string description, string flagName, Action callback)
	{
		if (SVUIManager.Instance == null)
		{
			return;
		}
		GameObject content = SVUIManager.Instance.CreateUIElement(firstTimePickWindowPrefab);
		FirstTimeIntroDialog dialog = content.GetComponent<FirstTimeIntroDialog>();
		if (dialog != null)
		{
			dialog.Setup(name, description, string.Empty, flagName, callback);
		}
		if (Create(content, anchor, 0f) == null)
		{
			Destroy(content);
		}
	}

	/// <summary>
	/// Closes the open window, if any.
	/// </summary>
	public void ShutdownPickWindow()
	{
		if (_current != null)
		{
			Destroy(_current.gameObject);
			_current = null;
		}
	}

	/// <summary>
	/// A tap outside the open window closes it and is used up.
	/// </summary>
	public bool HandleGesture(SVGestureEvent gesture)
	{
		if (_current == null || !(gesture is SVTapEvent))
		{
			return false;
		}
		GameObject touched = UICamera.hoveredObject;
		if (touched != null && touched.transform.IsChildOf(_current.transform))
		{
			return false;
		}
		ShutdownPickWindow();
		return true;
	}
}
