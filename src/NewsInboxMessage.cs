/// <summary>
/// News inbox message, needed for SocialCenter to identify the tab on initial login.
/// </summary>
public class NewsInboxMessage : BaseInboxMessage
{
	public NewsInboxMessage() { }

	public override Friend Sender
	{
		get { return null; }
	}

	public override string SenderId
	{
		get { return null; }
	}

	public override bool IsActive
	{
		// Never active, so this entry never acts as a real message; it only lets the tab be
		// identified.
		get { return false; }
	}

	public override string MessageId
	{
		get { return null; }
	}

	public override int Priority
	{
		get { return 0; }
	}

	public override string GenericIdentifier
	{
		get { return null; }
	}
}
