/// <summary>
/// Keeps one alliance chat conversation joined for a given conversation type, switching when
/// AllianceChatManager returns a different conversation or the connection dropped. Refresh
/// unsubscribes the old conversation and joins the new one, fetching 50 history messages. Only on
/// success does it store the conversation and raise the static ConversationChanged event.
/// </summary>
public class AllianceChatController
{
	public AllianceChatController (AllianceChatConversationType conversationType)
	{
		ConversationType = conversationType;
	}
	
	public static event System.Action<AllianceChatConversationType> ConversationChanged;
	public static void RaiseConversationChanged (AllianceChatConversationType type)
	{
		if (ConversationChanged != null)
			ConversationChanged (type);
	}
	
	public SVConversationInfo Conversation { get; private set; }
	public bool Busy { get; private set; }
	public bool Success { get; private set; }
	public AllianceChatConversationType ConversationType { get; private set; }
	
	/// <summary>
	/// While Busy, calls do nothing. A failed join leaves Conversation null, so it differs from the
	/// desired conversation and the next Refresh retries.
	/// </summary>
	public void Refresh (bool zoomDisconnected)
	{
		if (Busy)
			return;
		
		SVConversationInfo desiredConversation = AllianceChatManager.GetConversation (ConversationType);
		
		if (zoomDisconnected || Conversation != desiredConversation)
		{
			Success = false;
			
			if (Conversation != null)
			{
				Conversation.Unsubscribe (false);
				Conversation = null;
			}
			
			if (desiredConversation != null)
			{
				Busy = true;
				desiredConversation.JoinAndFetchHistory (null, 50, success =>
				{
					if (success)
					{
						Success = true;
						Conversation = desiredConversation;
						
						AllianceChatController.RaiseConversationChanged (ConversationType);
					}
					
					Busy = false;
				});
			}
		}
	}
}
