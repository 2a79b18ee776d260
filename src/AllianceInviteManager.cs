using System;
using System.Collections.Generic;

/// <summary>
/// Invites friends to the player's alliance: each invite is a private message to the friend,
/// naming the alliance.
/// </summary>
public static class AllianceInviteManager
{
	/// <summary>
	/// The conversation each player receives alliance invites in, by player id.
	/// </summary>
	public const string ConversationIdFormat = "allianceInvites_{0}";

	public const string InviteText = "allianceInvite";

	private static SVPrivateMessenger _messenger;

	private static SVPrivateMessenger Messenger
	{
		get
		{
			if (_messenger == null)
			{
				_messenger = new SVPrivateMessenger(ConversationIdFormat, SVPrivateMessenger.FetchHistoryMode.UnreadMessagesOnly, () => SVGameManager.PlayerIDString);
			}
			return _messenger;
		}
	}

	/// <summary>
	/// An invite to join an alliance.
	/// </summary>
	public class Invite : IGetConversationMessageData
	{
		public readonly string AllianceId;
		public readonly string AllianceName;

		public Invite(AllianceInfo alliance)
		{
			AllianceId = alliance.Id;
			AllianceName = alliance.Name;
		}

		public string GetText()
		{
			return InviteText;
		}

		public Dictionary<string, object> GetMetadata()
		{
			return new Dictionary<string, object>
			{
				{ "allianceId", AllianceId },
				{ "allianceName", AllianceName },
			};
		}
	}

	/// <summary>
	/// Sends the invite to the friend; the callback gets the error, null on success.
	/// </summary>
	public static void SendInvite(Friend friend, Invite invite, Action<string> callback)
	{
		Messenger.SendMessageTo(friend.PlayerID, invite, callback);
	}
}
