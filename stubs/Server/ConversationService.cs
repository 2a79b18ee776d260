// Stands in for the game's server: the conversations (chats) reached through the batched API
// ({DapiUrl}) as the calls "Conversations.*".
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Server
{
	/// <summary>
	/// Conversations by id, each with its game, creator, subscribers (user id: time joined),
	/// numbered messages, readers (user id: last message read) and, per user, the users they hid.
	/// create and join (which creates a conversation not seen before) subscribe userId and answer
	/// the conversation {"snid", "gameID", "creator", "creationTime", "modifiedTime",
	/// "subscribers"}; unsubscribe ends it; addMessage adds {"zid", "text", "meta",
	/// "creationTime"} under the next number and answers {"messageId"}; editMessageMeta replaces a
	/// message's meta; removeMessage deletes it; get answers {conversationId: {"messages": {id:
	/// message}, "hiddenUsers": {userId: time}, "readers": {userId: messageId}}} with the asked
	/// info types (messages from startMessageId on, at most limit; without a start the last limit;
	/// a hidden sender's messages marked "visibility": "userHidden"); markRead, hideUser,
	/// showUser, reportUser and reportMessage act for the caller (the token's player).
	/// </summary>
	public class ConversationService
	{
		class Conversation
		{
			public string GameId;
			public string Creator;
			public double Created;
			public double Modified;
			public long LastMessageId;
			public readonly Dictionary<string, object> Subscribers = new Dictionary<string, object>();
			public readonly SortedDictionary<long, Dictionary<string, object>> Messages = new SortedDictionary<long, Dictionary<string, object>>();
			public readonly Dictionary<string, object> Readers = new Dictionary<string, object>();
			public readonly Dictionary<string, Dictionary<string, object>> HiddenBy = new Dictionary<string, Dictionary<string, object>>();
			public readonly List<object> Reports = new List<object>();
		}

		readonly Dictionary<string, Conversation> m_conversations = new Dictionary<string, Conversation>();

		/// <summary>
		/// Answers one call (the method's name after "Conversations.") for the caller in the app.
		/// </summary>
		public Dictionary<string, object> Call(string method, Dictionary<string, object> args, string caller, string appId)
		{
			string id = ServerJson.Text(args, "conversationId");
			string userId = ServerJson.Text(args, "userId") ?? caller;
			double now = Now();
			Conversation conversation;
			if (method == "get")
			{
				return Get(args, caller);
			}
			if (string.IsNullOrEmpty(id))
			{
				return Error("badArguments", "no conversationId");
			}
			if (method == "create" || method == "join")
			{
				if (!m_conversations.TryGetValue(id, out conversation))
				{
					conversation = new Conversation { GameId = appId, Creator = userId, Created = now, Modified = now };
					m_conversations[id] = conversation;
				}
				else if (method == "create")
				{
					return Error("conversationExists", "conversation " + id + " exists");
				}
				if (!string.IsNullOrEmpty(userId) && !conversation.Subscribers.ContainsKey(userId))
				{
					conversation.Subscribers[userId] = now;
				}
				return Ok(Describe(conversation));
			}
			if (!m_conversations.TryGetValue(id, out conversation))
			{
				return Error("conversationNotFound", "no conversation " + id);
			}
			string messageId = ServerJson.Text(args, "messageId");
			long number;
			long.TryParse(messageId, NumberStyles.Integer, CultureInfo.InvariantCulture, out number);
			switch (method)
			{
				case "unsubscribe":
					conversation.Subscribers.Remove(userId ?? string.Empty);
					return Ok(new Dictionary<string, object>());
				case "addMessage":
				{
					// Times stay apart, so each message keeps its own place in the order.
					double last = conversation.Messages.Count > 0 ? Convert.ToDouble(conversation.Messages.Values.Last()["creationTime"], CultureInfo.InvariantCulture) : 0;
					double created = Math.Max(now, last + 0.001);
					long newId = ++conversation.LastMessageId;
					conversation.Messages[newId] = new Dictionary<string, object>
					{
						{ "zid", userId },
						{ "text", ServerJson.Text(args, "message") ?? string.Empty },
						{ "meta", ServerJson.Text(args, "meta") },
						{ "creationTime", created }
					};
					conversation.Modified = created;
					return Ok(new Dictionary<string, object> { { "messageId", newId } });
				}
				case "editMessageMeta":
				case "removeMessage":
				case "reportMessage":
				{
					Dictionary<string, object> message;
					if (!conversation.Messages.TryGetValue(number, out message))
					{
						return Error("messageNotFound", "no message " + messageId + " in " + id);
					}
					if (method == "editMessageMeta")
					{
						message["meta"] = ServerJson.Text(args, "meta");
					}
					else if (method == "removeMessage")
					{
						conversation.Messages.Remove(number);
					}
					else
					{
						conversation.Reports.Add(new Dictionary<string, object> { { "by", caller }, { "messageId", number }, { "reason", ServerJson.Text(args, "reason") } });
					}
					conversation.Modified = now;
					return Ok(new Dictionary<string, object>());
				}
				case "markRead":
					conversation.Readers[caller ?? string.Empty] = number;
					return Ok(new Dictionary<string, object>());
				case "hideUser":
					HiddenBy(conversation, caller)[userId ?? string.Empty] = now;
					return Ok(new Dictionary<string, object>());
				case "showUser":
					HiddenBy(conversation, caller).Remove(userId ?? string.Empty);
					return Ok(new Dictionary<string, object>());
				case "reportUser":
					conversation.Reports.Add(new Dictionary<string, object> { { "by", caller }, { "userId", userId }, { "reason", ServerJson.Text(args, "reason") } });
					return Ok(new Dictionary<string, object>());
				default:
					return Error("methodNotFound", "no such method: Conversations." + method);
			}
		}

		Dictionary<string, object> Get(Dictionary<string, object> args, string caller)
		{
			List<string> infoTypes = Texts(args, "infoTypes");
			List<string> readerIds = Texts(args, "readerIds");
			long start;
			bool fromStart = long.TryParse(ServerJson.Text(args, "startMessageId"), NumberStyles.Integer, CultureInfo.InvariantCulture, out start);
			int limit;
			if (!int.TryParse(ServerJson.Text(args, "limit"), NumberStyles.Integer, CultureInfo.InvariantCulture, out limit) || limit <= 0)
			{
				limit = int.MaxValue;
			}
			string viewer = ServerJson.Text(args, "userId") ?? caller ?? string.Empty;
			Dictionary<string, object> answer = new Dictionary<string, object>();
			foreach (string id in Texts(args, "conversationIds"))
			{
				Conversation conversation;
				if (!m_conversations.TryGetValue(id, out conversation))
				{
					continue;
				}
				Dictionary<string, object> hidden = HiddenBy(conversation, viewer);
				Dictionary<string, object> info = new Dictionary<string, object>();
				if (infoTypes.Contains("messages"))
				{
					List<KeyValuePair<long, Dictionary<string, object>>> picked = conversation.Messages.Where(m => !fromStart || m.Key >= start).ToList();
					picked = fromStart ? picked.Take(limit).ToList() : picked.Skip(Math.Max(0, picked.Count - limit)).ToList();
					Dictionary<string, object> messages = new Dictionary<string, object>();
					foreach (KeyValuePair<long, Dictionary<string, object>> message in picked)
					{
						Dictionary<string, object> copy = new Dictionary<string, object>(message.Value);
						if (hidden.ContainsKey(ServerJson.Text(copy, "zid") ?? string.Empty))
						{
							copy["visibility"] = "userHidden";
						}
						messages[message.Key.ToString(CultureInfo.InvariantCulture)] = copy;
					}
					info["messages"] = messages;
				}
				if (infoTypes.Contains("hiddenUsers"))
				{
					info["hiddenUsers"] = new Dictionary<string, object>(hidden);
				}
				if (infoTypes.Contains("readers"))
				{
					Dictionary<string, object> readers = new Dictionary<string, object>();
					foreach (KeyValuePair<string, object> reader in conversation.Readers)
					{
						if (readerIds.Count == 0 || readerIds.Contains(reader.Key))
						{
							readers[reader.Key] = reader.Value;
						}
					}
					info["readers"] = readers;
				}
				answer[id] = info;
			}
			return Ok(answer);
		}

		static Dictionary<string, object> Describe(Conversation conversation)
		{
			return new Dictionary<string, object>
			{
				{ "snid", 0L },
				{ "gameID", conversation.GameId },
				{ "creator", conversation.Creator },
				{ "creationTime", conversation.Created },
				{ "modifiedTime", conversation.Modified },
				{ "subscribers", new Dictionary<string, object>(conversation.Subscribers) }
			};
		}

		static Dictionary<string, object> HiddenBy(Conversation conversation, string viewer)
		{
			Dictionary<string, object> hidden;
			if (!conversation.HiddenBy.TryGetValue(viewer ?? string.Empty, out hidden))
			{
				hidden = new Dictionary<string, object>();
				conversation.HiddenBy[viewer ?? string.Empty] = hidden;
			}
			return hidden;
		}

		static List<string> Texts(Dictionary<string, object> args, string name)
		{
			object value;
			List<string> texts = new List<string>();
			if (args.TryGetValue(name, out value) && value is List<object>)
			{
				foreach (object item in (List<object>)value)
				{
					texts.Add(Convert.ToString(item, CultureInfo.InvariantCulture));
				}
			}
			return texts;
		}

		static double Now()
		{
			return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() / 1000.0;
		}

		static Dictionary<string, object> Ok(object data)
		{
			return new Dictionary<string, object> { { "result", "ok" }, { "data", data } };
		}

		static Dictionary<string, object> Error(string type, string message)
		{
			return new Dictionary<string, object> { { "result", "error" }, { "error", new Dictionary<string, object> { { "type", type }, { "message", message } } } };
		}
	}
}
