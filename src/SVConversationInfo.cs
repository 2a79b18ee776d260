/*
 * Keeps one shared object per conversation id and wraps the remote conversation calls: creating,
 * joining with a reference count, leaving, sending and editing messages, fetching history and read
 * markers, and hiding or reporting senders. Get builds the entry for an id on first use and
 * returns that same entry afterwards, so pushed messages and fetched history land in the same
 * ReceivedMessages list. The join methods load the server reply through LoadJSON. Depending on the
 * variant, they then chain RefreshMarkedReadMessageID and FetchHistory before reporting. Every
 * server call answers through a callback, and static events announce new or updated messages for
 * all conversations.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using Legacy.Wellezo;
using Legacy.Wellezo.Dravalin;

// Idealized view of one conversation instance.  This is the real deal, as opposed to local proxies such as ZISocialChatProxy
public class SVConversationInfo
{
	#region Class Variables

	/// <summary>
	/// Registry shared by all callers. Get adds an entry for each new id and nothing in this class
	/// removes one, so an id keeps mapping to the same object.
	/// </summary>
	private static Dictionary<string, SVConversationInfo> conversations = new Dictionary<string, SVConversationInfo>();

	/// <summary>
	/// When false, a message is kept only if its AppID equals GameId. This applies to pushed
	/// messages in ZoomMessageReceived and to fetched history alike.
	/// </summary>
	public bool AllowMessagesFromAnyGame = false;

	/// <summary>
	/// Stays null until FetchHistory gets a hiddenUsers block. While it is null, FetchHistory keeps
	/// requesting hidden users, ArePlayerIdMessagesHidden answers false, and hide or unhide results
	/// aren't recorded locally.
	/// </summary>
	private HashSet<string> _hiddenChatPlayerIds;

    /// <summary>
    /// Each join call raises this and Unsubscribe lowers it. Only the first join reaches the
    /// server, and only the drop back to zero sends a leave. Example: two Join calls give 2; the
    /// first Unsubscribe leaves 1 and returns; the second reaches 0 and unsubscribes.
    /// </summary>
    private int subscribedRefCount = 0;

    #endregion

	#region Properties

	public string    Id           { get; private set; }
	public long      SnId         { get; private set; }
	public string    GameId       { get; private set; }
	public string    Creator      { get; private set; }
	public double    CreationTime { get; private set; }
	public double    ModifiedTime { get; private set; }
	/// <summary>
	/// Id of the last message this player marked read, taken from the "readers" data or set by
	/// SetMarkedReadMessageID. GetNewMessageCount counts only messages with higher ids.
	/// </summary>
	public long      MarkedReadMessageID { get; private set; }
    /// <summary>
    /// Becomes true as soon as a join call has counted, before the server replies and even if it
    /// later fails.
    /// </summary>
    public bool IsSubscribed { get { return subscribedRefCount > 0; } }

	/// <summary>
	/// Maps a subscriber id to a numeric value from the server. LoadJSON merges into this map
	/// rather than replacing it, so entries from earlier loads stay.
	/// </summary>
	public Dictionary<string, double> Subscribers = new Dictionary<string, double>();

	/// <summary>
	/// Holds both pushed and fetched messages. FetchHistory re-sorts the list by creation time,
	/// then id, and drops neighbours that share an id.
	/// </summary>
	public List<SVConversationMessage> ReceivedMessages = new List<SVConversationMessage>(0);

	#endregion

	#region Diag

	/// <summary>
	/// The Conditional attribute drops every call to this helper, arguments included, unless the
	/// DIAG symbol is defined.
	/// </summary>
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

	#region Callbacks to handle incoming messages

	public delegate void ConversationMessageReceived( SVConversationMessage message );

	/// <summary>
	/// This event is static, so handlers hear about updated messages from every conversation and
	/// have to check ConversationID themselves.
	/// </summary>
	public static event Action<SVConversationMessage> OnConversationMessageUpdated;
	static void RaiseOnConversationMessageUpdated( SVConversationMessage message ) { if ( OnConversationMessageUpdated != null ) OnConversationMessageUpdated( message ); }
	
	/// <summary>
	/// Also static. It is raised by ZoomMessageReceived the first time a message id is added to a
	/// conversation.
	/// </summary>
	public static event ConversationMessageReceived OnConversationMessageReceived;
	static void RaiseConversationMessageReceived( SVConversationMessage message ) { if ( OnConversationMessageReceived != null ) OnConversationMessageReceived( message ); }

	/// <summary>
	/// Handles a pushed message: it finds or creates the message's conversation and drops the
	/// message when the game filter rejects it. Otherwise it either refreshes Meta on a stored
	/// message with the same id or appends the new one. Example: with id 12 stored, a pushed id 12
	/// only replaces Meta and raises the update event; a pushed id 13 is appended and raises the
	/// received event.
	/// </summary>
	public static void ZoomMessageReceived(SVConversationMessage message)
	{
        var tmp = Get(message.ConversationID);
        // A conversation that hasn't loaded its data has a null GameId, so only messages with a
        // null AppID pass unless AllowMessagesFromAnyGame is set.
        bool isVisible = (tmp.AllowMessagesFromAnyGame || tmp.GameId == message.AppID);
		if ( isVisible ) 
		{
			bool foundExisting = false;
			// Linear scan by MessageID. Only Meta is copied from the duplicate; the stored
			// message's text and other fields stay as they were.
			for (int i = 0; i < tmp.ReceivedMessages.Count; i++)
			{
				if (tmp.ReceivedMessages[i].MessageID == message.MessageID)
				{
					foundExisting = true;
					tmp.ReceivedMessages[i].Meta = message.Meta;
					RaiseOnConversationMessageUpdated(tmp.ReceivedMessages[i]);
					break;
				}
			}

			if (!foundExisting)
			{
                // The message is appended at the end without sorting; order is restored only by
                // the next FetchHistory.
                tmp.ReceivedMessages.Add(message);
				RaiseConversationMessageReceived(message);
			}
		}
	}

	#endregion

	#region Instance Management

	/// <summary>
	/// Never returns null. A new id gets a blank instance whose fields fill in once a create or
	/// join reply is loaded. A null id makes the dictionary lookup throw.
	/// </summary>
	public static SVConversationInfo Get( string id )
	{
		SVConversationInfo result;
		if ( !conversations.TryGetValue( id, out result ) )
		{
			result = new SVConversationInfo( id );
			conversations.Add( id, result );
		}

		return result;
	}

    /// <summary>
    /// Private, so Get is the only way to obtain an instance, which keeps one object per id.
    /// </summary>
    private SVConversationInfo( string id )
    {
        Id = id;
    }


    #endregion


    #region JSON parsing

    void LoadJSON( Dictionary<string,object> json )
    {
		SnId                = WellezoUtil.GetOrDefault( json, "snid",        0L    );
		GameId              = WellezoUtil.GetOrDefault( json, "gameID",      null as string );

		Dictionary<string,object> newSubscribers = WellezoUtil.GetDictionary(json, "subscribers");
		foreach (KeyValuePair<string,object> item in newSubscribers)
		{
            Subscribers[item.Key] = Convert.ToDouble(item.Value, CultureInfo.InvariantCulture.NumberFormat);
		}
		Creator             = WellezoUtil.GetOrDefault( json, "creator",     null as string );
		CreationTime        = WellezoUtil.GetOrDefault( json, "creationTime", 0.0d  );
		ModifiedTime        = WellezoUtil.GetOrDefault( json, "modifiedTime", 0.0d );
    }

	/// <summary>
	/// Asks the server to create the conversation under Id, or under an empty string if Id is null,
	/// and loads any returned data. The callback runs on success and failure alike and doesn't
	/// receive the error.
	/// </summary>
	public void Create(Action callback)
	{
		SVLogger.Log(SVLogSource.Conversations, "Creating conversation {0}", Id);
		WellezoConversationManager.Create( Id ?? string.Empty, SVConversationManager.ConversationCompatibleUserId, null, null, string.Empty, null, string.Empty, string.Empty, string.Empty,
			(Dictionary<string,object> data, string errorMessage)=> {
				if (data != null)
				    LoadJSON(data);
				if (callback != null)
				    callback();
			} );
	}


	/// <summary>
	/// Counts the join. A join that isn't the first reports true at once without contacting the
	/// server. Otherwise the reply is loaded, and the callback gets false on error or true on
	/// success.
	/// </summary>
	public void Join(Action<bool> callback)
	{
        // The count rises before the server answers, and a failed join doesn't lower it, so every
        // call here is balanced only by a later Unsubscribe.
        subscribedRefCount++;
        if (subscribedRefCount > 1)
        {
            if (callback != null)
                callback(true);

            return;
        }

		SVLogger.Log(SVLogSource.Conversations, "Joining conversation {0}", Id);
		WellezoConversationManager.Join( Id, SVConversationManager.ConversationCompatibleUserId, null, null, string.Empty, null, null, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty,
			(Dictionary<string,object> data, string errorMessage)=> {
				if (errorMessage != null)
				{
				    if (callback != null)
				        callback(false);
				}
				else
				{
				    LoadJSON( data );
				    
				    if (callback != null)
				        callback(true);
				}
			} );
	}


	/// <summary>
	/// Follows the same join path as Join. After a successful load it fetches messages newer than
	/// the read marker. The callback gets true once the join succeeded, whether or not the fetch
	/// did.
	/// </summary>
	public void JoinAndFetchUnreadMessages(Action<bool> callback)
	{
        subscribedRefCount++;
        if (subscribedRefCount > 1)
        {
            if (callback != null)
                callback(true);

            return;
        }

		SVLogger.Log(SVLogSource.Conversations, "Joining conversation {0}", Id);
		WellezoConversationManager.Join( Id, SVConversationManager.ConversationCompatibleUserId, null, null, string.Empty, null, null, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty,
			(Dictionary<string,object> data, string errorMessage)=> {
				if (errorMessage != null)
				{
				    if (callback != null)
				        callback(false);
				}
				else
				{
				    LoadJSON( data );
                    
                    FetchUnreadMessages(delegate(bool historySuccess){
                        if (callback != null)
				            callback(true);
                    });
                }
			} );
	}

	/// <summary>
	/// Joins, then refreshes the read marker, then loads history from startMessageId up to limit
	/// messages. Both later steps report true regardless of their own results, so false means only
	/// that the join failed.
	/// </summary>
	public void JoinAndFetchHistory(long? startMessageId, long? limit, Action<bool> callback)
	{
        subscribedRefCount++;
        if (subscribedRefCount > 1)
        {
            if (callback != null)
                callback(true);

            return;
        }

		SVLogger.Log(SVLogSource.Conversations, "Joining conversation {0}", Id);
		WellezoConversationManager.Join( Id, SVConversationManager.ConversationCompatibleUserId, null, null, string.Empty, null, null, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty,
			(Dictionary<string,object> data, string errorMessage)=> {
				if (errorMessage != null)
				{
				    if (callback != null)
				        callback(false);
				}
				else
				{
				    LoadJSON( data );
				    
                    RefreshMarkedReadMessageID(delegate(bool getMarkReadSuccess){
                        FetchHistory(startMessageId, limit, delegate(bool historySuccess){
                            if (callback != null)
				                callback(true);
                        });
				    });
				}
			} );
	}

	/// <summary>
	/// Lowers the count and leaves the server conversation only when the count reaches zero; it
	/// throws if the count is already zero. With bypassRefCount the count is left untouched and the
	/// leave request is always sent.
	/// </summary>
	public void Unsubscribe(bool bypassRefCount = false)
	{
        if (!bypassRefCount)
        {
            if (subscribedRefCount <= 0)
                throw new Exception("Conversation " + Id + " unsubscribed too many times!");

            subscribedRefCount--;
            if (subscribedRefCount > 0)
                return;
        }

		SVLogger.Log(SVLogSource.Conversations, "Leaving conversation {0}", Id);
		// The reply is ignored, and no local state changes either way.
		WellezoConversationManager.Unsubscribe( Id, SVConversationManager.ConversationCompatibleUserId, string.Empty, string.Empty, string.Empty,
			(Dictionary<string,object> data, string errorMessage)=> {
				if (errorMessage != null)
				{
				}
				else
				{
				}
			} );
	}

    #endregion

    #region Messages

    // Immediately queue a message for sending
	class OutboundMessage
	{
		public readonly string Text;
		public readonly Dictionary<string,object> ExtraData;
		public readonly Action<string> Callback;

		public OutboundMessage(string text, Dictionary<string, object> extraData, Action<string> callback)
		{
			Text = text;
			ExtraData = extraData;
			Callback = callback;
		}
	}

    /// <summary>
    /// Serializes extraData to a JSON string used as the message meta and appends the message to
    /// the conversation. Returns true at once; the callback later gets null on success or the
    /// server's error text.
    /// </summary>
    public bool SendMessage(string text, Dictionary<string,object> extraData, Action<string> callback)
    {
		string meta = ZMiniJSON.Json.Serialize( extraData );

		SVLogger.Log(SVLogSource.Conversations, "Sending message '{0}' to conversation {1}", text, Id);
        WellezoConversationManager.AddMessageToConversation(
            Id, text, SVConversationManager.ConversationCompatibleUserId, meta,
            string.Empty, string.Empty, // collapseKey and identifier are no longer used
            true, // Append to conversation

            (Dictionary<string,object> data, string errorMessage)=>
            {
                if (callback != null)
                    callback(errorMessage);
            } );

        return true;
    }


    /// <summary>
    /// Replaces one message's meta on the server with extraData serialized as JSON. The local copy
    /// in ReceivedMessages changes only if a pushed update for that id comes through
    /// ZoomMessageReceived.
    /// </summary>
    public bool EditMessageMetaData(string messageId, Dictionary<string,object> extraData, Action<string> callback)
    {
		string meta = ZMiniJSON.Json.Serialize( extraData );

		SVLogger.Log(SVLogSource.Conversations, "Editing metadata for message {0} in {1}", messageId, Id);
        WellezoConversationManager.EditMessageMetaField(
            Id, messageId, meta, SVConversationManager.ConversationCompatibleUserId,
            string.Empty, string.Empty, // collapseKey, and identifier are no longer used
            (Dictionary<string,object> data, string errorMessage)=>
            {
                if (callback != null)
                    callback(errorMessage);
            } );

        return true;
    }


    #endregion


    #region Message history


    // Retrieve recent messages from an existing (already subscribed) conversation
    private void FetchUnreadMessages(Action<bool> callback)
    {
        SVLogger.Log(SVLogSource.Conversations, "Fetching unread messages in {0}", Id);

        // Refreshing first makes the start id below reflect the server's marker. If the refresh
        // fails, the marker keeps its previous value and the fetch still runs. Example: a marker
        // of 41 requests history from 42.
        RefreshMarkedReadMessageID(delegate(bool success){

                FetchHistory(MarkedReadMessageID + 1, null, delegate(bool historySuccess){
                        if (callback != null)
                            callback(historySuccess);
                });
        });
    }


	/// <summary>
	/// Requests messages starting at startMessageId, at most limit of them, sending empty strings
	/// when either is null. Hidden users are also requested until they have been loaded once.
	/// Messages are appended, then the whole list is sorted and deduplicated. Reports true only
	/// when a messages block was found and, if hidden users were requested, a hiddenUsers block
	/// too.
	/// </summary>
	void FetchHistory(long? startMessageId, long? limit, Action<bool> callback)
	{
        List<string> conversationList = new List<string>(0);
        conversationList.Add(Id);
        string startMessageIDString = (startMessageId.HasValue ? WellezoConvert.ToStringInvariant(startMessageId) : string.Empty);
        string limitIDString = (limit.HasValue ? WellezoConvert.ToStringInvariant(limit) : string.Empty);
        List<string> infoTypes = new List<string>() { "messages" };
        if (_hiddenChatPlayerIds == null)
            infoTypes.Add("hiddenUsers");

		SVLogger.Log(SVLogSource.Conversations, "Fetching history of conversation {0}", Id);
        WellezoConversationManager.GetConversation(conversationList, SVConversationManager.ConversationCompatibleUserId, infoTypes, null, startMessageIDString, string.Empty, limitIDString, string.Empty,
            string.Empty, string.Empty, 
            (Dictionary<string, object> data, string errorMessage) =>
            {
                // A failure is logged without returning early; any data that came with it is still
                // processed.
                if (errorMessage != null)
                {
                    SVLogger.LogWarning(SVLogSource.Conversations, "Fetching history of conversation {0} failed: {1}", Id, errorMessage);
                }
            
                bool success = false;
                if (data != null)
                {
                    Dictionary<string, object> convMetaData = WellezoUtil.GetDictionary(data, Id);
                    if (convMetaData != null)
                    {
                        // received messages
                        Dictionary<string, object> convMessages = WellezoUtil.GetDictionary(convMetaData, "messages");
                        if (convMessages != null)
                        {
                            foreach (var kvp in convMessages)
                            {
                                // The entry key is the message id, and FromConvJSON stamps AppID
                                // with this conversation's GameId.
                                var msg = SVConversationMessage.FromConvJSON(GameId, Id, kvp);
                                if (AllowMessagesFromAnyGame || msg.AppID == GameId)
                                    ReceivedMessages.Add(msg);
                            }
                            
                            // sort messages by creationTime, and remove duplicates based on message id
                            ReceivedMessages.Sort(delegate(SVConversationMessage a, SVConversationMessage b) {
                                // Sorts by creation time, then by id when times are equal.
                                // Example: (time 5, id 9) and (time 5, id 3) sort as id 3, then id
                                // 9. This puts same-time copies of one id next to each other.
                                int byTime = a.CreationTime.CompareTo(b.CreationTime);
                                return byTime != 0 ? byTime : a.MessageID.CompareTo(b.MessageID);
                            });
                            // Removes any message whose id equals its sorted neighbour's. This
                            // drops re-fetched copies while keeping distinct messages that share
                            // a timestamp.
                            for (int i = 1; i < ReceivedMessages.Count; i++){
                                if (ReceivedMessages[i].MessageID == ReceivedMessages[i - 1].MessageID) {
                                    ReceivedMessages.RemoveAt(i);
                                    // Steps back after a removal so the same index is compared
                                    // again. Example: ids 3, 3, 3 shrink to a single 3.
                                    i--;
                                }
                            }
                            success = true;
                        }
                        
                        // hiddenUsers
                        if (_hiddenChatPlayerIds == null)
                        {
                            // If hidden users were requested and this block is missing, the whole
                            // fetch reports failure even though messages were read.
                            Dictionary<string, object> hiddenMessages = WellezoUtil.GetDictionary(convMetaData, "hiddenUsers");
                            if (hiddenMessages != null)
                            {
                                // Built only once; after that, the hide and unhide calls keep it
                                // current locally.
                                _hiddenChatPlayerIds = new HashSet<string>();
                                foreach (string zid in hiddenMessages.Keys)
                                {
                                    _hiddenChatPlayerIds.Add(zid);
                                }
                            }
                            else success = false;
                        }
                    }
                }
                
                if (callback != null)
                    callback(success);
            });
	}


	/// <summary>
	/// Removes the message on the server only; ReceivedMessages still holds it. The callback gets
	/// true when no error came back.
	/// </summary>
	public void DeleteMessageFromServer(SVConversationMessage message, Action<bool> callback)
	{
		SVLogger.Log(SVLogSource.Conversations, "Deleting message {0} from conversation {1}", message.MessageID, Id);
		WellezoConversationManager.RemoveMessage( Id, WellezoConvert.ToStringInvariant( message.MessageID ), delegate(Dictionary<string,object> data, string errorMessage)
		{
			if (errorMessage != null)
			{
				SVLogger.LogWarning(SVLogSource.Conversations, "Failed to delete message {0} from conversation {1}: {2}", message.MessageID, Id, errorMessage);
			}
			if ( callback != null )
				callback(errorMessage == null);
		});
	}


	// Figure out what the last read message was
	public void RefreshMarkedReadMessageID(Action<bool> callback)
	{
        // With no callback, nothing is requested and the marker isn't touched.
        if (callback == null)
		    return;

		string playerId = SVConversationManager.ConversationCompatibleUserId;

        List<string> singleConvIDList = new List<string>(0);
        singleConvIDList.Add(Id);
        
        List<string> singleInfoTypeInROList = new List<string>(0);
        singleInfoTypeInROList.Add("readers");

        List<string> singlePlayerIDList = new List<string>(0);
        singlePlayerIDList.Add(playerId);

		SVLogger.Log(SVLogSource.Conversations, "Fetching mark-read ID of conversation {0}", Id);
        WellezoConversationManager.GetConversation(singleConvIDList, playerId, singleInfoTypeInROList, singlePlayerIDList, string.Empty,
                                    string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, 
            (Dictionary<string, object> data, string errorMessage) =>
            {
                if (errorMessage != null)
                {
                    callback(false);
                }
                else
                {
                    // Reset before reading, so a reply without a readers entry for this player
                    // yields 0 and every message counts as unread.
                    MarkedReadMessageID = 0;
                    
                    Dictionary<string, object> convMetaData = WellezoUtil.GetDictionary(data, Id);
                    if (convMetaData != null)
                    {
                        Dictionary<string, object> readers = WellezoUtil.GetDictionary(convMetaData, "readers");
                        if (readers != null)
                        {
                            // Readers are keyed by player id, with the just-reset 0 as the
                            // fallback.
                            MarkedReadMessageID = WellezoUtil.GetOrDefault(readers, WellezoConvert.ToStringInvariant(playerId), MarkedReadMessageID);
                        }
                    }
                    
                    callback(true);
                }
            });
	}


	/// <summary>
	/// Sends the new marker. The local MarkedReadMessageID changes only once the server accepts it,
	/// so a failed call leaves it as it was.
	/// </summary>
	public void SetMarkedReadMessageID(long latestReadMessage, Action<bool> callback)
	{
        SVLogger.Log(SVLogSource.Conversations, "Setting mark-read ID of conversation {0}", Id);
		WellezoConversationManager.MarkRead( Id, WellezoConvert.ToStringInvariant( latestReadMessage ), delegate( Dictionary<string, object> data, string errorMessage )
		{
			if (errorMessage != null)
			{
			}
			else
			{
				MarkedReadMessageID = latestReadMessage;
			}
			
			if ( callback != null )
				callback(errorMessage == null);
		});
	}

	#endregion

	#region Reporting

	/// <summary>
	/// Hides the sender's messages on the server. The callback runs before the local set is
	/// updated, so ArePlayerIdMessagesHidden called inside the callback still gives the old answer.
	/// The set changes only if it was already loaded.
	/// </summary>
	public void HideMessagesByTheSender(string senderId, Action<bool> callback)
	{
        SVLogger.Log(SVLogSource.Conversations, "Hiding messages by {0} in {1}", senderId, Id);
		WellezoConversationManager.HideUser(Id, senderId, 
		    (Dictionary<string,object> data, string errorMessage)=> {
				if (callback != null)
					callback(errorMessage == null);

				if (errorMessage == null && _hiddenChatPlayerIds != null)
				{
					_hiddenChatPlayerIds.Add(senderId);
				}
			} );
	}

	/// <summary>
	/// Mirror of the hide call: it removes the sender from the local set under the same conditions
	/// and in the same order.
	/// </summary>
	public void UnhideMessagesByTheSender(string senderId, Action<bool> callback)
	{
        SVLogger.Log(SVLogSource.Conversations, "Unhiding messages by {0} in {1}", senderId, Id);
        WellezoConversationManager.ShowUser(Id, senderId, 
		    (Dictionary<string,object> data, string errorMessage)=> {
				if (callback != null)
					callback(errorMessage == null);

				if (errorMessage == null && _hiddenChatPlayerIds != null)
				{
					_hiddenChatPlayerIds.Remove(senderId);
				}
			} );
	}

	/// <summary>
	/// Reports the message's sender with the given reason; only the sender's FromZid is sent, not
	/// the message itself.
	/// </summary>
	public void ReportSender(SVConversationMessage message, string reason, Action<bool> callback)
	{
        SVLogger.Log(SVLogSource.Conversations, "Reporting messages by {0} in {1}", message.FromZid, Id);
        WellezoConversationManager.ReportUser(Id, message.FromZid, reason, 
		    (Dictionary<string,object> data, string errorMessage)=> {
				if (callback != null)
					callback(errorMessage == null);
			} );
	}

	/// <summary>
	/// Reports one message by its id, converted to text with invariant formatting.
	/// </summary>
	public void ReportMessage(SVConversationMessage message, string reason, Action<bool> callback)
	{
        SVLogger.Log(SVLogSource.Conversations, "Reporting messages by {0} in {1}", message.MessageID, Id);
        WellezoConversationManager.ReportMessage(Id, WellezoConvert.ToStringInvariant(message.MessageID), reason, 
		    (Dictionary<string,object> data, string errorMessage)=> {
				if (callback != null)
					callback(errorMessage == null);
			} );
	}

	/// <summary>
	/// Returns false until hidden users have been fetched, even for players already hidden on the
	/// server.
	/// </summary>
	public bool ArePlayerIdMessagesHidden(string playerId) {
		if (_hiddenChatPlayerIds == null)
			return false;
		return _hiddenChatPlayerIds.Contains( playerId );
	}

	#endregion

    /// <summary>
    /// Counts messages from a cursor over this conversation whose id is above the read marker and
    /// whose sender is neither the game's player id nor the session's id. Returns 0 when there's no
    /// session object. Example: with marker 10, messages 9, 11 and 12 from others plus 13 from the
    /// player give a count of 2.
    /// </summary>
    public int GetNewMessageCount() 
    {
		if (DapiClientV2.Singleton.CurrentSessionObject == null)
		{
			return 0;
		}
		
		SVConversationMessageCursor messageCursor = new SVSingleConversationMessageCursor(this);
		int newCount = 0;
		
		string sessionZid = WellezoConvert.ToStringInvariant(DapiClientV2.Singleton.CurrentSessionObject.Zid);
		string playerID = WellezoConvert.ToStringInvariant(SVGameManager.PlayerID);
		
		foreach (SVConversationMessage conversationMessage in messageCursor.NextMessages)
		{
			if (conversationMessage == null)
			{
				continue;
			}
			if (conversationMessage.MessageID > this.MarkedReadMessageID && conversationMessage.FromZid != playerID && conversationMessage.FromZid != sessionZid)
			{
				newCount++;
			}
		}
		
		return newCount;
    }
}
