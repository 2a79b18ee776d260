/*
 * Confirmation dialog whose texts and button callbacks are set by the caller; Awake caches the
 * SVDialog that the cancel setup needs.
 */
using UnityEngine;
using System;

public class SpendConfirmDialog : MonoBehaviour {

	public UILabel Title;
	public UILabel Body;
	public UILabel ButtonLabel;
	public SVButtonCallDelegate ConfirmButton;
	public SVButtonCallDelegate CloseButton;

	SVDialog _dialog;

	void Awake()
	{
		_dialog = GetComponent<SVDialog>();
	}
	
	public void Setup(string title, string body, string buttonText)
	{
		if (Title != null)
		{
			Title.text = title;
		}
		if (Body != null)
		{
			Body.text = body;
		}
		if (ButtonLabel != null)
		{
			ButtonLabel.text = buttonText;
		}
	}

	public void SetConfirmCallback(Action callback)
	{
		ConfirmButton.OnActivateMethod = (d => callback());
	}

	public void SetCancelCallback(Action callback)
	{
		// A cancel callback also runs when the dialog is dismissed by a tap outside; passing null
		// turns outside dismissal off.
		if (callback != null)
		{
			CloseButton.OnActivateMethod = (d => callback());
			_dialog.DismissOnFocusOutside = true;
			_dialog.DismissedOnTap += callback;
		}
		else
		{
			_dialog.DismissOnFocusOutside = false;
		}
	}
}
