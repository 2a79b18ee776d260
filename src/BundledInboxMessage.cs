/*
 * Presents a group of inbox messages as one message, identified by the bundle id. AddMessage
 * admits a message only if CanAddMessage passes, stores it under its own MessageId, marks it read
 * and refreshes BaseMessage. BaseMessage supplies the bundle's sender and priority. The bundle
 * counts as active while any inner message is active, and DropInactiveMessages removes the
 * inactive ones. Marking the bundle read or opened passes the mark down to every inner message.
 */
using System.Collections.Generic;

using UnityEngine;

public class BundledInboxMessage : BaseInboxMessage {
	private string _bundleId;
	/// <summary>
	/// Keyed by each inner message's MessageId, so a given id is held at most once.
	/// </summary>
	protected Dictionary<string,BaseInboxMessage> _innerMessages = new Dictionary<string,BaseInboxMessage>();

	public BundledInboxMessage(string bundleId) {
		_bundleId = bundleId;
	}

	public override Friend Sender {
		get { return BaseMessage != null ? BaseMessage.Sender : null; }
	}
	public override string SenderId {
		get { return BaseMessage != null ? BaseMessage.SenderId : null; }
	}

	public override bool IsActive {
		get {
			foreach (BaseInboxMessage innerMessage in _innerMessages.Values) {
				if (innerMessage.IsActive) {
					return true;
				}
			}

			return false;
		}
	}

	public BaseInboxMessage BaseMessage { get; set; }

	public override string MessageId { get { return _bundleId; }  }

	public override string GenericIdentifier { get { return MessageId; } }

	public override int Priority {
		// With no inner messages, falls back to the base class priority.
		get { return BaseMessage != null ? BaseMessage.Priority : base.Priority; }
	}

	public override void MarkRead() {
		base.MarkRead();
		MarkInnerMessagesRead();
	}

	public override void MarkOpened() {
		base.MarkOpened();

		foreach (BaseInboxMessage innerMessage in _innerMessages.Values) {
			innerMessage.MarkOpened();
		}
	}

	public bool ContainsKey(string key) {
        return _innerMessages.ContainsKey(key);
    }

    public virtual bool CanAddMessage(BaseInboxMessage message) {
        // A message joins only if its GenericIdentifier equals this bundle's id and its MessageId
        // is not already stored, so the Add in AddMessage never meets a duplicate key.
        return message.GenericIdentifier == MessageId &&
               !_innerMessages.ContainsKey(message.MessageId);
    }

    public virtual bool AddMessage(BaseInboxMessage message) {
        if (CanAddMessage(message)) {
            _innerMessages.Add(message.MessageId, message);

            message.MarkRead();

            UpdateMessageList();
            NotifyUnread();
            return true;
        } else {
            return false;
        }
    }

	public bool DropInactiveMessages() {
		List<string> keysToRemove = new List<string>();
		foreach (KeyValuePair<string,BaseInboxMessage> pair in _innerMessages) {
			if (!pair.Value.IsActive) {
				keysToRemove.Add(pair.Key);
			}
		}

		foreach (string key in keysToRemove) {
			_innerMessages.Remove(key);
		}
		UpdateMessageList();

		return keysToRemove.Count > 0;
	}

	/// <summary>
	/// BaseMessage becomes the first value the dictionary enumerates, or null once the bundle is
	/// empty.
	/// </summary>
	protected virtual void UpdateMessageList() {
		if (_innerMessages.Count == 0) {
			BaseMessage = null;
			return;
		}

		foreach (BaseInboxMessage message in _innerMessages.Values) {
			BaseMessage = message;
			break;
		}
	}

	private void MarkInnerMessagesRead() {
		foreach (BaseInboxMessage innerMessage in _innerMessages.Values) {
			innerMessage.MarkRead();
		}
	}
}
