using Legacy.Wellezo.Dravalin.ZLocalization;
using System;
using UnityEngine;

/// <summary>
/// This is a control script for the Alliance or Co-op Member Card
/// </summary>
public class AllianceV2MemberCard : AllianceV2CommonPlayerCard
{
	/// <summary>
	/// Unity-assigned controls for an Alliance Member Card
	/// </summary>
	public GameObject IsLeaderIcon;

	public UILabel StarsLabel;

	public UILabel KnightsDonatedLabel;

	public UILabel LikesLabel;

	public SVButtonCallDelegate MoreOptionsButton;

	public SVButtonCallDelegate LikeButton;

	public SVButtonCallDelegate PicButton;

	public GameObject LikedGroup;

	public SVDialog SubPanelPrefab;

	public GameObject MiniContextPrefab;

	public GameObject MiniContextAnchor;

	/// <summary>
	/// The alliance icon displayed on the member card
	/// </summary>
	public UISprite IconClub;

	/// <summary>
	/// This is the dialog to display on "more options" click
	/// </summary>
	private GameObject _dialog;

	/// <summary>
	/// The visit farm panel
	/// </summary>
	private GameObject _visitpanel;

	private bool _disableButtons;

	/// <summary>
	/// An event that is called when the player closes the "more options" dialog without performing any action
	/// </summary>
	public Action MoreOptionsClosed;

	/// <summary>
	/// Sets or gets whether the member card can show alliance option buttons
	/// </summary>
	public bool DisableButtons
	{
		get
		{
			return _disableButtons;
		}
		set
		{
			_disableButtons = value;
			MoreOptionsButton.gameObject.SetActive(!_disableButtons);
			LikeButton.gameObject.SetActive(!_disableButtons);
		}
	}

	private void Awake()
	{
		MoreOptionsButton.Clicked += MoreOptionsButton_Clicked;
		LikeButton.Clicked += LikeButton_Clicked;
		PicButton.Clicked += ShowVisitFarm_Clicked;
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		// Destroys any open visit pop-up with the card, without closing the owning dialog.
		CloseVisit(doingVisit: false);
	}

	/// <summary>
	/// Used to initially populate the member card with data
	/// </summary>
	protected override void Refresh()
	{
		IsLeaderIcon.SetActive(IsLeader);
		StarsLabel.text = WellezoConvert.ToStringInvariant(Stars);
		KnightsDonatedLabel.text = WellezoConvert.ToStringInvariant(KnightsDonated);
		LikesLabel.text = LocalizeNumberOfLikes(PlayersThatLikeMe);
		IconClub.SetSprite(_alliance.BannerIcon);
		// The admin button is only offered when the viewing player belongs to this same co-op;
		// viewing another co-op's roster hides it.
		if (AllianceManager.CurrentAlliance == null || (AllianceManager.CurrentAlliance != null && AllianceManager.CurrentAlliance.Id != _alliance.Id))
		{
			MoreOptionsButton.gameObject.SetActive(value: false);
		}
		// The local player's own card gets no like, admin or visit controls, and returns early so
		// the liked-state check below is skipped.
		if (PlayerId == WellezoConvert.ToStringInvariant(SVGameManager.PlayerID))
		{
			MoreOptionsButton.gameObject.SetActive(value: false);
			LikeButton.gameObject.SetActive(value: false);
			BoxCollider picCollider = PicButton.GetComponent<BoxCollider>();
			if (picCollider != null)
			{
				picCollider.enabled = false;
			}
			return;
		}
		// A member with zero stars cannot be visited, so the picture stops taking clicks.
		if (Stars == 0L)
		{
			BoxCollider picCollider = PicButton.GetComponent<BoxCollider>();
			if (picCollider != null)
			{
				picCollider.enabled = false;
			}
		}
		SocialManager instance = SocialManager.Instance;
		// PlayerId is parsed as a 64-bit number here, so a non-numeric id throws.
		if (instance != null && instance.IsLiked(Convert.ToInt64(PlayerId)))
		{
			LikeButton.gameObject.SetActive(value: false);
			LikedGroup.gameObject.SetActive(value: true);
			// The like count can lag behind the local like state; showing at least 1 keeps the
			// label consistent with the liked badge.
			if (PlayersThatLikeMe == 0L)
			{
				LikesLabel.text = LocalizeNumberOfLikes(1L);
			}
		}
	}

	private void RefreshManager()
	{
		Manager.MyAlliancePanel.Refresh();
	}

	/// <summary>
	/// The player cancelled the "more options" button, so we will re-enable the button for a different action
	/// </summary>
	private void CancelledMoreOptions()
	{
		if (MoreOptionsButton != null)
		{
			MoreOptionsButton.gameObject.SetActive(value: true);
		}
	}

