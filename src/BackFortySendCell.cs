using System;
using UnityEngine;

/// <summary>
/// One package cell of the back forty dialogs: the item's icon and amount; a tap hands the
/// package to the dialog's action (send it, or unload it into the barn).
/// </summary>
public class BackFortySendCell : MonoBehaviour
{
	public UISprite Icon;

	public UILabel AmountLabel;

	public SVButtonCallDelegate Button;

	private BackFortyDialog _dialog;
	private BackFortyPackage _package;
	private Action<BackFortyPackage, GameObject> _onTap;

	/// <summary>
	/// The package this cell shows.
	/// </summary>
	public BackFortyPackage Package
	{
		get { return _package; }
	}

	/// <summary>
	/// Shows the package; the dialog is the send dialog that holds the cell, null elsewhere.
	/// </summary>
	public void Setup(BackFortyDialog dialog, BackFortyPackage package, Action<BackFortyPackage, GameObject> onTap)
	{
		_dialog = dialog;
		_package = package;
		_onTap = onTap;
		ProtoInventoryItem item = ItemManager.Instance.GetItem(package.itemId);
		if (Icon != null && item != null)
		{
			Icon.spriteName = item.icon;
		}
		Refresh();
		if (Button != null)
		{
			Button.OnActivateMethod = OnButton;
		}
	}

	/// <summary>
	/// Shows the amount again (the send dialog adds to it).
	/// </summary>
	public void Refresh()
	{
		if (AmountLabel != null)
		{
			AmountLabel.text = WellezoConvert.ToStringInvariant(_package.amount);
		}
	}

	private void OnButton(SVButtonCallDelegate dispatchingComponent)
	{
		if (_onTap != null)
		{
			_onTap(_package, gameObject);
		}
	}
}
