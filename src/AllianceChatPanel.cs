using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The alliance chat, the community dialog's club tab (ChatPanelTab's target): the alliance's chat
/// conversation as message cells, the members' help requests posted to its notification
/// conversation as help cells (a cell's help button opens the helping-hand dialog for the member who
/// asked), and an input whose send button posts the text in the chat conversation.
/// </summary>
public class AllianceChatPanel : MonoBehaviour
{
	/// <summary>
	/// The chat action of a member's help request (SocialHelpRequest's message to the alliance);
	/// its payload is the serialized request.
	/// </summary>
	public const string HelpRequestAction = "notifSocialRequest";

	public UIGrid grid;

	/// <summary>
	/// A chat message's cell: its "Text" label shows the message.
	/// </summary>
	public GameObject messageCellPrefab;

	/// <summary>
	/// A help request's cell: its "Text" label shows what is asked, its "HelpButton" helps.
	/// </summary>
	public GameObject helpRequestCellPrefab;

	public UIInput input;

	private readonly AllianceChatController _chat = new AllianceChatController(AllianceChatConversationType.Chat);

	private readonly AllianceChatController _notifs = new AllianceChatController(AllianceChatConversationType.Notif);

	private readonly List<GameObject> _cells = new List<GameObject>();

	private void OnEnable()
	{
		AllianceChatController.ConversationChanged += OnConversationChanged;
		ShowMessages();
	}

	private void OnDisable()
	{
		AllianceChatController.ConversationChanged -= OnConversationChanged;
	}

	/// <summary>
	/// Keeps both conversations joined while the chat shows.
	/// </summary>
	private void Update()
	{
		_chat.Refresh(false);
		_notifs.Refresh(false);
	}

	/// <summary>
	/// Leaves the conversations this chat joined.
	/// </summary>
	private void OnDestroy()
	{
		if (_chat.Conversation != null)
		{
			_chat.Conversation.Unsubscribe();
		}
		if (_notifs.Conversation != null)
		{
			_notifs.Conversation.Unsubscribe();
		}
	}

	private void OnConversationChanged(AllianceChatConversationType type)
	{
		ShowMessages();
	}

	/// <summary>
	/// A cell for each shown message, oldest first: the chat's plain messages and the other
	/// members' help requests.
	/// </summary>
	private void ShowMessages()
	{
		foreach (GameObject cell in _cells)
		{
			Destroy(cell);
		}
		_cells.Clear();
		if (grid == null)
		{
			return;
		}

		List<SVConversationMessage> messages = new List<SVConversationMessage>();
		if (_chat.Conversation != null)
		{
			// Game messages (an action and its payload) are not typed text.
			messages.AddRange(_chat.Conversation.ReceivedMessages.FindAll(m => AllianceChatMessage.FromConversationMessage(m) == null));
		}
		if (_notifs.Conversation != null)
		{
			messages.AddRange(_notifs.Conversation.ReceivedMessages.FindAll(m => IsHelpRequest(m) && !SocialManager.IsMe(m.FromZid)));
		}
		messages.Sort((a, b) => a.CreationTime.CompareTo(b.CreationTime));

		foreach (SVConversationMessage message in messages)
		{
			if (message.Visibility != SVConversationMessage.MessageVisibility.Normal)
			{
				continue;
			}
			// The chat's shown messages are plain text; the notifications' are the help requests.
			AllianceChatMessage request = AllianceChatMessage.FromConversationMessage(message);
			if (request != null)
			{
				AddHelpRequestCell(request);
			}
			else
			{
				AddCell(messageCellPrefab, message.Text);
			}
		}
		grid.Reposition();
	}

	private static bool IsHelpRequest(SVConversationMessage message)
	{
		AllianceChatMessage chatMessage = AllianceChatMessage.FromConversationMessage(message);
		return chatMessage != null && chatMessage.Action == HelpRequestAction;
	}

	private GameObject AddCell(GameObject prefab, string text)
	{
		GameObject cell = NGUITools.AddChild(grid.gameObject, prefab);
		Transform label = cell.transform.Find("Text");
		if (label != null)
		{
			label.GetComponent<UILabel>().text = text;
		}
		_cells.Add(cell);
		return cell;
	}

	/// <summary>
	/// The request's cell: the item and amount asked; its help button opens the helping-hand
	/// dialog for the member who asked.
	/// </summary>
	private void AddHelpRequestCell(AllianceChatMessage message)
	{
		SocialHelpRequest request = new SocialHelpRequest();
		request.Deserialize(message.Payload ?? string.Empty);
		string requesterId = string.IsNullOrEmpty(request._requesterId) ? message.FromZid : request._requesterId;

		ProtoInventoryItem item = PelneVexDatabase.GetDataByTypeAndId<ProtoInventoryItem>(request._itemId ?? string.Empty);
		GameObject cell = AddCell(helpRequestCellPrefab, (item != null ? item.GetItemShortName() : request._itemId) + " x" + request._itemQty);
		Transform button = cell.transform.Find("HelpButton");
		if (button != null)
		{
			UIEventListener.Get(button.gameObject).onClick = go => OpenHelpingHand(requesterId);
		}
	}

	private void OpenHelpingHand(string requesterId)
	{
		HelpingHandDialog dialog = SVUIManager.Instance.OpenCustomDialog<HelpingHandDialog>();
		if (dialog != null)
		{
			dialog.RequesterId = requesterId;
		}
	}

	/// <summary>
	/// The send button: posts the input's text in the alliance chat; once posted the input is
	/// cleared and the conversation fetched again, so the message shows.
	/// </summary>
	public void OnSendClicked()
	{
		string text = input != null ? input.value : null;
		SVConversationInfo conversation = _chat.Conversation;
		if (string.IsNullOrEmpty(text) || conversation == null)
		{
			return;
		}
		conversation.SendMessage(text, new Dictionary<string, object>(), delegate(string error)
		{
			if (error != null)
			{
				AllianceManager.ShowErrorDialog(error);
				return;
			}
			if (this != null)
			{
				input.value = string.Empty;
				_chat.Refresh(true);
			}
		});
	}
}
