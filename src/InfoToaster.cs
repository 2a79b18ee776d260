using UnityEngine;
using System;

/// <summary>
/// Toast with a description, an item or hero icon and an optional custom text and icon; the
/// variant with a buy button runs its callback and dismisses. It dismisses itself after
/// dismissTimeout seconds, counted from its first frame.
/// </summary>
[RequireComponent(typeof(SVToaster))]
public class InfoToaster : MonoBehaviour
{
	public float dismissTimeout = 3f;

	public Action Callback;

	public UILabel descriptionLabel;
	public UILabel customLabel;
	public UILabel buyButtonLabel;
	public UISprite icon;
	public UISprite heroIcon;
	public UISprite customIcon;

	private SVToaster _toaster = null;
	private bool _isHero;
	private string _iconName;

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
	/// Shows the icon in the hero frame instead of the item frame.
	/// </summary>
	public bool IsHero
	{
		get { return _isHero; }
		set
		{
			_isHero = value;
			ShowIcon();
		}
	}

	/// <summary>
	/// The icon shown; none when empty.
	/// </summary>
	public string IconName
	{
		get { return _iconName; }
		set
		{
			_iconName = value;
			ShowIcon();
		}
	}

	/// <summary>
	/// A second line of text; hidden when empty.
	/// </summary>
	public string CustomText
	{
		get { return customLabel != null ? customLabel.text : null; }
		set
		{
			if (customLabel != null)
			{
				customLabel.text = value;
				customLabel.gameObject.SetActive(!string.IsNullOrEmpty(value));
			}
		}
	}

	/// <summary>
	/// The text of the buy button.
	/// </summary>
	public string BuyText
	{
		get { return buyButtonLabel != null ? buyButtonLabel.text : null; }
		set
		{
			if (buyButtonLabel != null)
			{
				buyButtonLabel.text = value;
			}
		}
	}

	/// <summary>
	/// Shows the named icon beside the custom text; none when empty.
	/// </summary>
	public void SetCustomIcon(string iconName)
	{
		if (customIcon == null)
		{
			return;
		}
		customIcon.gameObject.SetActive(!string.IsNullOrEmpty(iconName));
		if (!string.IsNullOrEmpty(iconName))
		{
			UIHelper.SetIcon(iconName, customIcon, true);
		}
	}

	void ShowIcon()
	{
		UISprite shown = _isHero && heroIcon != null ? heroIcon : icon;
		UISprite hidden = shown == icon ? heroIcon : icon;
		if (hidden != null)
		{
			hidden.gameObject.SetActive(false);
		}
		if (shown != null)
		{
			shown.gameObject.SetActive(!string.IsNullOrEmpty(_iconName));
			if (!string.IsNullOrEmpty(_iconName))
			{
				UIHelper.SetIcon(_iconName, shown, true);
			}
		}
	}

	void Awake()
	{
		_toaster = GetComponent<SVToaster>();
	}

	void Start()
	{
		SchedulerManager.Instance.Scheduler().OneTimeCallbackRelative((long)(dismissTimeout * 1000), OnDismissSecondsElapsed);
	}

	private void OnDismissSecondsElapsed()
	{
		if (this != null)
		{
			_toaster.Dismiss();
		}
	}

	private void OnBuyButtonClick()
	{
		if (Callback != null)
		{
			Callback();
		}
		_toaster.Dismiss();
	}
}
