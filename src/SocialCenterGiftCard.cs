/*
 * Binds one acceptable gift message from the inbox to a card. Initialize casts the model to the
 * base message, gift and expiry interfaces and takes the reward and the sender. If the sender is
 * unknown, it is fetched later through TryPrimeSender. Properties fall back to defaults when parts
 * are missing. AcceptGift hides the button, accepts the gift, plays the reward from the card's
 * position and asks the parent inbox content to remove the card.
 */
using System;
using Legacy.Wellezo.Dravalin.ZLocalization;
using UnityEngine;

public class SocialCenterGiftCard : SocialCenterBaseCard
{
	[NonSerialized]
	public SocialCenterInboxContent dialog;

	public UIButton AcceptButton;

	private BaseInboxMessage _message;

	private IAcceptableGiftInboxMessage _giftMessage;

	private IExpirableInboxMessage _expirableMessage;

	private Friend _friend;

	private ItemReward _reward;

	public Friend Friend
	{
		get
		{
			return _friend;
		}
	}

	public string Name
	{
		get
		{
			// With no sender yet, the localized default farm name is shown and Level gives -1.
			if (_friend == null)
			{
				return ZLoc.T("App", "Default_Farm_Name_1");
			}
			return _friend.FarmName;
		}
	}

	public int Level
	{
		get
		{
			if (_friend == null)
			{
				return -1;
			}
			return _friend.Level;
		}
	}

	public string Reason
	{
		get
		{
			return (_giftMessage != null) ? _giftMessage.Reason : string.Empty;
		}
	}

	/// <summary>
	/// Observed every second; returns 0 when the message is not expirable.
	/// </summary>
	[Observe(ObserveFrequency.Second)]
	public int secondsUntilExpiry
	{
		get
		{
			return (_expirableMessage != null) ? _expirableMessage.SecondsUntilExpiry : 0;
		}
	}

	public int GiftAmount
	{
		get
		{
			return _reward.Quantity;
		}
	}

	public string GiftIcon
	{
		get
		{
			return _reward.ProtoItem.icon;
		}
	}

	public bool IsAccepting
	{
		get
		{
			return !_message.IsActive;
		}
	}

	public bool ShouldShowExpiry
	{
		get
		{
			return (_expirableMessage != null) ? _expirableMessage.DoesExpire : false;
		}
	}

	public override void Initialize(ViewModelBase parent, params object[] models)
	{
		// Base setup runs only for a gift message or a null model; anything else leaves the card
		// unbound.
		if (models.Length >= 1 && (models[0] is IAcceptableGiftInboxMessage || models[0] == null))
		{
			base.Initialize(parent, models);
			dialog = (parent as SocialCenterInboxContent);
			_message = (models[0] as BaseInboxMessage);
			_giftMessage = (models[0] as IAcceptableGiftInboxMessage);
			_expirableMessage = (models[0] as IExpirableInboxMessage);
			if (_message != null)
			{
				_friend = _message.Sender;
				if (_friend == null)
				{
					// When the sender loads later, the callback stores it and renotifies all
					// bindings.
					_message.TryPrimeSender(delegate
					{
						_friend = _message.Sender;
						NotifyAllPropertiesChanged();
					});
				}
			}
			if (_giftMessage != null)
			{
				_reward = _giftMessage.Reward;
			}
			NotifyAllPropertiesChanged();
		}
	}

	public void OpenRichProfile()
	{
		if (_friend != null)
		{
			RichProfileDialog richProfileDialog = SVUIManager.Instance.OpenCustomDialog<RichProfileDialog>();
			if (richProfileDialog != null)
			{
				richProfileDialog.Initialize(null, _friend, null);
			}
		}
	}

	public void AcceptGift()
	{
		// Requires an active message, so once the message stops being active, a second tap does
		// nothing.
		if (_giftMessage != null && _message != null && _message.IsActive)
		{
			if (AcceptButton != null)
			{
				AcceptButton.gameObject.SetActive(false);
			}
			_giftMessage.AcceptGift();
			_giftMessage.Reward.DooberWithoutGrant(base.transform.position);
			// dialog is the parent cast to SocialCenterInboxContent, and the removal destroys this
			// card after a delay.
			dialog.RemoveInboxItem(base.gameObject, _message);
		}
	}
}
