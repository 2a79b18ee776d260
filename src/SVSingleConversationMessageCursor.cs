/*
 * Reads one conversation's received messages in order through an index into the live list, so
 * messages appended later become pending; reading members move the index, peeking members leave
 * it.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// A cursor over one conversation's received messages: the messages past the cursor are pending.
/// </summary>
public class SVSingleConversationMessageCursor : SVConversationMessageCursor
{
	private readonly SVConversationInfo _conversation;

	/// <summary>
	/// The index of the next message in the conversation's received messages.
	/// </summary>
	private int _position;

	public SVSingleConversationMessageCursor(SVConversationInfo conversation)
	{
		_conversation = conversation;
	}

	private List<SVConversationMessage> Messages
	{
		get { return _conversation.ReceivedMessages; }
	}

	public override int PendingMessages
	{
		// Clamped at zero, so a list shortened below the position reports no pending messages
		// rather than a negative count: 3 messages with position 5 gives 0.
		get { return Math.Max(0, Messages.Count - _position); }
	}

	public override SVConversationMessage NextMessage
	{
		get
		{
			if (PendingMessages == 0)
			{
				return null;
			}
			return Messages[_position++];
		}
	}

	public override SVConversationMessage PeekMessage
	{
		get { return PendingMessages > 0 ? Messages[_position] : null; }
	}

	public override IEnumerable<SVConversationMessage> NextMessages
	{
		get
		{
			// Lazy: the position moves only as the caller enumerates, so stopping early leaves the
			// rest pending.
			while (PendingMessages > 0)
			{
				yield return NextMessage;
			}
		}
	}

	public override IEnumerable<SVConversationMessage> PeekMessages
	{
		get
		{
			for (int i = _position; i < Messages.Count; i++)
			{
				yield return Messages[i];
			}
		}
	}

	public override void SkipWhile(Func<SVConversationMessage, bool> predicate)
	{
		while (PendingMessages > 0 && predicate(Messages[_position]))
		{
			_position++;
		}
	}

	public override void SkipPendingMessages()
	{
		// Messages appended afterwards still become pending.
		_position = Messages.Count;
	}
}
