// Stands in for the NGUI interface kit's UIInput: an input field that keeps its text. No keyboard
// opens; the value is set by code.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A text field: the value (cut to characterLimit when that is above 0), shown on its label,
/// with onChange run on every change.
/// </summary>
public class UIInput : MonoBehaviour
{
	public enum InputType
	{
		Standard,
		AutoCorrect,
		Password,
	}

	/// <summary>
	/// The input that has the selection.
	/// </summary>
	public static UIInput selection;

	public UILabel label;
	public InputType inputType = InputType.Standard;
	public int characterLimit = 0;
	public Color activeTextColor = Color.white;
	public List<EventDelegate> onChange = new List<EventDelegate>();

	[SerializeField] private string mValue = "";
	[SerializeField] private string mDefaultText = "";

	public string value
	{
		get { return mValue; }
		set
		{
			string v = value ?? "";
			if (characterLimit > 0 && v.Length > characterLimit)
			{
				v = v.Substring(0, characterLimit);
			}
			if (mValue != v)
			{
				mValue = v;
				UpdateLabel();
				EventDelegate.Execute(onChange);
			}
		}
	}

	/// <summary>
	/// Shown on the label while the value is empty.
	/// </summary>
	public string defaultText
	{
		get { return mDefaultText; }
		set
		{
			mDefaultText = value ?? "";
			UpdateLabel();
		}
	}

	public bool isSelected
	{
		get { return selection == this; }
		set
		{
			if (value)
			{
				selection = this;
			}
			else if (selection == this)
			{
				selection = null;
			}
		}
	}

	private void OnSelect(bool isSelected)
	{
		this.isSelected = isSelected;
	}

	private void UpdateLabel()
	{
		if (label != null)
		{
			if (string.IsNullOrEmpty(mValue))
			{
				label.text = mDefaultText;
			}
			else
			{
				label.text = inputType == InputType.Password ? new string('*', mValue.Length) : mValue;
			}
		}
	}
}
