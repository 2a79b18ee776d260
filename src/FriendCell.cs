using UnityEngine;

/// <summary>
/// One friend in a friends list (invite, gifting, request and pick-friends lists, the visit HUD):
/// the friend's picture, name, level and likes, and the buttons and check boxes of the state the
/// list shows it in.
/// </summary>
public class FriendCell : MonoBehaviour
{
	/// <summary>
	/// What the cell offers for the friend.
	/// </summary>
	public enum State
	{
		EMPTY,
		INVITE,
		SEND_GIFT,
		SENT_GIFT,
		ACCEPT_GIFT,
		ACCEPTED_GIFT,
		MFS
	}

	public delegate void ToggleCheckBoxHandler(bool isChecked, FriendCell cell);

	public MaskedProfilePicture ProfilePicture;

	public UILabel nameLabel;

	public UILabel levelLabel;

	public UILabel LikesAmount;

	public GameObject LikedState;

	public UIButton LikeButton;

	public UIButton InviteButton;

	public UIButton AcceptButton;

	/// <summary>
	/// Shown once the gift was accepted or sent.
	/// </summary>
	public GameObject ReceivedGroup;

	public UILabel CountLabel;

	public UILabel ExpiryLabel;

	public UIToggle GiftingCheckBox;

	public UIToggle MFSCheckBox;

	public UILabel MFSStatusLabel;

	public UISprite allianceBanner;

	/// <summary>
	/// Shown for a first-time gift.
	/// </summary>
	public GameObject SpecialFirstTimeGroup;

	/// <summary>
	/// Shown when the gift can be bought instead of accepted.
	/// </summary>
	public GameObject PurchaseGroup;

	/// <summary>
	/// Whether tapping the cell opens the friend's menu.
	/// </summary>
	public bool EnableContextMenu;

	/// <summary>
	/// Called when the pick-friends check box changes.
	/// </summary>
	public ToggleCheckBoxHandler OnToggleCheckbox;

	public Friend Friend { get; private set; }

	public State CurrentState { get; private set; }

	/// <summary>
	/// When the offered gift expires (unix seconds), 0 for none.
	/// </summary>
	private long _expiry;

	private void Start()
	{
		if (MFSCheckBox != null)
		{
			EventDelegate.Add(MFSCheckBox.onChange, OnMFSCheckBoxChanged);
		}
	}

	private void Update()
	{
		if (ExpiryLabel != null && _expiry > 0)
		{
			long left = _expiry - SVTime.CurrentUnix();
			ExpiryLabel.text = left > 0 ? SVTime.SecondsAsFormattedString(left) : string.Empty;
		}
	}

	private void OnMFSCheckBoxChanged()
	{
		if (OnToggleCheckbox != null)
		{
			OnToggleCheckbox(MFSCheckBox.value, this);
		}
	}

	private void OnClick()
	{
		if (EnableContextMenu && Friend != null)
		{
			RichProfileDialog.Open(Friend);
		}
	}

	/// <summary>
	/// Shows the friend in this state; count is the gift count shown.
	/// </summary>
	public void Setup(Friend friend, State state, int count, bool usePurchase = false, bool isSpecialFirstTime = false)
	{
		Friend = friend;
		if (friend != null)
		{
			if (nameLabel != null)
			{
				nameLabel.text = friend.isAppUser ? friend.FarmName : friend.Name;
			}
			if (levelLabel != null)
			{
				levelLabel.text = WellezoConvert.ToStringInvariant(friend.Level);
			}
			if (LikesAmount != null)
			{
				LikesAmount.text = WellezoConvert.ToStringInvariant(friend.NumLikes);
			}
			if (ProfilePicture != null)
			{
				ProfilePicture.CleanupLoadedPicture();
				if (gameObject.activeInHierarchy)
				{
					ProfilePicture.StartLoadPicture(friend.Picture, friend.IsUsingCustomAvatar());
					ProfilePicture.ShowDefault(friend.GetMappedDefaultPictureIcon());
				}
			}
		}
		if (CountLabel != null)
		{
			CountLabel.text = count > 0 ? WellezoConvert.ToStringInvariant(count) : string.Empty;
		}
		if (PurchaseGroup != null)
		{
			PurchaseGroup.SetActive(usePurchase && state == State.ACCEPT_GIFT);
		}
		if (SpecialFirstTimeGroup != null)
		{
			SpecialFirstTimeGroup.SetActive(isSpecialFirstTime);
		}
		SetState(state);
	}

	/// <summary>
	/// Shows the buttons of this state.
	/// </summary>
	public void SetState(State state)
	{
		CurrentState = state;
		SetActive(InviteButton, state == State.INVITE);
		SetActive(AcceptButton, state == State.ACCEPT_GIFT);
		if (ReceivedGroup != null)
		{
			ReceivedGroup.SetActive(state == State.ACCEPTED_GIFT || state == State.SENT_GIFT);
		}
		if (GiftingCheckBox != null)
		{
			GiftingCheckBox.gameObject.SetActive(state == State.SEND_GIFT);
		}
		if (MFSCheckBox != null)
		{
			MFSCheckBox.gameObject.SetActive(state == State.MFS);
		}
		if (MFSStatusLabel != null)
		{
			MFSStatusLabel.gameObject.SetActive(state == State.MFS);
		}
		if (state != State.ACCEPT_GIFT)
		{
			_expiry = 0;
		}
	}

	private static void SetActive(UIButton button, bool active)
	{
		if (button != null)
		{
			button.gameObject.SetActive(active);
		}
	}

	public void SetExpiry(long expiry)
	{
		_expiry = expiry;
	}

	/// <summary>
	/// Drags on the cell and its buttons scroll the list's hit zone.
	/// </summary>
	public void SetupForwardEvents(GameObject scrollHitZone)
	{
		if (scrollHitZone == null)
		{
			return;
		}
		foreach (Collider collider in GetComponentsInChildren<Collider>(true))
		{
			UIForwardEvents forward = collider.GetComponent<UIForwardEvents>();
			if (forward == null)
			{
				forward = collider.gameObject.AddComponent<UIForwardEvents>();
			}
			forward.target = scrollHitZone;
			forward.onPress = true;
			forward.onDrag = true;
		}
	}
}
