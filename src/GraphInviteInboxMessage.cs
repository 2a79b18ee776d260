/// <summary>
/// A friend invite in the inbox: another player asked to be the player's friend. The message is
/// active while the invite stands.
/// </summary>
public class GraphInviteInboxMessage : BaseInboxMessage
{
	public const string Identifier = "graphInvite";

	public GraphInviteInboxMessage(GraphIncomingInvite invite)
	{
		Invite = invite;
	}

	public GraphIncomingInvite Invite { get; private set; }

	public override Friend Sender
	{
		get { return Invite.FriendData; }
	}

	public override string SenderId
	{
		get { return Invite.PlayerId; }
	}

	public override bool IsActive
	{
		get { return GraphManager.Instance != null && GraphManager.Instance.Invites.HasInviteFrom(Invite.PlayerId); }
	}

	public override string MessageId
	{
		get { return Identifier + ":" + Invite.PlayerId; }
	}

	public override string GenericIdentifier
	{
		get { return Identifier; }
	}

	public override int Priority
	{
		get { return 1; }
	}
}
