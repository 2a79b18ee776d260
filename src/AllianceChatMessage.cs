using System.Collections.Generic;

/// <summary>
/// A game message posted in an alliance conversation: an action name and its payload, carried in
/// the conversation message's extra data. Messages of other kinds have no action.
/// </summary>
public class AllianceChatMessage
{
	public const string ActionKey = "action";
	public const string PayloadKey = "payload";

	public string Action;

	public string Payload;

	/// <summary>
	/// The sender, set on received messages.
	/// </summary>
	public string FromZid;

	/// <summary>
	/// When it was posted (unix seconds), set on received messages.
	/// </summary>
	public double CreationTime;

	public AllianceChatMessage(string action)
	{
		Action = action;
	}

	public Dictionary<string, object> ToExtraData()
	{
		return new Dictionary<string, object>
		{
			{ ActionKey, Action },
			{ PayloadKey, Payload },
		};
	}

	/// <summary>
	/// The game message a conversation message carries, null when it carries none.
	/// </summary>
	public static AllianceChatMessage FromConversationMessage(SVConversationMessage message)
	{
		if (message == null || message.Meta == null)
		{
			return null;
		}
		string action = message.Meta.GetOrDefault(ActionKey, (string)null);
		if (string.IsNullOrEmpty(action))
		{
			return null;
		}
		return new AllianceChatMessage(action)
		{
			Payload = message.Meta.GetOrDefault(PayloadKey, (string)null),
			FromZid = message.FromZid,
			CreationTime = message.CreationTime,
		};
	}
}
