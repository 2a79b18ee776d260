using System;
using UnityEngine;

/// <summary>
/// The dialog with more about an item: its name, icon, description and where it comes from, under
/// a title. Closing it runs CloseAction (which brings back the dialog it was opened from).
/// </summary>
public class MoreItemInfoDialog : MonoBehaviour
{
	public UILabel TitleLabel;
	public UILabel NameLabel;
	public UILabel DescriptionLabel;
	public UILabel SourceLabel;
	public UISprite Icon;

	public Action CloseAction;

	public void Setup(ProtoInventoryItem item, string title)
	{
		if (TitleLabel != null)
		{
			TitleLabel.text = title;
		}
		if (item == null)
		{
			return;
		}
		if (NameLabel != null)
		{
			NameLabel.text = item.GetItemName();
		}
		if (DescriptionLabel != null)
		{
			DescriptionLabel.text = item.GetItemDescription();
		}
		if (SourceLabel != null)
		{
			SourceLabel.text = item.GetHintText();
		}
		if (Icon != null)
		{
			UIHelper.SetIcon(item.Icon, Icon, true);
		}
	}

	private void OnClose()
	{
		SVUIManager.Instance.CloseDialog(gameObject);
	}

	public void OnDialogClosing()
	{
		if (CloseAction != null)
		{
			CloseAction();
			CloseAction = null;
		}
	}
}
