/*
 * Shows a yellowbox alert bound either to a downloaded YellowboxConfiguration or to a
 * ProtoGameNews item. When a config is bound, its title, body, button text and link are used.
 * Otherwise the card uses the base card's localized news texts and the news item's link. A click
 * tracks a yellowbox click stat and opens the link.
 */
using System;
using UnityEngine;

public class SocialCenterNewsAlertCard : SocialCenterNewsBaseCard
{
	[NonSerialized]
	public SocialCenterInboxContent dialog;

	private ProtoGameNews _alertNews;

	private YellowboxConfiguration _config;

	public bool ShowButton
	{
		get
		{
			// With no model bound there is no button; otherwise the button shows only when the
			// chosen link is non-empty.
			if (_alertNews == null && _config == null)
			{
				return false;
			}
			string url = (!(_config == null)) ? _config.ExternalUrl : _alertNews.externalURL;
			return url.IsNotNullOrEmpty();
		}
	}

	public string AlertTitleText
	{
		get
		{
			return (!(_config == null)) ? _config.Title : base.TitleText;
		}
	}

	public string AlertBodyText
	{
		get
		{
			return (!(_config == null)) ? _config.Body : base.BodyText;
		}
	}

	public string AlertButtonText
	{
		get
		{
			return (!(_config == null)) ? _config.Button : base.ButtonText;
		}
	}

	public override void Initialize(ViewModelBase parent, params object[] models)
	{
		// Only a non-null news item or config binds the card, and a news item is also handed to
		// the base for its localized texts.
		if (models.Length != 0 && models[0] != null && (models[0] is ProtoGameNews || models[0] is YellowboxConfiguration))
		{
			base.Initialize(parent, models);
			dialog = (parent as SocialCenterInboxContent);
			if (models[0] != null)
			{
				if (models[0] is ProtoGameNews)
				{
					_alertNews = (models[0] as ProtoGameNews);
					base.GameNewsData = _alertNews;
				}
				else
				{
					_config = (models[0] as YellowboxConfiguration);
				}
			}
			NotifyAllPropertiesChanged();
		}
	}

	public override void OnButtonClick()
	{
		string url = (!(_config == null)) ? _config.ExternalUrl : _alertNews.externalURL;
		StatManager.Instance.TrackCount("hud_clicks", "inbox", "yellow_box", "click", WellezoConvert.ToStringInvariant(ProtoGameNews.NEWSTYPE.YELLOWBOX), string.Empty, 1);
		Application.OpenURL(url);
	}
}
