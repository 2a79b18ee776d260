/*
 * Keeps an integer value that is edited through two SeafarerScrollButton arrows. CheckValue can
 * correct each requested value, CommitValue receives the result, and ValueLabel shows it
 * multiplied by the scale. Every change runs CallDelegate, whether it comes from Value, an arrow,
 * Refresh or an inventory change notification. CallDelegate also checks the values one above and
 * one below the current value to decide whether each arrow is enabled or hidden.
 */
using System;
using Legacy.Wellezo.Dravalin.ZLocalization;
using UnityEngine;

public class SeafarerScrollCell : MonoBehaviour
{
	public delegate void CheckValueDelegate(int oldValue, out int newValue);

	public string LocKey;

	public UILabel ValueLabel;

	public SeafarerScrollButton UpArrow;

	public SeafarerScrollButton DownArrow;

	public bool DisableButtons;

	public bool DontDisableUpButton;

	public CheckValueDelegate CheckValue;

	public Action<int, int> CommitValue;

	private int currentValue;

	private int scale = 1;

	public void EnableUIButtons(bool enabled)
	{
		if (UpArrow != null)
		{
			UpArrow.setEnabled(enabled);
		}
		if (DownArrow != null)
		{
			DownArrow.setEnabled(enabled);
		}
	}

	public int Scale
	{
		set
		{
			scale = value;
			UpdateLabel();
		}
	}

	private void UpdateLabel()
	{
		if (ValueLabel != null)
		{
			if (string.IsNullOrEmpty(LocKey))
			{
				// The shown amount is currentValue times scale, so a value of 3 with Scale 10
				// shows 30.
				ValueLabel.text = LocaleFormatter.formatNumber(currentValue * scale);
			}
			else
			{
				ValueLabel.text = ZLoc.T2("Dialogs", LocKey, "amount", WellezoConvert.ToStringInvariant(currentValue * scale));
			}
		}
	}

	public int Value
	{
		get
		{
			return currentValue;
		}
		set
		{
			// currentValue already holds the requested value here, so CommitValue receives it as
			// oldValue, not the value held before the set.
			currentValue = value;
			CallDelegate();
		}
	}

	private void CallDelegate()
	{
		// With no CheckValue, the value passes through unchanged and the arrows are left as they
		// are.
		int oldValue = currentValue;
		int newValue = oldValue;
		if (CheckValue != null)
		{
			CheckValue(oldValue, out newValue);
			// DontDisableUpButton leaves the up arrow alone. An arrow without a UIButton is hidden
			// instead of disabled.
			if (DisableButtons && !DontDisableUpButton && UpArrow != null)
			{
				// If CheckValue leaves newValue + 1 unchanged, the value can rise, so the up arrow
				// stays enabled; otherwise it is disabled or hidden.
				CheckValue(newValue + 1, out var valueAbove);
				UIButton upButton = UpArrow.GetComponent<UIButton>();
				if (upButton != null)
				{
					UpArrow.setEnabled(valueAbove != newValue + 1);
					UpArrow.setEnabled(valueAbove == newValue + 1);
				}
				else
				{
					UpArrow.gameObject.SetActive(valueAbove == newValue + 1);
				}
			}
			if (DisableButtons && DownArrow != null)
			{
				CheckValue(newValue - 1, out var valueBelow);
				UIButton downButton = DownArrow.GetComponent<UIButton>();
				if (downButton != null)
				{
					DownArrow.setEnabled(valueBelow != newValue - 1);
					DownArrow.setEnabled(valueBelow == newValue - 1);
				}
				else
				{
					DownArrow.gameObject.SetActive(valueBelow == newValue - 1);
				}
			}
		}
		currentValue = newValue;
		if (CommitValue != null)
		{
			CommitValue(oldValue, newValue);
		}
		UpdateLabel();
	}

	private void ResourceChangedCallback(string inventoryName, string itemName, int amount, int delta, bool updateHud = true)
	{
		CallDelegate();
	}

	public void Refresh()
	{
		CallDelegate();
	}

	private void Start()
	{
		// Both arrows must be assigned, because they are used here without a null check.
		UpArrow.OnActivateMethod = OnUpArrowActivate;
		DownArrow.OnActivateMethod = OnDownArrowActivate;
		TormeVexNotifications.ResourceChanged += ResourceChangedCallback;
		Refresh();
	}

	private void OnDestroy()
	{
		TormeVexNotifications.ResourceChanged -= ResourceChangedCallback;
	}

	private void OnUpArrowActivate(int deltaIn, out int deltaOut)
	{
		int previousValue = currentValue;
		currentValue += deltaIn;
		CallDelegate();
		// deltaOut is the change after CheckValue. For example, value 5 with step 3 and a
		// CheckValue that caps at 6 gives deltaOut 1, and a press at the cap gives 0, which keeps
		// the tap silent.
		deltaOut = currentValue - previousValue;
	}

	private void OnDownArrowActivate(int deltaIn, out int deltaOut)
	{
		int previousValue = currentValue;
		currentValue -= deltaIn;
		CallDelegate();
		deltaOut = currentValue - previousValue;
	}
}