	/// <summary>
	/// Closes the "more options" dialog
	/// </summary>
	private void CloseMoreOptions()
	{
		if (_dialog != null)
		{
			SVUIManager.Instance.CloseDialog(_dialog);
			_dialog = null;
		}
		MoreOptionsButton.gameObject.SetActive(value: true);
		if (MoreOptionsClosed != null)
		{
			MoreOptionsClosed();
		}
	}

	/// <summary>
	/// This method should show an alliance admin window to kick or promote this member
	/// </summary>
	private void MoreOptionsButton_Clicked(SVButtonCallDelegate dispatchingComponent)
	{
		// Hides the admin button only once the admin panel is set up; if the dialog or its
		// component is missing the button stays usable.
		_dialog = SVUIManager.Instance.OpenDialog(SubPanelPrefab);
		if (!(_dialog != null))
		{
			return;
		}
		AllianceV2MemberCardAdmin adminCard = _dialog.GetComponent<AllianceV2MemberCardAdmin>();
		if (adminCard)
		{
			adminCard.Setup(_alliance, PlayerName, PlayerId, IsLeader, CancelledMoreOptions, RefreshManager);
			MoreOptionsButton.gameObject.SetActive(value: false);
		}
	}

	private void CloseVisit(bool doingVisit)
	{
		if (_visitpanel != null)
		{
			UnityEngine.Object.Destroy(_visitpanel);
			_visitpanel = null;
		}
		if (doingVisit)
		{
			// After a visit starts, the whole co-op dialog is closed as well as the pop-up.
			SVUIManager.Instance.CloseDialog(Manager.gameObject);
		}
	}

	private void ShowVisitFarm_Clicked(SVButtonCallDelegate dispatchingComponent)
	{
		// Only one visit pop-up exists at a time; repeated clicks while it is open do nothing.
		if (_visitpanel == null)
		{
			_visitpanel = NGUITools.AddChild(MiniContextAnchor.gameObject, MiniContextPrefab);
			AllianceV2MemberCardVisit visitCard = _visitpanel.GetComponent<AllianceV2MemberCardVisit>();
			if (visitCard)
			{
				visitCard.Setup(PlayerName, PlayerId, PlayersThatLikeMe, PlayerPictureUrl, Stars, _alliance.Id, CloseVisit);
			}
		}
	}

	/// <summary>
	/// Like the player for the local player. This will update the UI to remove the option
	/// </summary>
	private void LikeButton_Clicked(SVButtonCallDelegate dispatchingComponent)
	{
		FriendAppendBlobManager instance = FriendAppendBlobManager.Instance;
		// The UI only switches to liked when LikePlayer reports success.
		if (!(instance != null) || !instance.LikePlayer(Convert.ToInt64(PlayerId), null))
		{
			return;
		}
		LikeButton.gameObject.SetActive(value: false);
		LikedGroup.gameObject.SetActive(value: true);
		// Shows the count locally plus one rather than refetching, so with 4 likes the label reads
		// 5.
		LikesLabel.text = LocalizeNumberOfLikes(PlayersThatLikeMe + 1);
	}

	/// <summary>
	/// Returns the localized version of the number of likes from the database
	/// </summary>
	private string LocalizeNumberOfLikes(long count)
	{
		// The noun token takes the count as int so plurals can pick the right form; counts above
		// int range would wrap.
		ILocalizerToken proorder = ZLoc.TK("Dialogs", "AllianceCommon_Likes_Noun", string.Empty, (int)count);
		return ZLoc.T2("Dialogs", "AllianceCommon_Likes", "count", count, "likes", proorder);
	}

	/// <summary>
	/// This method assigns a child drag-catch control for a scroll view UI element. I have to do this because NGUI doesn't have auto-catch pass-through for this
	/// </summary>
	public void SetScrollableHitZone(GameObject hitZone)
	{
		if (!(hitZone != null))
		{
			return;
		}
		foreach (BoxCollider boxCollider in GetComponentsInChildren<BoxCollider>())
		{
			// Every collider on the card forwards press and drag to the hit zone so dragging on a
			// card still scrolls the list.
			UIForwardEvents forwardEvents = boxCollider.gameObject.AddComponent<UIForwardEvents>();
			forwardEvents.onPress = (forwardEvents.onDrag = true);
			forwardEvents.target = hitZone;
		}
	}

	public void OpenRichProfile()
	{
		Friend friendByPID = SocialManager.Instance.GetFriendByPID(PlayerId);
		// Only players already known as friends can open a rich profile; others are ignored.
		if (friendByPID == null)
		{
			return;
		}
		RichProfileDialog richProfileDialog = SVUIManager.Instance.OpenCustomDialog<RichProfileDialog>();
		if (richProfileDialog != null)
		{
			richProfileDialog.Initialize(null, friendByPID, _alliance);
		}
	}
}
