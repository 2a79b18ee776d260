// Stands in for the game's server: messages between players ({DapiUrl}/zoom/{playerId}/...).
using System;
using System.Collections.Generic;

namespace Server
{
	/// <summary>
	/// A mailbox per player. POST zoom/{sender}/send {"to", "message", "chat"} puts the message in
	/// the recipient's mailbox; GET zoom/{player}/messages answers {"messages": [{"from",
	/// "message", "chat"}]} and empties the mailbox.
	/// </summary>
	public class MessageService
	{
		readonly Dictionary<string, List<object>> m_mailboxes = new Dictionary<string, List<object>>();

		public void Answer(ServerExchange exchange)
		{
			string playerId = exchange.Part(2) ?? string.Empty;
			string action = exchange.Part(3);
			if (action == "send" && exchange.Method == "POST")
			{
				Dictionary<string, object> body = exchange.Json() as Dictionary<string, object>;
				string to = ServerJson.Text(body, "to");
				if (string.IsNullOrEmpty(to))
				{
					exchange.ReplyError(400, "no recipient");
					return;
				}
				object chat;
				Mailbox(to).Add(new Dictionary<string, object>
				{
					{ "from", playerId },
					{ "message", ServerJson.Text(body, "message") ?? string.Empty },
					{ "chat", body.TryGetValue("chat", out chat) && chat is bool && (bool)chat }
				});
				exchange.ReplyJson(200, new Dictionary<string, object>());
			}
			else if (action == "messages" && exchange.Method == "GET")
			{
				List<object> messages = Mailbox(playerId);
				m_mailboxes.Remove(playerId);
				exchange.ReplyJson(200, new Dictionary<string, object> { { "messages", messages } });
			}
			else
			{
				exchange.ReplyError(404, "zoom/{playerId}/send or messages");
			}
		}

		List<object> Mailbox(string playerId)
		{
			List<object> mailbox;
			if (!m_mailboxes.TryGetValue(playerId, out mailbox))
			{
				mailbox = new List<object>();
				m_mailboxes[playerId] = mailbox;
			}
			return mailbox;
		}
	}
}
