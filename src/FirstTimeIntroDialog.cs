/*
 * Fills an intro dialog with an item's name, description and icon, gives its flag button a flag
 * name, and wires the action button so a press runs the caller's callback and then shuts the pick
 * window.
 */
using System;
using UnityEngine;

public class FirstTimeIntroDialog : MonoBehaviour
{
	public UISprite Icon;
	public UILabel NameLabel;
	public UILabel DescriptionLabel;
	public ButtonSetFlag ButtonSetFlag;
	public SVButtonCallDelegate Button;
	private Action _closeAction;
	/// <summary>
	/// The setter also writes the value into NameLabel when the label exists, so Setup only assigns
	/// the property.
	/// </summary>
	private string _itemName
	{
		get
		{
			return _theItemName;
		}
		set
		{
			_theItemName = value;
			if (NameLabel != null)
				NameLabel.text = _theItemName;
		}
	}

	private string _theItemName;
	private string _itemDescription
	{
		get
		{
			return _theItemDescription;
		}
		set
		{
			_theItemDescription = value;
			if (DescriptionLabel != null)
				DescriptionLabel.text = _theItemDescription;
		}
	}

	private string _theItemDescription;

	/// <summary>
	/// Does nothing until Setup has supplied a callback; once it has, the callback runs before the
	/// pick window is shut.
	/// </summary>
	private void OnAction (SVButtonCallDelegate dispatchingComponent)
	{
		if (_closeAction != null)
		{
			_closeAction();
			PickWindowManager.Instance.ShutdownPickWindow();
		}
	}

	public void Setup(string name, string description, string iconName, string flagName, Action callback)
	{
		_itemName = name;
		_itemDescription = description;
		UIHelper.SetIcon(iconName, Icon, true);
		if (this.ButtonSetFlag != null)
			this.ButtonSetFlag.FlagName = flagName;
		if (Button != null)
			Button.OnActivateMethod = OnAction;

		_closeAction = callback;
	}
}
