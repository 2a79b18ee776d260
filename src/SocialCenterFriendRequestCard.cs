using Legacy.Wellezo.Dravalin.ZLocalization;

/// <summary>
/// Inbox card of a friend request another player sent: the sender's farm name, and the accept and
/// decline buttons. The answer goes to the friend graph, whose update rebuilds the inbox without
/// the request.
/// </summary>
public class SocialCenterFriendRequestCard : SocialCenterBaseCard
{
	private GraphInviteInboxMessage _message;

	public string Name
	{
		get { return _message != null && _message.Sender != null ? _message.Sender.FarmName : ZLoc.T("App", "Default_Farm_Name_1"); }
	}

	public override void Initialize(ViewModelBase parent, params object[] models)
	{
		base.Initialize(parent, models);
		_message = models.Length > 0 ? models[0] as GraphInviteInboxMessage : null;
		NotifyAllPropertiesChanged();
	}

	public void AcceptRequest()
	{
		_message.Invite.Accept(null);
	}

	public void DeclineRequest()
	{
		_message.Invite.Reject(null);
	}
}
