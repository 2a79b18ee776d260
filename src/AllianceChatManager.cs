using System;

/// <summary>
/// The conversations of the player's alliance: its chat and its notification conversation, both
/// named after the alliance.
/// </summary>
public static class AllianceChatManager
{
	public const string ChatSuffix = "_chat";
	public const string NotifSuffix = "_notif";

	/// <summary>
	/// The alliance's conversation of this type, null when not in an alliance.
	/// </summary>
	public static SVConversationInfo GetConversation(AllianceChatConversationType type)
	{
		AllianceInfo alliance = AllianceManager.CurrentAlliance;
		if (alliance == null || string.IsNullOrEmpty(alliance.Id))
		{
			return null;
		}
		switch (type)
		{
			case AllianceChatConversationType.Chat:
				return SVConversationInfo.Get(alliance.Id + ChatSuffix);
			case AllianceChatConversationType.Notif:
				return SVConversationInfo.Get(alliance.Id + NotifSuffix);
			default:
				return null;
		}
	}

	public static SVConversationInfo ChatConversation
	{
		get { return GetConversation(AllianceChatConversationType.Chat); }
	}

	public static SVConversationInfo NotifConversation
	{
		get { return GetConversation(AllianceChatConversationType.Notif); }
	}

	/// <summary>
	/// True when every alliance conversation can be reached.
	/// </summary>
	public static bool AllConversationsAreValid()
	{
		for (int i = 0; i < (int)AllianceChatConversationType.NUM_TYPES; i++)
		{
			if (GetConversation((AllianceChatConversationType)i) == null)
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Posts the game message in the conversation; the callback gets the error, null on success.
	/// </summary>
	public static void SendMessage(SVConversationInfo conversation, AllianceChatMessage message, Action<string> callback)
	{
		if (conversation == null)
		{
			if (callback != null)
			{
				callback("NO_CONVERSATION");
			}
			return;
		}
		conversation.SendMessage(message.Action, message.ToExtraData(), callback);
	}
}
