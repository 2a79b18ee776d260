/*
 * A fixed news card whose bindings read constant localization keys from the Dialogs package; it
 * keeps its parent as inbox content, and its button click does nothing.
 */
using System;
using UnityEngine;

public class SocialCenterNewsCard : SocialCenterBaseCard
{
	[NonSerialized]
	public SocialCenterInboxContent dialog;

	public string PackageProperty
	{
		get
		{
			return "Dialogs";
		}
	}

	public string TitleProperty
	{
		get
		{
			return "SocialCenter_News_Title";
		}
	}

	public string DescriptionProperty
	{
		get
		{
			return "SocialCenter_News_Description";
		}
	}

	public string ButtonLabelProperty
	{
		get
		{
			return "SocialCenter_News_BtnLbl";
		}
	}

	public override void Initialize(ViewModelBase parent, params object[] models)
	{
		base.Initialize(parent, models);
		dialog = (parent as SocialCenterInboxContent);
	}

	public void OnButtonClick()
	{
	}
}
