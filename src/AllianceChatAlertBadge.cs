using UnityEngine;

/// <summary>
/// Badges the alliance chat tab with the chat's new messages, while it listens.
/// </summary>
public class AllianceChatAlertBadge : MonoBehaviour
{
	public SVAlertBadge alertBadge;

	private bool _listening;

	/// <summary>
	/// Starts (and counts at once) or stops counting the chat's new messages; stopping clears the
	/// badge.
	/// </summary>
	public void ListenForChatChanges(bool listen)
	{
		if (listen == _listening)
		{
			return;
		}
		_listening = listen;
		if (listen)
		{
			SVConversationInfo.OnConversationMessageReceived += OnMessageReceived;
			AllianceChatController.ConversationChanged += OnConversationChanged;
			AlertUpdate();
		}
		else
		{
			SVConversationInfo.OnConversationMessageReceived -= OnMessageReceived;
			AllianceChatController.ConversationChanged -= OnConversationChanged;
			if (alertBadge != null)
			{
				alertBadge.UpdateNumAlerts(0);
			}
		}
	}

	private void OnDestroy()
	{
		ListenForChatChanges(false);
	}

	private void OnMessageReceived(SVConversationMessage message)
	{
		AlertUpdate();
	}

	private void OnConversationChanged(AllianceChatConversationType type)
	{
		AlertUpdate();
	}

	private void AlertUpdate()
	{
		if (this == null || alertBadge == null)
		{
			return;
		}
		SVConversationInfo chat = AllianceChatManager.ChatConversation;
		alertBadge.UpdateNumAlerts(chat != null ? chat.GetNewMessageCount() : 0);
	}
}
