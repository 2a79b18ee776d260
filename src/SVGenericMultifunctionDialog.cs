using System;
using System.Collections.Generic;
using UnityEngine;
using Legacy.Wellezo.Dravalin.ZLocalization;

/// <summary>
/// The game's general dialog: a title, a body and one or more buttons (the first of them red in
/// the red-button variant), each running its callback; it can instead show a waiting state, a close
/// button, and be dismissed by any button or by a tap outside. Texts are given as they are or as
/// keys of the "Dialogs" package.
/// </summary>
[RequireComponent(typeof(SVDialog))]
public class SVGenericMultifunctionDialog : MonoBehaviour
{
	public const string kPrefabPath = "Prefabs/UI/GenericMultifunctionDialog";
	public const string kRedButtonPrefabPath = "Prefabs/UI/GenericMultifunctionDialogRedButton";
	const string kLocPackage = "Dialogs";

	public UILabel TitleLabel;
	public UILabel BodyLabel;
	public SVButtonCallDelegate[] Buttons;
	public GameObject CloseButton;
	public GameObject WaitingContent;
	public GameObject ReadyContent;

	/// <summary>
	/// The button the hardware back button presses; none when below zero.
	/// </summary>
	public int HardwareBackButtonIndex = -1;

	/// <summary>
	/// Runs instead when the back button is pressed while no button takes it.
	/// </summary>
	public Action HardwareBackButtonMessage;

	/// <summary>
	/// Every button also closes the dialog.
	/// </summary>
	public bool DismissOnAnyButton;

	Action[] _callbacks = new Action[0];
	Action _outOfBoundsCallback;
	string _titleKey;
	string _bodyKey;
	string[] _buttonKeys;
	Dictionary<string, object> _replacements;
	SVDialog _dialog;

	/// <summary>
	/// A tap outside the dialog closes it (set once the dialog is open, as its callers do).
	/// </summary>
	public bool DismissOnFocusOutside
	{
		get { return Dialog.DismissOnFocusOutside; }
		set
		{
			Dialog.DismissOnFocusOutside = value;
			if (value && Dialog.dialogScrim != null)
			{
				SVUIManager.Instance.AddFullScreenCollider(Dialog);
				SVUIManager.SetTapOutside(Dialog, true);
			}
		}
	}

	public bool ShowCloseButton
	{
		get { return CloseButton != null && CloseButton.activeSelf; }
		set
		{
			if (CloseButton != null)
			{
				CloseButton.SetActive(value);
			}
		}
	}

	SVDialog Dialog
	{
		get
		{
			if (_dialog == null)
			{
				_dialog = GetComponent<SVDialog>();
			}
			return _dialog;
		}
	}

	public static SVGenericMultifunctionDialog Open(string title, string body, params string[] buttons)
	{
		SVGenericMultifunctionDialog dialog = Create(kPrefabPath);
		if (dialog != null)
		{
			dialog.SetRawText(title, body, buttons);
			dialog.SwitchToReady();
		}
		return dialog;
	}

	public static SVGenericMultifunctionDialog OpenLocalized(string titleKey, string bodyKey, params string[] buttonKeys)
	{
		SVGenericMultifunctionDialog dialog = Create(kPrefabPath);
		if (dialog != null)
		{
			dialog.SetLocKeys(titleKey, bodyKey, buttonKeys);
			dialog.SwitchToReady();
		}
		return dialog;
	}

	public static SVGenericMultifunctionDialog OpenLocalizedWithRedButton(string titleKey, string bodyKey, params string[] buttonKeys)
	{
		return OpenLocalizedWithRedButton(titleKey, bodyKey, null, buttonKeys);
	}

	public static SVGenericMultifunctionDialog OpenLocalizedWithRedButton(string titleKey, string bodyKey, Dictionary<string, object> replacements, params string[] buttonKeys)
	{
		SVGenericMultifunctionDialog dialog = Create(kRedButtonPrefabPath) ?? Create(kPrefabPath);
		if (dialog != null)
		{
			dialog._replacements = replacements;
			dialog.SetLocKeys(titleKey, bodyKey, buttonKeys);
			dialog.SwitchToReady();
		}
		return dialog;
	}

	static SVGenericMultifunctionDialog Create(string prefabPath)
	{
		SVDialog prefab = SVAssetManager.Load<SVDialog>(prefabPath);
		if (prefab == null || SVUIManager.Instance == null)
		{
			return null;
		}
		GameObject opened = SVUIManager.Instance.OpenDialog(prefab);
		return opened != null ? opened.GetComponent<SVGenericMultifunctionDialog>() : null;
	}

