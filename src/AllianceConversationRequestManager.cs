using System;
using System.Collections.Generic;

/// <summary>
/// Watches one alliance conversation for game messages of one action posted since a time, and
/// hands each to a handler: the messages already received (ReplayMessages) and those arriving.
/// When the alliance or the start time changes, the messages are replayed.
/// </summary>
public class AllianceConversationRequestManager : IDisposable
{
	private readonly string _action;
	private readonly AllianceChatConversationType _conversationType;
	private readonly Action<AllianceChatMessage> _handler;
	private long _fromTimestamp;

	/// <summary>
	/// Whether the local player's own messages are handed over too.
	/// </summary>
	public bool AllowLocalPlayerMatches;

	/// <summary>
	/// Raised before the messages are replayed, so the listener can forget what it counted.
	/// </summary>
	public event Action WillReplayMessages;

	public AllianceConversationRequestManager(string action, long fromTimestamp, AllianceChatConversationType conversationType, Action<AllianceChatMessage> handler)
	{
		_action = action;
		_fromTimestamp = fromTimestamp;
		_conversationType = conversationType;
		_handler = handler;
		SVConversationInfo.OnConversationMessageReceived += OnMessageReceived;
		AllianceManager.CurrentAllianceChanged += OnAllianceChanged;
	}

	public void Dispose()
	{
		SVConversationInfo.OnConversationMessageReceived -= OnMessageReceived;
		AllianceManager.CurrentAllianceChanged -= OnAllianceChanged;
	}

	public void SetNewFromTimestamp(long fromTimestamp)
	{
		_fromTimestamp = fromTimestamp;
		RaiseWillReplayAndReplay();
	}

	/// <summary>
	/// Hands over each matching message the conversation already holds.
	/// </summary>
	public void ReplayMessages()
	{
		SVConversationInfo conversation = AllianceChatManager.GetConversation(_conversationType);
		if (conversation == null)
		{
			return;
		}
		foreach (SVConversationMessage message in new List<SVConversationMessage>(conversation.ReceivedMessages))
		{
			Handle(message);
		}
	}

	private void RaiseWillReplayAndReplay()
	{
		if (WillReplayMessages != null)
		{
			WillReplayMessages();
		}
		ReplayMessages();
	}

	private void OnAllianceChanged()
	{
		RaiseWillReplayAndReplay();
	}

	private void OnMessageReceived(SVConversationMessage message)
	{
		SVConversationInfo conversation = AllianceChatManager.GetConversation(_conversationType);
		if (conversation != null && message.ConversationID == conversation.Id)
		{
			Handle(message);
		}
	}

	private void Handle(SVConversationMessage message)
	{
		if (message.CreationTime < _fromTimestamp)
		{
			return;
		}
		if (!AllowLocalPlayerMatches && SocialManager.IsMe(message.FromZid))
		{
			return;
		}
		AllianceChatMessage chatMessage = AllianceChatMessage.FromConversationMessage(message);
		if (chatMessage != null && chatMessage.Action == _action && _handler != null)
		{
			_handler(chatMessage);
		}
	}
}
