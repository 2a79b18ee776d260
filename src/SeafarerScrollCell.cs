using System;
using Legacy.Wellezo.Dravalin.ZLocalization;
using UnityEngine;

/// <summary>
/// One numeric stepper cell. CheckValue clamps a proposed value, CommitValue gets the old and
/// clamped values, and the label shows the value times Scale.
/// </summary>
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
				// Example: value 3 with Scale 50 shows 150; only the label is scaled, while Value
				// stays 3.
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
			currentValue = value;
			CallDelegate();
		}
	}

	/// <summary>
	/// Each pass asks CheckValue for the clamped value, then tests one above and one below it to
	/// decide whether the arrows can still change it.
	/// </summary>
	private void CallDelegate()
	{
		int num = currentValue;
		int num2 = num;
		if (CheckValue != null)
		{
			CheckValue(num, out num2);
			if (DisableButtons && !DontDisableUpButton && UpArrow != null)
			{
				// If CheckValue leaves num2 + 1 unchanged, the value can rise, so the up arrow
				// stays enabled; otherwise it is disabled or hidden.
				CheckValue(num2 + 1, out var newValue2);
				UIButton component = UpArrow.GetComponent<UIButton>();
				if (component != null)
				{
					UpArrow.setEnabled(newValue2 != num2 + 1);
					// Only this second call takes effect, since it overwrites the first.
					UpArrow.setEnabled(newValue2 == num2 + 1);
				}
				else
				{
					UpArrow.gameObject.SetActive(newValue2 == num2 + 1);
				}
			}
			if (DisableButtons && DownArrow != null)
			{
				CheckValue(num2 - 1, out var newValue3);
				UIButton component2 = DownArrow.GetComponent<UIButton>();
				if (component2 != null)
				{
					DownArrow.setEnabled(newValue3 != num2 - 1);
					DownArrow.setEnabled(newValue3 == num2 - 1);
				}
				else
				{
					DownArrow.gameObject.SetActive(newValue3 == num2 - 1);
				}
			}
		}
		// The stored value is always the clamped one, even when no delegate is set, in which case
		// it passes through unchanged.
		currentValue = num2;
		if (CommitValue != null)
		{
			CommitValue(num, num2);
		}
		UpdateLabel();
	}

	/// <summary>
	/// Any resource change re-runs the clamp, since the limits may depend on inventory.
	/// </summary>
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
		// Start assumes both arrows are assigned; there is no null check here.
		UpArrow.OnActivateMethod = OnUpArrowActivate;
		DownArrow.OnActivateMethod = OnDownArrowActivate;
		TormeVexNotifications.ResourceChanged += ResourceChangedCallback;
		Refresh();
	}

	private void OnDestroy()
	{
		TormeVexNotifications.ResourceChanged -= ResourceChangedCallback;
	}

	/// <summary>
	/// Steps the value by deltaIn, then reports the change left after clamping so the button can
	/// decide whether to play a sound.
	/// </summary>
	private void OnUpArrowActivate(int deltaIn, out int deltaOut)
	{
		int num = currentValue;
		currentValue += deltaIn;
		CallDelegate();
		deltaOut = currentValue - num;
	}

	private void OnDownArrowActivate(int deltaIn, out int deltaOut)
	{
		int num = currentValue;
		currentValue -= deltaIn;
		CallDelegate();
		deltaOut = currentValue - num;
	}
}
