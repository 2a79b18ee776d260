// Stands in for the NGUI interface kit's UIToggle: a checkbox or, with a group, a radio button.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// An on/off switch. A click flips it; in a group (group != 0) switching one on switches the
/// others of the group off, and a click does not switch the active one off. The active sprite
/// shows (alpha 1) while on and hides (alpha 0) while off; onChange runs on every change.
/// </summary>
public class UIToggle : MonoBehaviour
{
	private static readonly List<UIToggle> mList = new List<UIToggle>();

	public int group = 0;
	public UIWidget activeSprite;
	public bool startsActive = false;
	public List<EventDelegate> onChange = new List<EventDelegate>();

	private bool mIsActive;
	private bool mStarted;

	public bool value
	{
		get { return mStarted ? mIsActive : startsActive; }
		set
		{
			if (!mStarted)
			{
				startsActive = value;
			}
			else if (mIsActive != value)
			{
				Set(value);
			}
		}
	}

	private void OnEnable()
	{
		if (!mList.Contains(this))
		{
			mList.Add(this);
		}
	}

	private void OnDisable()
	{
		mList.Remove(this);
	}

	private void Start()
	{
		if (!mStarted)
		{
			mStarted = true;
			mIsActive = startsActive;
			if (activeSprite != null)
			{
				activeSprite.alpha = mIsActive ? 1f : 0f;
			}
			if (mIsActive && group != 0)
			{
				SwitchOffOthers();
			}
		}
	}

	private void OnClick()
	{
		if (enabled)
		{
			Start();
			if (group != 0 && mIsActive)
			{
				return;
			}
			value = !mIsActive;
		}
	}

	private void SwitchOffOthers()
	{
		mList.RemoveAll(t => t == null);
		foreach (UIToggle other in mList.ToArray())
		{
			if (other != this && other.group == group && other.value)
			{
				other.value = false;
			}
		}
	}

	private void Set(bool state)
	{
		if (state && group != 0)
		{
			SwitchOffOthers();
		}
		mIsActive = state;
		if (activeSprite != null)
		{
			activeSprite.alpha = state ? 1f : 0f;
		}
		EventDelegate.Execute(onChange);
	}
}