	/// <summary>
	/// Shows the texts as they are; a button shows per text, the others hide.
	/// </summary>
	public void SetRawText(string title, string body, string[] buttons)
	{
		if (TitleLabel != null)
		{
			TitleLabel.text = title ?? string.Empty;
		}
		if (BodyLabel != null)
		{
			BodyLabel.text = body ?? string.Empty;
		}
		buttons = buttons ?? new string[0];
		if (Buttons == null)
		{
			return;
		}
		for (int i = 0; i < Buttons.Length; i++)
		{
			SVButtonCallDelegate button = Buttons[i];
			if (button == null)
			{
				continue;
			}
			button.gameObject.SetActive(i < buttons.Length);
			if (i < buttons.Length)
			{
				UILabel label = button.GetComponentInChildren<UILabel>();
				if (label != null)
				{
					label.text = buttons[i];
				}
				int index = i;
				button.OnActivateMethod = delegate(SVButtonCallDelegate dispatchingComponent) { OnButton(index); };
			}
		}
	}

	/// <summary>
	/// Shows the texts of the keys (of the "Dialogs" package), with the replacements given.
	/// </summary>
	public void SetLocKeys(string titleKey, string bodyKey, params string[] buttonKeys)
	{
		_titleKey = titleKey;
		_bodyKey = bodyKey;
		_buttonKeys = buttonKeys ?? new string[0];
		string[] buttons = new string[_buttonKeys.Length];
		for (int i = 0; i < buttons.Length; i++)
		{
			buttons[i] = Localize(_buttonKeys[i]);
		}
		SetRawText(Localize(titleKey), Localize(bodyKey), buttons);
	}

	/// <summary>
	/// Shows the texts again with these replacements.
	/// </summary>
	public void SetLocReplacements(Dictionary<string, object> replacements)
	{
		_replacements = replacements;
		if (_titleKey != null || _bodyKey != null)
		{
			SetLocKeys(_titleKey, _bodyKey, _buttonKeys);
		}
	}

	string Localize(string key)
	{
		if (string.IsNullOrEmpty(key))
		{
			return string.Empty;
		}
		List<object> args = new List<object>();
		if (_replacements != null)
		{
			foreach (KeyValuePair<string, object> pair in _replacements)
			{
				args.Add(pair.Key);
				args.Add(pair.Value);
			}
		}
		return ZLoc.T2(kLocPackage, key, args.ToArray());
	}

	/// <summary>
	/// The callbacks of the buttons, in order.
	/// </summary>
	public void SetButtonCallbacks(params Action[] callbacks)
	{
		_callbacks = callbacks ?? new Action[0];
	}

	/// <summary>
	/// Runs when a tap outside the dialog dismisses it.
	/// </summary>
	public void SetOutOfBoundsCallback(Action callback)
	{
		_outOfBoundsCallback = callback;
	}

	void OnEnable()
	{
		Dialog.DismissedOnTap += OnDismissedOnTap;
	}

	void OnDisable()
	{
		Dialog.DismissedOnTap -= OnDismissedOnTap;
	}

	void OnDismissedOnTap()
	{
		if (_outOfBoundsCallback != null)
		{
			_outOfBoundsCallback();
		}
	}

	void OnButton(int index)
	{
		bool hasCallback = index < _callbacks.Length && _callbacks[index] != null;
		if (hasCallback)
		{
			_callbacks[index]();
		}
		// A button with no callback closes the dialog (a cancel).
		if (DismissOnAnyButton || !hasCallback)
		{
			Close();
		}
	}

	/// <summary>
	/// Shows the buttons.
	/// </summary>
	public void SwitchToReady()
	{
		SetWaiting(false);
	}

	/// <summary>
	/// Shows the waiting state instead of the buttons.
	/// </summary>
	public void SwitchToWaiting()
	{
		SetWaiting(true);
	}

	void SetWaiting(bool waiting)
	{
		if (WaitingContent != null)
		{
			WaitingContent.SetActive(waiting);
		}
		if (ReadyContent != null)
		{
			ReadyContent.SetActive(!waiting);
		}
	}

	public void OnHardwareBackButtonPressed(ref BackButtonFlags flags)
	{
		if (HardwareBackButtonIndex >= 0 && Buttons != null && HardwareBackButtonIndex < Buttons.Length)
		{
			flags.CloseDialogInEngine = false;
			OnButton(HardwareBackButtonIndex);
		}
		else if (HardwareBackButtonMessage != null)
		{
			flags.BackButtonEnabled = false;
			HardwareBackButtonMessage();
		}
	}

	public void Close()
	{
		if (SVUIManager.Instance != null && this != null)
		{
			SVUIManager.Instance.CloseDialog(gameObject);
		}
	}

	public void CloseDialog()
	{
		Close();
	}
}
