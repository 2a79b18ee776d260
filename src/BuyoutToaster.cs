using UnityEngine;
using System;

/// <summary>
/// Toast offering to buy what is missing: one centred line or a top and a bottom line, and a buy
/// button showing the price that runs the callback and dismisses. It dismisses itself after
/// dismissTimeout seconds, counted from its first frame.
/// </summary>
[RequireComponent(typeof(SVToaster))]
public class BuyoutToaster : MonoBehaviour
{
	public float dismissTimeout = 3f;

	public Action callback;

	public UILabel topLineLabel;
	public UILabel bottomLineLabel;
	public UILabel centerLineLabel;
	public UILabel buyButtonLabel;

	private SVToaster _toaster = null;

	public string TopLine
	{
		get { return topLineLabel != null ? topLineLabel.text : null; }
		set { SetLine(topLineLabel, value); }
	}

	public string BottomLine
	{
		get { return bottomLineLabel != null ? bottomLineLabel.text : null; }
		set { SetLine(bottomLineLabel, value); }
	}

	public string CenterLine
	{
		get { return centerLineLabel != null ? centerLineLabel.text : null; }
		set { SetLine(centerLineLabel, value); }
	}

	public string BuyText
	{
		get { return buyButtonLabel != null ? buyButtonLabel.text : null; }
		set { SetLine(buyButtonLabel, value); }
	}

	static void SetLine(UILabel label, string text)
	{
		if (label != null)
		{
			label.text = text;
			label.gameObject.SetActive(!string.IsNullOrEmpty(text));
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
		if (callback != null)
		{
			callback();
		}
		_toaster.Dismiss();
	}
}
