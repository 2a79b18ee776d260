/*
 * Opens a one-button message dialog through SVUIManager and wires up its button. Open loads the
 * prefab, asks the manager to open it and fills the labels, while OpenLocalized first looks each
 * text up in the "Dialogs" package. Pressing the button marks it as pressed, runs the button
 * callback and closes the dialog. OnDialogClosing then runs the close callback only when the
 * button was not pressed.
 */
using System;
using UnityEngine;
using Legacy.Wellezo.Dravalin.ZLocalization;

/// <summary>
/// The simple message dialog: a title, a message and one button. The button runs its callback
/// and closes the dialog; closing it any other way runs the close callback. Texts are given as they
/// are or as keys of the "Dialogs" package.
/// </summary>
[RequireComponent(typeof(SVDialog))]
public class SVGenericDialog : MonoBehaviour
{
	public const string kPrefabPath = "Prefabs/UI/GenericDialog";
	const string kLocPackage = "Dialogs";

	public UILabel TitleLabel;
	public UILabel MessageLabel;
	public SVButtonCallDelegate Button;

	Action _buttonCallback;
	Action _closeCallback;
	bool _buttonPressed;

	public static SVGenericDialog Open(string title, string message, string buttonText, Action buttonCallback = null, Action closeCallback = null)
	{
		SVDialog prefab = SVAssetManager.Load<SVDialog>(kPrefabPath);
		// Without the prefab or the UI manager the dialog cannot be shown, so the text is only
		// logged and null is returned; callers must allow for a null dialog.
		if (prefab == null || SVUIManager.Instance == null)
		{
			Debug.LogWarning("SVGenericDialog: " + title + ": " + message);
			return null;
		}
		GameObject opened = SVUIManager.Instance.OpenDialog(prefab);
		SVGenericDialog dialog = opened != null ? opened.GetComponent<SVGenericDialog>() : null;
		if (dialog != null)
		{
			dialog.Setup(title, message, buttonText, buttonCallback, closeCallback);
		}
		return dialog;
	}

	public static SVGenericDialog OpenLocalized(string titleKey, string messageKey, string buttonKey = "OK", Action buttonCallback = null, Action closeCallback = null)
	{
		return Open(Localize(titleKey), Localize(messageKey), Localize(buttonKey), buttonCallback, closeCallback);
	}

	static string Localize(string key)
	{
		// A null or empty key gives empty text without a lookup, so passing null for the title
		// leaves it blank.
		return string.IsNullOrEmpty(key) ? string.Empty : ZLoc.T(kLocPackage, key);
	}

	void Setup(string title, string message, string buttonText, Action buttonCallback, Action closeCallback)
	{
		if (TitleLabel != null)
		{
			TitleLabel.text = title ?? string.Empty;
		}
		if (MessageLabel != null)
		{
			MessageLabel.text = message ?? string.Empty;
		}
		if (Button != null)
		{
			UILabel label = Button.GetComponentInChildren<UILabel>();
			if (label != null)
			{
				label.text = buttonText ?? string.Empty;
			}
			Button.OnActivateMethod = OnButton;
		}
		_buttonCallback = buttonCallback;
		_closeCallback = closeCallback;
	}

	void OnButton(SVButtonCallDelegate dispatchingComponent)
	{
		// The flag is set before the callback and the close, so OnDialogClosing will not also run
		// the close callback for this dialog.
		_buttonPressed = true;
		if (_buttonCallback != null)
		{
			_buttonCallback();
		}
		SVUIManager.Instance.CloseDialog(gameObject);
	}

	public void OnDialogClosing()
	{
		if (!_buttonPressed && _closeCallback != null)
		{
			_closeCallback();
		}
	}
}
