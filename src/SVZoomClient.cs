using System;
using System.Collections.Generic;
using System.Text;
using Legacy.Wellezo.Dravalin;
using Legacy.Wellezo.Dravalin.ZMiniJSON;
using UnityEngine;

/// <summary>
/// Short messages between players (and from services such as "AuctionService") through the game
/// server. Sending posts {"to", "message", "chat"} to {DapiUrl}/zoom/{playerId}/send; the client
/// polls {DapiUrl}/zoom/{playerId}/messages, which answers {"messages": [{"from", "message",
/// "chat"}]} and forgets what it handed out. Messages from added friends (or services) raise
/// MessageReceived, chat messages ChatMessageReceived.
/// </summary>
public class SVZoomClient : MonoBehaviour
{
	const float kPollSeconds = 10f;

	public static SVZoomClient Instance;

	/// <summary>
	/// A message from a friend or service: sender, text.
	/// </summary>
	public event Action<string, string> MessageReceived;

	/// <summary>
	/// A chat message from a friend: sender, text.
	/// </summary>
	public event Action<string, string> ChatMessageReceived;

	readonly HashSet<string> _friends = new HashSet<string>();
	float _nextPoll;
	bool _polling;

	void Awake()
	{
		Instance = this;
	}

	void OnDestroy()
	{
		if (Instance == this)
		{
			Instance = null;
		}
	}

	/// <summary>
	/// Accepts messages from this sender from now on.
	/// </summary>
	public void AddFriend(string friendId, bool chat)
	{
		_friends.Add(friendId);
	}

	public void SendChatMessageToFriend(string friendId, string message)
	{
		Dictionary<string, object> body = new Dictionary<string, object> { { "to", friendId }, { "message", message }, { "chat", true } };
		HTTP.Request request = new HTTP.Request("POST", Url("send"), Encoding.UTF8.GetBytes(Json.Serialize(body)));
		request.headers.Add("Content-Type", "application/json");
		request.Send();
	}

	static string Url(string action)
	{
		return WellezoConstants.DapiUrl.TrimEnd('/') + "/zoom/" + Uri.EscapeDataString(SVGameManager.PlayerIDString ?? string.Empty) + "/" + action;
	}

	void Update()
	{
		if (_polling || Time.realtimeSinceStartup < _nextPoll || !NetStatus.IsOnline())
		{
			return;
		}

		_nextPoll = Time.realtimeSinceStartup + kPollSeconds;
		_polling = true;
		new HTTP.Request("GET", Url("messages")).Send(r =>
		{
			_polling = false;
			Dictionary<string, object> json = r.response != null && r.response.status == 200 ? Json.Deserialize(r.response.Text) as Dictionary<string, object> : null;
			List<object> messages = json != null ? json.GetList<object>("messages") : null;
			if (messages == null)
			{
				return;
			}

			foreach (object entry in messages)
			{
				Dictionary<string, object> message = entry as Dictionary<string, object>;
				if (message != null)
				{
					Deliver(message.GetOrDefault("from", string.Empty), message.GetOrDefault("message", string.Empty), message.GetOrDefault("chat", false));
				}
			}
		});
	}

	void Deliver(string from, string message, bool chat)
	{
		if (chat)
		{
			if (ChatMessageReceived != null)
			{
				ChatMessageReceived(from, message);
			}
		}
		else if (_friends.Contains(from) && MessageReceived != null)
		{
			MessageReceived(from, message);
		}
	}
}
