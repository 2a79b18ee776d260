using UnityEngine;
using System;

/// <summary>
/// Toast with a description and one action button; it dismisses itself after dismissTimeout
/// seconds (counted from its first frame, so a timeout set after spawning counts), and the button
/// runs the callback and dismisses it. Unless allowed over dialogs, it is dismissed at once when a
/// dialog is open.
/// </summary>
[RequireComponent(typeof(SVToaster))]
public class GenericActionToaster : MonoBehaviour
{
	public float dismissTimeout = 3f;
	public bool allowOnTopOfDialog = false;

	public Action callback;

	public UILabel descriptionLabel;
	public UILabel actionLabel;
	public UIButton actionButton;

	private SVToaster _toaster = null;

	public string Description
	{
		get { return descriptionLabel != null ? descriptionLabel.text : null; }
		set
		{
			if (descriptionLabel != null)
			{
				descriptionLabel.text = value;
			}
		}
	}

	/// <summary>
	/// The button's text; the button shows only with one.
	/// </summary>
	public string ActionText
	{
		get { return actionLabel != null ? actionLabel.text : null; }
		set
		{
			if (actionLabel != null)
			{
				actionLabel.text = value;
			}
			if (actionButton != null)
			{
				actionButton.gameObject.SetActive(!string.IsNullOrEmpty(value));
			}
		}
	}

	void Awake()
	{
		_toaster = GetComponent<SVToaster>();
	}

	void Start()
	{
		if (!allowOnTopOfDialog && SVUIManager.Instance != null && SVUIManager.Instance.AnyOpenDialogs())
		{
			_toaster.Dismiss();
			return;
		}
		SchedulerManager.Instance.Scheduler().OneTimeCallbackRelative((long)(dismissTimeout * 1000), OnDismissSecondsElapsed);
	}

	private void OnDismissSecondsElapsed()
	{
		if (this != null)
		{
			_toaster.Dismiss();
		}
	}

	private void OnActionButtonClick()
	{
		if (callback != null)
		{
			callback();
		}
		_toaster.Dismiss();
	}
}
