/*
 * Follows one conversation whose id comes from a format string and a key returned by a delegate.
 * It also sends messages into the conversation built from a recipient's key. Update rebuilds the
 * conversation and cursor when the key changes. It joins in the chosen history mode once the retry
 * time has passed and the conversation isn't subscribed. The busy flag keeps one join in flight at
 * a time.
 */
using System;
using System.Diagnostics;

/// <summary>
/// One instance of this can send or receive a series of messages between two other specific people.
/// This is defined with a key format and a conversation key will be the createria to start a new conversation.
/// </summary>
public class SVPrivateMessenger 
{
    #region Types

	/// <summary>
	/// UnreadMessagesOnly fetches messages past the read marker; Last50Messages fetches history
	/// with no start id and a limit of 50.
	/// </summary>
	public enum FetchHistoryMode { UnreadMessagesOnly, Last50Messages, };

    #endregion


	#region Instance management

	FetchHistoryMode fetchHistoryMode;
    /// <summary>
    /// Set while a join is in flight and cleared by that join's callback; Update returns at once
    /// while it is set.
    /// </summary>
    bool busy = false;
    /// <summary>
    /// Earliest time Update may try to join. It is set to now on a conversation change and to 10
    /// seconds after each join completes.
    /// </summary>
    DateTime nextUpdate;

    string conversationIdFormatString;
    /// <summary>
    /// Called on every Update and every Key read. A null result makes Update clear Conversation and
    /// Cursor.
    /// </summary>
    Func<string> conversationIdPredicate;

    public SVPrivateMessenger(string conversationIdFormatString, FetchHistoryMode fetchHistoryMode, Func<string> localKeyPredicate)
    {
        this.fetchHistoryMode = fetchHistoryMode;
        this.conversationIdFormatString = conversationIdFormatString;
        this.conversationIdPredicate = localKeyPredicate;
    }

    #endregion


    #region Properties

    public string Key { get { return conversationIdPredicate(); } }
    public SVConversationInfo Conversation { get; private set; }
    public SVConversationMessageCursor Cursor { get; private set; }

    #endregion


    #region Diag

	[Conditional("DIAG")]
	static void DiagFormat( string formatStr, params object[] args )
	{
		SVLogger.Debug( string.Format( formatStr, args ) );
	}

	[Conditional("DIAG")]
	static void Diag( string text )
	{
		SVLogger.Debug( text );
	}

    #endregion


	#region Per-tick logic
	
    
    // Occasionally catch up on our valid conversation and receive any new messages
    public void Update()
    {
        if (busy)
            return;

        string newKey = conversationIdPredicate();
        if ( newKey == null ) {
            this.Conversation = null;
            this.Cursor = null;
            return;
        }

        // Example: format "chat-{0}" with key "7" gives "chat-7". A changed id fetches the shared
        // instance through SVConversationInfo.Get and creates a fresh cursor.
        string newConvId = string.Format(conversationIdFormatString, newKey);
        if (this.Conversation == null || this.Conversation.Id != newConvId)
        {
            this.Conversation = SVConversationInfo.Get(newConvId);
            this.Cursor = new SVSingleConversationMessageCursor(this.Conversation);
            this.nextUpdate = SVDateTime.Now;
        }
        
        // Once a join has counted, IsSubscribed stays true until the count drops back to zero, so
        // this branch stops running for that conversation.
        if ( SVDateTime.Now >= nextUpdate && this.Conversation != null && ! this.Conversation.IsSubscribed )
        {
            busy = true;
            switch ( fetchHistoryMode )
            {
				case FetchHistoryMode.UnreadMessagesOnly: Conversation.JoinAndFetchUnreadMessages( (success)=>{ nextUpdate = SVDateTime.Now.AddSeconds(10); busy = false; } ); break;
                case FetchHistoryMode.Last50Messages: Conversation.JoinAndFetchHistory(null, 50, (success)=>{ nextUpdate = SVDateTime.Now.AddSeconds(10); busy = false; } ); break;
            }
        }
    }


    #endregion


	#region Sending messages

	public void SendMessageTo(string recipientKey, IGetConversationMessageData message, Action<string> callback)
	{
        SendMessageTo(recipientKey, message.GetText(), message.GetMetadata(), callback);
    }

	/// <summary>
	/// Joins the recipient's conversation, sends, then unsubscribes to balance the join, and passes
	/// the send error (null on success) to the callback. The send goes ahead whatever the join
	/// reported. If Update has also joined that conversation, the count stays above zero and no
	/// server leave is sent.
	/// </summary>
	public void SendMessageTo(string recipientKey, string text, System.Collections.Generic.Dictionary<string,object> extraData, Action<string> callback)
	{
		string recipientConvId = string.Format(conversationIdFormatString, recipientKey);
        SVConversationInfo recipientConversation = SVConversationInfo.Get(recipientConvId);
        recipientConversation.Join((success)=>{
                recipientConversation.SendMessage(text, extraData, (sendError)=>{
                        if (sendError != null)
                            SVLogger.LogWarning(SVLogSource.Conversations, "Error sending message: {0}", sendError);
						
						recipientConversation.Unsubscribe();
				   
                        if ( callback != null )
                            callback(sendError);
                });
        });
    }

    #endregion
}
