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
			Dictionary<string, object> args = new Dictionary<string, object>();
			Put(args, "conversationId", conversationId);
			Put(args, "userId", userId);
			Put(args, "subscribers", subscribers);
			Put(args, "meta", meta);
			Put(args, "title", title);
			Put(args, "readers", readers);
			Put(args, "snId", snId);
			Put(args, "collapseKey", collapseKey);
			Put(args, "identifier", identifier);
			Send("Conversations.create", args, callback);
		}

		/// <summary>
		/// Subscribes the user to the conversation; the reply describes the conversation.
		/// </summary>
		public static void Join(string conversationId, string userId, List<string> subscribers, Dictionary<string, object> meta, string title,
			List<string> readers, List<string> infoTypes, string snId, string gameId, string startMessageId, string limit,
			string collapseKey, string identifier, BFCallback callback)
		{
			Dictionary<string, object> args = new Dictionary<string, object>();
			Put(args, "conversationId", conversationId);
			Put(args, "userId", userId);
			Put(args, "subscribers", subscribers);
			Put(args, "meta", meta);
			Put(args, "title", title);
			Put(args, "readers", readers);
			Put(args, "infoTypes", infoTypes);
			Put(args, "snId", snId);
			Put(args, "gameId", gameId);
			Put(args, "startMessageId", startMessageId);
			Put(args, "limit", limit);
			Put(args, "collapseKey", collapseKey);
			Put(args, "identifier", identifier);
			Send("Conversations.join", args, callback);
		}

		/// <summary>
		/// Ends the user's subscription to the conversation.
		/// </summary>
		public static void Unsubscribe(string conversationId, string userId, string snId, string collapseKey, string identifier, BFCallback callback)
		{
			Dictionary<string, object> args = new Dictionary<string, object>();
			Put(args, "conversationId", conversationId);
			Put(args, "userId", userId);
			Put(args, "snId", snId);
			Put(args, "collapseKey", collapseKey);
			Put(args, "identifier", identifier);
			Send("Conversations.unsubscribe", args, callback);
		}

		/// <summary>
		/// Posts a message from the user, with its meta field (a JSON string); append adds it after
		/// the conversation's last message.
		/// </summary>
		public static void AddMessageToConversation(string conversationId, string text, string userId, string meta, string collapseKey,
			string identifier, bool append, BFCallback callback)
		{
			Dictionary<string, object> args = new Dictionary<string, object>();
			Put(args, "conversationId", conversationId);
			Put(args, "message", text);
			Put(args, "userId", userId);
			Put(args, "meta", meta);
			Put(args, "collapseKey", collapseKey);
			Put(args, "identifier", identifier);
			args["append"] = append;
			Send("Conversations.addMessage", args, callback);
		}

		/// <summary>
		/// Replaces the meta field (a JSON string) of a message.
		/// </summary>
		public static void EditMessageMetaField(string conversationId, string messageId, string meta, string userId, string collapseKey,
			string identifier, BFCallback callback)
		{
			Dictionary<string, object> args = new Dictionary<string, object>();
			Put(args, "conversationId", conversationId);
			Put(args, "messageId", messageId);
			Put(args, "meta", meta);
			Put(args, "userId", userId);
			Put(args, "collapseKey", collapseKey);
			Put(args, "identifier", identifier);
			Send("Conversations.editMessageMeta", args, callback);
		}

		/// <summary>
		/// Reads the conversations: the reply holds one entry per conversation id with the asked
		/// info types ("messages", "hiddenUsers", "readers"), readers limited to readerIds when
		/// given, and messages from startMessageId on, at most limit of them.
		/// </summary>
		public static void GetConversation(List<string> conversationIds, string userId, List<string> infoTypes, List<string> readerIds,
			string startMessageId, string endMessageId, string limit, string startTime, string endTime, string snId, BFCallback callback)
		{
			Dictionary<string, object> args = new Dictionary<string, object>();
			Put(args, "conversationIds", conversationIds);
			Put(args, "userId", userId);
			Put(args, "infoTypes", infoTypes);
			Put(args, "readerIds", readerIds);
			Put(args, "startMessageId", startMessageId);
			Put(args, "endMessageId", endMessageId);
			Put(args, "limit", limit);
			Put(args, "startTime", startTime);
			Put(args, "endTime", endTime);
			Put(args, "snId", snId);
			Send("Conversations.get", args, callback);
		}

		/// <summary>
		/// Deletes a message from the conversation.
		/// </summary>
		public static void RemoveMessage(string conversationId, string messageId, BFCallback callback)
		{
			Dictionary<string, object> args = new Dictionary<string, object>();
			Put(args, "conversationId", conversationId);
			Put(args, "messageId", messageId);
			Send("Conversations.removeMessage", args, callback);
		}

		/// <summary>
		/// Records the message as the last one the current player has read.
		/// </summary>
		public static void MarkRead(string conversationId, string messageId, BFCallback callback)
		{
			Dictionary<string, object> args = new Dictionary<string, object>();
			Put(args, "conversationId", conversationId);
			Put(args, "messageId", messageId);
			Send("Conversations.markRead", args, callback);
		}

		/// <summary>
		/// Hides the user's messages in the conversation from the current player.
		/// </summary>
		public static void HideUser(string conversationId, string userId, BFCallback callback)
		{
			Dictionary<string, object> args = new Dictionary<string, object>();
			Put(args, "conversationId", conversationId);
			Put(args, "userId", userId);
			Send("Conversations.hideUser", args, callback);
		}

		/// <summary>
		/// Shows the user's messages in the conversation to the current player again.
		/// </summary>
		public static void ShowUser(string conversationId, string userId, BFCallback callback)
		{
			Dictionary<string, object> args = new Dictionary<string, object>();
			Put(args, "conversationId", conversationId);
			Put(args, "userId", userId);
			Send("Conversations.showUser", args, callback);
		}

		/// <summary>
		/// Reports the user for the reason.
		/// </summary>
		public static void ReportUser(string conversationId, string userId, string reason, BFCallback callback)
		{
			Dictionary<string, object> args = new Dictionary<string, object>();
			Put(args, "conversationId", conversationId);
			Put(args, "userId", userId);
			Put(args, "reason", reason);
			Send("Conversations.reportUser", args, callback);
		}

		/// <summary>
		/// Reports the message for the reason.
		/// </summary>
		public static void ReportMessage(string conversationId, string messageId, string reason, BFCallback callback)
		{
			Dictionary<string, object> args = new Dictionary<string, object>();
			Put(args, "conversationId", conversationId);
			Put(args, "messageId", messageId);
			Put(args, "reason", reason);
			Send("Conversations.reportMessage", args, callback);
		}

		private static void Put(Dictionary<string, object> args, string key, object value)
		{
			string text = value as string;
			ICollection collection = value as ICollection;
			if (value == null || (text != null && text.Length == 0) || (collection != null && collection.Count == 0))
			{
				return;
			}
			args[key] = value;
		}

		private static void Send(string method, Dictionary<string, object> args, BFCallback callback)
		{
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
