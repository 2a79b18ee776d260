/*
 * Binds a message-of-the-day news item to the shared news texts. On click it opens the MOTD dialog
 * with ManuallyOpened set, centered on this item's card when one is bound.
 */
using System;

public class SocialCenterNewsMOTDCard : SocialCenterNewsBaseCard
{
	[NonSerialized]
	public SocialCenterInboxContent dialog;

	private ProtoGameNews _motdNews;

	public override void Initialize(ViewModelBase parent, params object[] models)
	{
		if (models.Length >= 1 && (models[0] is ProtoGameNews || models[0] == null))
		{
			base.Initialize(parent, models);
			dialog = (parent as SocialCenterInboxContent);
			_motdNews = (models[0] as ProtoGameNews);
			base.GameNewsData = _motdNews;
			NotifyAllPropertiesChanged();
		}
	}

	public override void OnButtonClick()
	{
		// A null model is accepted at bind, so the click is only tracked when GameNewsData is set.
		if (base.GameNewsData != null)
		{
			StatManager.Instance.TrackCount("hud_clicks", "inbox", "yellow_box", "click", WellezoConvert.ToStringInvariant(base.GameNewsData.type), string.Empty, 1);
		}
		// All dialogs close first, and both fields are set on the new dialog before
		// PopulateMotdCards is called.
		SVUIManager.Instance.CloseAllDialogs();
		MotdMainDialog motdMainDialog = SVUIManager.Instance.OpenCustomDialog<MotdMainDialog>();
		motdMainDialog.ManuallyOpened = true;
		if (_motdNews != null)
		{
			motdMainDialog.ManualCenterCardId = _motdNews.motdId;
		}
		motdMainDialog.PopulateMotdCards();
	}
}
