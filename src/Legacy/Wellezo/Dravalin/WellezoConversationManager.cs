using System.Collections;
using System.Collections.Generic;

namespace Legacy.Wellezo.Dravalin
{
	/// <summary>
	/// The conversation (chat) service, reached through DAPI calls named "Conversations.*". Each
	/// call is sent at once; its callback gets the reply's data on success, or null and the error
	/// message on failure. Arguments that are null or empty are left out of the request.
	/// </summary>
	public static class WellezoConversationManager
	{
		/// <summary>
		/// Creates the conversation with the user as its creator; the reply describes it.
		/// </summary>
		public static void Create(string conversationId, string userId, List<string> subscribers, Dictionary<string, object> meta, string title,
			List<string> readers, string snId, string collapseKey, string identifier, BFCallback callback)
		{
			Send("Conversations.create", callback,
				"conversationId", conversationId,
				"userId", userId,
				"subscribers", subscribers,
				"meta", meta,
				"title", title,
				"readers", readers,
				"snId", snId,
				"collapseKey", collapseKey,
				"identifier", identifier);
		}

		/// <summary>
		/// Subscribes the user to the conversation; the reply describes the conversation.
		/// </summary>
		public static void Join(string conversationId, string userId, List<string> subscribers, Dictionary<string, object> meta, string title,
			List<string> readers, List<string> infoTypes, string snId, string gameId, string startMessageId, string limit,
			string collapseKey, string identifier, BFCallback callback)
		{
			Send("Conversations.join", callback,
				"conversationId", conversationId,
				"userId", userId,
				"subscribers", subscribers,
				"meta", meta,
				"title", title,
				"readers", readers,
				"infoTypes", infoTypes,
				"snId", snId,
				"gameId", gameId,
				"startMessageId", startMessageId,
				"limit", limit,
				"collapseKey", collapseKey,
				"identifier", identifier);
		}

		/// <summary>
		/// Ends the user's subscription to the conversation.
		/// </summary>
		public static void Unsubscribe(string conversationId, string userId, string snId, string collapseKey, string identifier, BFCallback callback)
		{
			Send("Conversations.unsubscribe", callback,
				"conversationId", conversationId,
				"userId", userId,
				"snId", snId,
				"collapseKey", collapseKey,
				"identifier", identifier);
		}

		/// <summary>
		/// Posts a message from the user, with its meta field (a JSON string); append adds it after
		/// the conversation's last message.
		/// </summary>
		public static void AddMessageToConversation(string conversationId, string text, string userId, string meta, string collapseKey,
			string identifier, bool append, BFCallback callback)
		{
			Send("Conversations.addMessage", callback,
				"conversationId", conversationId,
				"message", text,
				"userId", userId,
				"meta", meta,
				"collapseKey", collapseKey,
				"identifier", identifier,
				"append", append);
		}

		/// <summary>
		/// Replaces the meta field (a JSON string) of a message.
		/// </summary>
		public static void EditMessageMetaField(string conversationId, string messageId, string meta, string userId, string collapseKey,
			string identifier, BFCallback callback)
		{
			Send("Conversations.editMessageMeta", callback,
				"conversationId", conversationId,
				"messageId", messageId,
				"meta", meta,
				"userId", userId,
				"collapseKey", collapseKey,
				"identifier", identifier);
		}

		/// <summary>
		/// Reads the conversations: the reply holds one entry per conversation id with the asked
		/// info types ("messages", "hiddenUsers", "readers"), readers limited to readerIds when
		/// given, and messages from startMessageId on, at most limit of them.
		/// </summary>
		public static void GetConversation(List<string> conversationIds, string userId, List<string> infoTypes, List<string> readerIds,
			string startMessageId, string endMessageId, string limit, string startTime, string endTime, string snId, BFCallback callback)
		{
			Send("Conversations.get", callback,
				"conversationIds", conversationIds,
				"userId", userId,
				"infoTypes", infoTypes,
				"readerIds", readerIds,
				"startMessageId", startMessageId,
				"endMessageId", endMessageId,
				"limit", limit,
				"startTime", startTime,
				"endTime", endTime,
				"snId", snId);
		}

		/// <summary>
		/// Deletes a message from the conversation.
		/// </summary>
		public static void RemoveMessage(string conversationId, string messageId, BFCallback callback)
		{
			Send("Conversations.removeMessage", callback,
				"conversationId", conversationId,
				"messageId", messageId);
		}

		/// <summary>
		/// Records the message as the last one the current player has read.
		/// </summary>
		public static void MarkRead(string conversationId, string messageId, BFCallback callback)
		{
			Send("Conversations.markRead", callback,
				"conversationId", conversationId,
				"messageId", messageId);
		}

		/// <summary>
		/// Hides the user's messages in the conversation from the current player.
		/// </summary>
		public static void HideUser(string conversationId, string userId, BFCallback callback)
		{
			Send("Conversations.hideUser", callback,
				"conversationId", conversationId,
				"userId", userId);
		}

		/// <summary>
		/// Shows the user's messages in the conversation to the current player again.
		/// </summary>
		public static void ShowUser(string conversationId, string userId, BFCallback callback)
		{
			Send("Conversations.showUser", callback,
				"conversationId", conversationId,
				"userId", userId);
		}

		/// <summary>
		/// Reports the user for the reason.
		/// </summary>
		public static void ReportUser(string conversationId, string userId, string reason, BFCallback callback)
		{
			Send("Conversations.reportUser", callback,
				"conversationId", conversationId,
				"userId", userId,
				"reason", reason);
		}

		/// <summary>
		/// Reports the message for the reason.
		/// </summary>
		public static void ReportMessage(string conversationId, string messageId, string reason, BFCallback callback)
		{
			Send("Conversations.reportMessage", callback,
				"conversationId", conversationId,
				"messageId", messageId,
				"reason", reason);
		}

		/// <summary>
		/// Sends the call with the arguments given as name, value pairs, leaving out those that are
		/// null or empty.
		/// </summary>
		private static void Send(string method, BFCallback callback, params object[] namesAndValues)
		{
			Dictionary<string, object> args = new Dictionary<string, object>();
			for (int i = 0; i + 1 < namesAndValues.Length; i += 2)
			{
				object value = namesAndValues[i + 1];
				string text = value as string;
				ICollection collection = value as ICollection;
				if (value != null && (text == null || text.Length > 0) && (collection == null || collection.Count > 0))
				{
					args[(string)namesAndValues[i]] = value;
				}
			}
			DapiClientV2.Singleton.CallImmediate(method, args, delegate(DapiResponse response)
			{
				if (callback == null)
				{
					return;
				}
				if (response.Error)
				{
					callback(null, response.ErrorMessage ?? string.Empty);
				}
				else
				{
					callback(response.Data as Dictionary<string, object>, null);
				}
			});
		}
	}
}
