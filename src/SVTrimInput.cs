/*
 * Tidies the whitespace in a UIInput on every change and enables SubmitButton only while the text
 * passes IsValid.
 */
using UnityEngine;
using System.Text.RegularExpressions;

[RequireComponent(typeof(UIInput))]
public class SVTrimInput : MonoBehaviour
{
	UIInput inputField;
	public UIButton SubmitButton;
	public int MinimumLength = 1;
	/// <summary>
	/// Matches leading whitespace, trailing whitespace, or two whitespace characters in a row.
	/// </summary>
	Regex invalidRegex = new Regex(@"^\s|\s\s|\s$");
	Regex fixRegex = new Regex(@"\s\s+");

	public void Awake()
	{
		// The null check stops the change handler being registered twice.
		if(inputField == null)
		{
			inputField = GetComponent<UIInput>();
			if(inputField != null)
			{
				EventDelegate.Add(inputField.onChange, OnInputChange);
			}
		}
	}

	public void OnDestroy()
	{
		if(inputField != null)
		{
			EventDelegate.Remove(inputField.onChange, OnInputChange);
		}
	}

	void OnInputChange()
	{
		TryFix();
		if(SubmitButton != null)
			SubmitButton.isEnabled = IsValid();
	}

	public void TryFix()
	{
		var str = inputField.value;
		
		if (!string.IsNullOrEmpty(str))
		{
			// Runs of whitespace become one space, and leading whitespace is trimmed. Trailing
			// whitespace stays, so "  ab  c " becomes "ab c ", which IsValid still rejects until
			// another character follows.
			str = fixRegex.Replace(str, " ").TrimStart(new char[0]);
			if (inputField.value != str)
				inputField.value = str;
		}
	}

	public bool IsValid()
	{
		var str = inputField.value;
		// A characterLimit of zero or less means there is no upper length bound.
		return str.Length >= MinimumLength && (inputField.characterLimit <= 0 || str.Length <= inputField.characterLimit) && !invalidRegex.IsMatch(str);
	}
}
