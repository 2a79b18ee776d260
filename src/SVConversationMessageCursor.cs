using System.Collections.Generic;

// Map to the iCloud concept of a cursor into a conversation that allows the recipient
// to detect new messages since the last time they looked
public abstract class SVConversationMessageCursor
{
    // Allow the client to figure out whether there are new messages
    public abstract int PendingMessages { get; }

    // Allow the client to peek at and advance the cursor
    public abstract SVConversationMessage NextMessage { get; }
    /// <summary>
    /// Returns the next message without advancing; NextMessage returns it and advances.
    /// </summary>
    public abstract SVConversationMessage PeekMessage { get; }

    // Allow the client to iterate over all ready-to-arrive messages
    public abstract IEnumerable<SVConversationMessage> NextMessages { get; }
    public abstract IEnumerable<SVConversationMessage> PeekMessages { get; }

    // Bulk advancement of the cursor
    public abstract void SkipWhile(System.Func<SVConversationMessage,bool> predicate);
    public abstract void SkipPendingMessages();
}




// Aggregate cursor abstraction, to support looking for messages across multiple conversations.
// This is mostly useful for global chat systems to support browsing across multiple conversations simultaneously.
public class SVMultiConversationMessageCursor : SVConversationMessageCursor
{
    /// <summary>
    /// Null cursors passed to the constructor are left out, so every entry here can be called.
    /// </summary>
    List<SVConversationMessageCursor> _cursors = new List<SVConversationMessageCursor>();

	public SVMultiConversationMessageCursor( params SVConversationMessageCursor[] cursors )
	{
		for ( int i = 0; i < cursors.Length; i++ )
		{
			if ( cursors[ i ] != null )
				_cursors.Add( cursors[ i ] );
		}
	}

	#region Properties

	public override int PendingMessages
	{
		get { int sum = 0; for ( int i = 0; i < _cursors.Count; i++ ) sum += _cursors[i].PendingMessages; return sum; }
	}

	public override SVConversationMessage NextMessage
	{
		get { SVConversationMessageCursor cursor = GetNextCursor(); return (cursor != null) ? cursor.NextMessage : null; }
	}

	public override SVConversationMessage PeekMessage
	{
		get
        {
            SVConversationMessage earliestMessage = null;
            for (int i = 0; i < _cursors.Count; i++)
            {
                if (_cursors[i].PendingMessages > 0)
				{
					SVConversationMessage nextMsg = _cursors[i].PeekMessage;
					// Earliest creation time across sub-cursors wins; on a tie the first cursor in
					// the list keeps it.
					if (earliestMessage == null || nextMsg.CreationTime < earliestMessage.CreationTime)
	                    earliestMessage = nextMsg;
				}
            }
            return earliestMessage;
        }
	}

	public override IEnumerable<SVConversationMessage> NextMessages
	{
		get
		{
			// GetNextCursor sets this bound to the chosen cursor's own head time, so each pass
			// yields only messages at exactly that time and then picks a cursor again. Example:
			// heads at 3 and 5 with a 3, 4 queue yield 3, then 4, then 5.
			double nextNextTimestamp = -1;
			SVConversationMessageCursor cursor = GetNextCursor(out nextNextTimestamp);
			while (cursor != null)
			{
				foreach (SVConversationMessage message in cursor.PeekMessages)
				{
					if (message.CreationTime <= nextNextTimestamp)
						yield return cursor.NextMessage;
					else
						break;
				}

				cursor = GetNextCursor(out nextNextTimestamp);
            }
		}
	}

	public override IEnumerable<SVConversationMessage> PeekMessages
	{
		get
		{
			// Peeking never advances the sub-cursors, so each one's pending messages are walked
			// with its own enumerator and merged by earliest creation time; ties keep list order.
			List<IEnumerator<SVConversationMessage>> heads = new List<IEnumerator<SVConversationMessage>>();
			for (int i = 0; i < _cursors.Count; i++)
			{
				if (_cursors[i].PendingMessages > 0)
				{
					IEnumerator<SVConversationMessage> e = _cursors[i].PeekMessages.GetEnumerator();
					if (e.MoveNext())
						heads.Add(e);
					else
						e.Dispose();
				}
			}
			while (heads.Count > 0)
			{
				int best = 0;
				for (int i = 1; i < heads.Count; i++)
				{
					if (heads[i].Current.CreationTime < heads[best].Current.CreationTime)
						best = i;
				}

				yield return heads[best].Current;

				if (!heads[best].MoveNext())
				{
					heads[best].Dispose();
					heads.RemoveAt(best);
				}
            }
		}
	}
	#endregion

	#region Bulk cursor advancement

	/// <summary>
	/// Stops at the first message the predicate rejects, leaving it pending.
	/// </summary>
	public override void SkipWhile(System.Func<SVConversationMessage,bool> predicate)
	{
		double nextNextTimestamp = -1;
		SVConversationMessageCursor cursor = GetNextCursor(out nextNextTimestamp);
        while (cursor != null)
        {
            foreach (SVConversationMessage message in cursor.PeekMessages)
			{
				if ( predicate( message ) )
				{
					var skippedMessage = cursor.NextMessage;
				}
				else
				{
					return;
				}
			}

			cursor = GetNextCursor(out nextNextTimestamp);
        }
	}

	public override void SkipPendingMessages()
	{
		for ( int i = 0; i < _cursors.Count; i++ )
        {
            if ( _cursors[i].PendingMessages > 0 )
                _cursors[i].SkipPendingMessages();
        }
	}

	#endregion

	#region Cursor advancement


    /// <summary>
    /// Picks the pending cursor whose next message is earliest; the first of equal times wins. The
    /// out value ends equal to that same head time, or infinity when nothing is pending.
    /// </summary>
    private SVConversationMessageCursor GetNextCursor(out double nextLowestTimestamp)
    {
        SVConversationMessageCursor bestCursor = null;
        double bestTimestamp = double.PositiveInfinity;
        nextLowestTimestamp = double.PositiveInfinity;
        for (int i = 0; i < _cursors.Count; i++)
        {
            if ( _cursors[i].PendingMessages > 0 )
                {
					double thisTimestamp = _cursors[i].PeekMessage.CreationTime;
                    if (bestCursor == null || thisTimestamp < bestTimestamp)
                    {
						bestCursor = _cursors[i];
						bestTimestamp = thisTimestamp;
						nextLowestTimestamp = bestTimestamp;
					}
                }
        }
        return bestCursor;
    }

    private SVConversationMessageCursor GetNextCursor()
    {
		double nextNextTimestamp = 0;
		return GetNextCursor(out nextNextTimestamp);
	}

	#endregion
}
