/*
 * Binds a hint news item to the shared news texts; it accepts a ProtoGameNews or a null model,
 * stores it as GameNewsData and renotifies bindings.
 */
using System;

public class SocialCenterNewsHintCard : SocialCenterNewsBaseCard
{
	[NonSerialized]
	public SocialCenterInboxContent dialog;

	private ProtoGameNews _hintNews;

	public override void Initialize(ViewModelBase parent, params object[] models)
	{
		if (models.Length >= 1 && (models[0] is ProtoGameNews || models[0] == null))
		{
			base.Initialize(parent, models);
			dialog = (parent as SocialCenterInboxContent);
			_hintNews = (models[0] as ProtoGameNews);
			base.GameNewsData = _hintNews;
			NotifyAllPropertiesChanged();
		}
	}
}
