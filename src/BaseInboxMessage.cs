using System;

/// <summary>
/// A message of the social center's inbox: who sent it, whether it is still active, whether the
/// player read (saw in the list) and opened (acted on) it. Messages of one kind share a generic
/// identifier, so a bundle can gather them.
/// </summary>
public abstract class BaseInboxMessage
{
	public abstract Friend Sender { get; }

	public abstract string SenderId { get; }

	public abstract bool IsActive { get; }

	public abstract string MessageId { get; }

	public abstract string GenericIdentifier { get; }

	/// <summary>
	/// Messages of a higher priority are listed first.
	/// </summary>
	public virtual int Priority
	{
		get { return 0; }
	}

	public bool IsRead { get; private set; }

	public bool IsOpened { get; private set; }

	public virtual void MarkRead()
	{
		IsRead = true;
	}

	public virtual void MarkOpened()
	{
		IsRead = true;
		IsOpened = true;
	}

	/// <summary>
	/// The message counts as unread again.
	/// </summary>
	protected void NotifyUnread()
	{
		IsRead = false;
	}

	/// <summary>
	/// Loads the sender's data when it is not known yet; the callback runs once Sender can be
	/// read (at once when it is known or there is no sender).
	/// </summary>
	public void TryPrimeSender(Action callback)
	{
		if (Sender != null || string.IsNullOrEmpty(SenderId) || SocialManager.Instance == null)
		{
			if (callback != null)
			{
				callback();
			}
			return;
		}
		SocialManager.Instance.GetGameDataForFriends(new System.Collections.Generic.List<string> { SenderId }, delegate
		{
			if (callback != null)
			{
				callback();
			}
		}, delegate
		{
			if (callback != null)
			{
				callback();
			}
		}, false);
	}
}
