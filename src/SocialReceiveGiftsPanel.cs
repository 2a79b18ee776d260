/*
 * Shows the social gifts a player has received from friends in a scrolling list, and lets them
 * accept one gift at a time or all of them at once. On Start it takes the gift list cached by the
 * parent SocialGiftDialog. It builds one FriendCell per gift whose sender is a known friend,
 * either right away or once FriendsDataUpdated reports friend data. Taps on a cell's accept button
 * arrive at OnTapCell, while OnClickAccept accepts every remaining gift; both check inventory
 * caps, grant the gift, play a reward effect and log a stat. When nothing acceptable is left,
 * CloseAfterDelay sets _closing, which blocks further taps, and Update later switches the parent
 * to its send tab.
 */
using UnityEngine;
using System.Collections.Generic;
using Legacy.Wellezo.Dravalin.MarketV2Entity;

public class SocialReceiveGiftsPanel : UIBinderBase
{	
	[BindableProperty(BindableProperty.PropertyType.Property)]
	public string bindSocialGiftId;
	public string statPhylumOverride;	
	/// <summary>
	/// When this field is non-empty, OnBind copies it into _socialGiftId and does not read the
	/// bound property at all.
	/// </summary>
	public string SocialGiftIdOverride; // If the string is defined, then this value will be used instead of the bind

	public UIScrollView draggablePanel;
	public UIGrid itemGrid;
	public GameObject scrollHitZone;
	public Transform spinner;
	public GameObject CellPrefab;
	public UILabel TitleLabel;
	public UILabel CountLabel;
	public UIButton AcceptButton;
	public GameObjectSwitch IconSwitch;

	public const string SOCIAL_GIFT_ICON_KEY = "SocialGift";

	/// <summary>
	/// Set only by SetupFriends; Update keeps re-enabling AcceptButton while this is true, so the
	/// button stays disabled until the list has been built.
	/// </summary>
	protected bool _friendsLoaded;
	protected float _closeDelaySeconds = 1.2f;
	protected bool _closing;
	protected bool _closeStarted;
	protected float _closeTime;
	/// <summary>
	/// Running count of the gift item, read once in Start and raised by each single accept in
	/// OnTapCell, so later taps check the cap against the updated total.
	/// </summary>
	protected int _giftCount;
	protected string _socialGiftId;
	
	protected SocialGiftDialog _parentController;
	protected SocialGiftManager _giftingManager;
	protected List<MarketV2EntitySocial> _gifts;
	protected List<FriendCell> _friendCells;
	
	protected override void Start()
	{
		base.Start();
		
		_giftingManager = SocialGiftManager.Instance;
		_parentController = NGUITools.FindInParents<SocialGiftDialog>(gameObject);
		// If the cache is null or empty, no list is built here; SetupFriends runs only after
		// friend data arrives.
		_gifts = _parentController.GiftsCache;
		
		StatOpen();
		
		AcceptButton.isEnabled = false;
		
		if (spinner != null)
		{
			spinner.GetComponent<FadeGroup>().Alpha = 1f;
		}
		
		TormeVexNotifications.FriendsDataUpdated += this.OnFriendsDataUpdated;
		
		if (_gifts != null && _gifts.Count > 0)
		{
			SetupFriends();
		}
		
		SVInventory inv = SVPlayer.Instance.GetInventory("currency");
		// Uses the _socialGiftId set by OnBind, so OnBind needs to have run before Start reaches
		// this line.
		_giftCount = inv.GetCount(_socialGiftId);		
	}
	
	protected virtual void StatOpen()
	{
		int cnt = SVAlertManager.NumAlertsForCategory("sendGifts");
		// statPhylumOverride replaces the default "gifting" phylum when it is non-empty; cnt is
		// the number of pending "sendGifts" alerts.
		StatManager.Instance.TrackCount("hud_clicks", "social", (string.IsNullOrEmpty(statPhylumOverride)) ? "gifting" : statPhylumOverride, "gift_accept", "view", cnt.ToStringInvariant(), 1);
		StatManager.Instance.TrackSocialGifting("gift_accept", "view", cnt.ToStringInvariant());
	}
	
	private void Update()
	{
		if (spinner != null)
		{
			Vector3 r = spinner.localEulerAngles;
			// Turns the spinner one full clockwise turn every 1.5 seconds; at 60 fps, deltaTime is
			// about 0.0167, which gives about 4 degrees per frame.
			r.z -= ((Time.deltaTime * 360) / 1.5f);
			spinner.localEulerAngles = r;
		}
		
		if (_friendsLoaded)
		{
			AcceptButton.isEnabled = true;
		}
		
		if (_closing)
		{
			// _closeStarted makes TransitionDialog run only once after the delay set by
			// CloseAfterDelay has passed.
			if (!_closeStarted)
			{
				if (Time.time >= _closeTime)
				{
					TransitionDialog();
				}
			}
		}
	}
	
	protected virtual void TransitionDialog()
	{
		_parentController.TransitionToGiftingTab(_parentController.GiftingSendTab);
		_closeStarted = true;
	}
	
	protected override void HandlePropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
	{
		// bindSocialGiftId holds the name of the bound property, so only changes to that property
		// trigger a rebind.
		if (e != null && e.PropertyName == bindSocialGiftId)
			OnBind();
	}
	
	protected override void OnBind()
	{
		// Check for an override
		if (SocialGiftIdOverride.IsNullOrEmpty())
		{
			_socialGiftId = GetPropertyValue<string>(bindSocialGiftId);
		}
		else
		{
			_socialGiftId = SocialGiftIdOverride;
		}
	}
	
	protected override void OnDestroy()
	{
		TormeVexNotifications.FriendsDataUpdated -= this.OnFriendsDataUpdated;
	}
	
	private void OnFriendsDataUpdated(bool error)
	{
		if (error)
		{
			// On a friend-query error, the panel is closed and replaced by a localized error
			// dialog.
			SVUIManager.Instance.CloseDialog(gameObject, false);
			SVGenericDialog.Open(
				Legacy.Wellezo.Dravalin.ZLocalization.ZLoc.T("Dialogs", "Error"), 
				Legacy.Wellezo.Dravalin.ZLocalization.ZLoc.T("App", "fb_friends_query_error"),
				Legacy.Wellezo.Dravalin.ZLocalization.ZLoc.T("Dialogs", "OK"));
		}
		else
		{
			SetupFriends(false);
		}
	}
	
	private MarketV2EntitySocial FindGift(string pid)
	{
		foreach (MarketV2EntitySocial gift in _gifts)
		{
			// Returns the first gift from this owner; OnTapCell removes accepted gifts from
			// _gifts, so a later lookup can reach that owner's next gift.
			if (gift.OwnerId == pid)
				return gift;
		}
		return null;
	}
	
	private FriendCell FindFriendCell(string pid)
	{
		foreach (FriendCell cell in _friendCells)
		{
			// Skips cells whose accept button is inactive, so only cells still waiting to be
			// accepted are returned.
			if (cell.Friend.PlayerID == pid && cell.AcceptButton.gameObject.activeSelf)
				return cell;
		}
		return null;
	}
	
	private void SetupFriends(bool error)
	{
		if (error)
		{
			return;
		}

		// Falls back to the parent's cache when Start found no gifts, then builds the list only if
		// a list now exists.
		_gifts = _gifts ?? _parentController.GiftsCache;
		if (_gifts == null)
		{
			return;
		}

		SetupFriends();
	}
	
	private void SetupFriends()
	{
		TormeVexNotifications.FriendsDataUpdated -= this.SetupFriends;
		
		// Once a close is pending, the list is not rebuilt.
		if (!_closing)
		{
			_friendsLoaded = true;
			
			if (spinner != null)
			{
				spinner.GetComponent<FadeGroup>().Alpha = 0f;
				spinner = null;
			}
			
			// clear any previous entries
			while (itemGrid.transform.childCount > 0)
			{
				Transform t = itemGrid.transform.GetChild(0);
				// Detaching the child first makes childCount drop right away; Unity destroys
				// objects only at the end of the frame, so without this the loop would keep
				// finding the same child.
				t.parent = null;
				NGUITools.Destroy(t.gameObject);
			}
			
			_friendCells = new List<FriendCell>(0);
			int numAlreadyGifted = 0;
			string lastFriendName = string.Empty;
			
			List<string> ownerIds = new List<string>(0);
			
			foreach (MarketV2EntitySocial gift in _gifts)
			{
				Friend friend = SocialManager.Instance.GetFriendByPID(gift.OwnerId, false);
				if (friend == null || ownerIds.Contains(gift.OwnerId))
					continue;
				
				// Keeps the FarmName of the first gift whose owner is a known friend; ownerIds
				// skips repeat owners.
				lastFriendName = lastFriendName.Length > 0 ? lastFriendName : friend.FarmName;
				ownerIds.Add(gift.OwnerId);
			}

			int imageIdx = 0;
			foreach (MarketV2EntitySocial gift in _gifts)
			{
				// imageIdx advances even when SetupGift skips an unknown sender, so cell names can
				// have gaps.
				SetupGift(imageIdx++, gift);
			}

			// update labels
			string keyTitle = "FriendsAccept";
			// With one gift, giftsSent is 0 and the singular text is used; with three gifts it is
			// 2 and goes into the "count" argument.
			int giftsSent = _gifts.Count - 1;
			IconSwitch.SetState(SOCIAL_GIFT_ICON_KEY);
			TitleLabel.text = Legacy.Wellezo.Dravalin.ZLocalization.ZLoc.T2("Dialogs", keyTitle + "_title");
			bool hasThank = numAlreadyGifted > 0;
			if (hasThank)
			{
				keyTitle += "_thank";
			}
			if (giftsSent < 1)
			{
				CountLabel.text = Legacy.Wellezo.Dravalin.ZLocalization.ZLoc.T2("Dialogs", keyTitle + "_desc_singular", "friendName", lastFriendName);
			}
			else
			{
				CountLabel.text = Legacy.Wellezo.Dravalin.ZLocalization.ZLoc.T2("Dialogs", keyTitle + "_desc", "friendName", lastFriendName, "count", giftsSent);
			}

			// Repositions the grid and resets the scroll position after the cells have been
			// replaced, so the list starts at its top.
			UIHelper.ForceRepositionGrid(gameObject, itemGrid);
			draggablePanel.ResetPosition();
			
			UILabel buttonLabel = AcceptButton.GetComponentInChildren<UILabel>();
			string gKeyBtn = "FriendsAccept_button";
			if (hasThank)
			{
				gKeyBtn = "FriendsAcceptAndThank_button";
			}
			if (buttonLabel != null)
			{
				buttonLabel.text = Legacy.Wellezo.Dravalin.ZLocalization.ZLoc.T2("Dialogs", gKeyBtn);
			}
		}
	}
	
	private void SetupGift(int idx, MarketV2EntitySocial gift)
	{
		Friend friend = SocialManager.Instance.GetFriendByPID(gift.OwnerId, false);
		// Gifts from senders that SocialManager does not know get no cell, so _friendCells can be
		// shorter than _gifts.
		if (friend != null)
		{
			SocialGiftManager.Instance.MarkMarketItemViewed(gift);
			
			FriendCell cell = NGUITools.AddChild(itemGrid.gameObject, CellPrefab.gameObject).GetComponent<FriendCell>();
			ProtoInventoryItem item = PelneVexDatabase.GetDataByTypeAndId<ProtoInventoryItem>(_socialGiftId);
			
			// Have the cell forward NGUI events ot the scroll panel
			cell.SetupForwardEvents(scrollHitZone);
			
			// a bit of fanciness
			UIButtonMessage msg = cell.AcceptButton.gameObject.AddComponent<UIButtonMessage>();
			// This routes presses of the cell's accept button to OnTapCell on this panel, passing
			// the button's GameObject.
			msg.target = gameObject;
			msg.functionName = "OnTapCell";
			
			// Update the icon, if exists
			GameObjectSwitch ic = cell.AcceptButton.GetComponentInChildren<GameObjectSwitch>();
			if (ic != null)
			{
				ic.SetState(SocialHelpManager.kGift, item != null ? item.icon : null);
				if (ic.Background != null)
				{
					// The background is shown only when the gift holds more than one item.
					ic.Background.SetActive(gift.Amount > 1);
				}
			}
			
			// Set up the cell
			cell.Setup(friend, FriendCell.State.ACCEPT_GIFT, gift.Amount, true, gift.IsFirstTimeGift);
			cell.SetExpiry(SocialGiftManager.Instance.GetEntityExpirationForReceiver(gift));
			
			//Set name to line things up correctly
			cell.gameObject.name = string.Format("{0:0000}", idx);
			
			_friendCells.Add(cell);
		}
	}
	
	private void CloseAfterDelay(float delay)
	{
		_closing = true;
		_closeStarted = false;
		// Update compares Time.time against _closeTime; with the default 1.2 s, a call at time 10
		// transitions at or after 11.2.
		_closeTime = Time.time + delay;
	}
	
	private void OnClickAccept(GameObject target)
	{
		if (!_closing)
		{
			if (AnyAcceptableGiftsRemaining())
			{
				int acceptCount = 0;
				
				SVInventory inv = SVPlayer.Instance.GetInventory("currency");
				// For sunshine gifts, a speed seed inventory already at its cap opens the cap
				// dialog and grants nothing at all.
				if (_parentController.DestinationLabel == SocialGiftManager.DestinationType.SUNSHINE && inv.IsAtInventoryCap("speedseed"))
				{
						SVUIManager.Instance.OpenCustomDialog<SpeedSeedInventoryCapDialog>();
						return;
				}
				foreach (MarketV2EntitySocial gift in _gifts)
				{
					FriendCell cell = FindFriendCell(gift.OwnerId);
					if (cell != null &&
					    !gift.IsExpired() &&
					    cell.AcceptButton.gameObject.activeSelf)
					{
						// A gift that would overflow its item's cap is skipped and stays
						// acceptable; for example, a count of 95 plus an amount of 10 exceeds a
						// max of 100.
						if(inv.GetCount(gift.ItemId) + gift.Amount > inv.GetMaxValue(gift.ItemId))
						{
							continue;	
						}
						Friend friend = SocialManager.Instance.GetFriendByPID(gift.OwnerId, false);
						cell.Setup(friend, FriendCell.State.ACCEPTED_GIFT, 0, true, false);
						UIHelper.DooberReward(gift.ItemId, gift.Amount, cell.ReceivedGroup.transform.position, 0, false, false, false, false, false, true);
						
						// Unlike OnTapCell, this loop does not remove granted gifts from _gifts.
						gift.GrantAndClose();
						++acceptCount;
					}
				}
				
				StatManager.Instance.TrackCount("hud_clicks", "social", (string.IsNullOrEmpty(statPhylumOverride)) ? "gifting" : statPhylumOverride, "gift_accept", "click_accept_all", "" + acceptCount, 1);
				
				SVGameNotifications.RaiseFriendGiftAccepted();
				
				CloseAfterDelay(_closeDelaySeconds);
			}
			else
			{
				// If nothing is left to accept, the button moves straight to the send tab without
				// a delay.
				TransitionDialog();
			}
		}
	}
	
	private bool AnyAcceptableGiftsRemaining()
	{
		// A cell counts only if a gift is still found for its friend, that gift has not expired,
		// and the cell's button is still active.
		foreach (FriendCell cell in _friendCells)
		{
			MarketV2EntitySocial gift = FindGift(cell.Friend.PlayerID);
			if (gift != null &&
			    !gift.IsExpired() &&
			    cell.AcceptButton.gameObject.activeSelf)
			{
				return true;
			}	
		}
		return false;
	}
	
	private void OnTapCell(GameObject target)
	{
		if (!_closing)
		{
			UIButton button = target.GetComponent<UIButton>();
			if (button != null)
			{
				foreach (FriendCell cell in _friendCells)
				{
					if (button == cell.AcceptButton)
					{
						MarketV2EntitySocial gift = FindGift(cell.Friend.PlayerID);
						if (gift != null &&
						    !gift.IsExpired() &&
						    cell.AcceptButton.gameObject.activeSelf)
						{
							SVInventory inv = SVPlayer.Instance.GetInventory("currency");
							// Only speed seed gifts are stopped by the cap check; other items at
							// their cap carry on to the grant below.
							if (inv.IsAtInventoryCap(gift.ItemId) || _giftCount + gift.Amount > inv.GetMaxValue(gift.ItemId))
							{
								if (gift.ItemId == "speedseed")
								{
									SVUIManager.Instance.OpenCustomDialog<SpeedSeedInventoryCapDialog>();
									return;
								}
							}
							_giftCount = _giftCount + gift.Amount;
							Friend friend = SocialManager.Instance.GetFriendByPID(gift.OwnerId, false);
							cell.Setup(friend, FriendCell.State.ACCEPTED_GIFT, 0, true, false);
							gift.GrantAndClose();
							UIHelper.DooberReward(gift.ItemId, gift.Amount, cell.ReceivedGroup.transform.position, 0, false, false, false, false, false, true);
							StatManager.Instance.TrackCount("hud_clicks", "social", (string.IsNullOrEmpty(statPhylumOverride)) ? "gifting" : statPhylumOverride, "gift_accept", "click_accept", "1", 1);
							
							// Removing the gift lets FindGift reach any further gift from the same
							// owner.
							_gifts.Remove(gift);
							
							SVGameNotifications.RaiseFriendGiftAccepted();
							
							if (!AnyAcceptableGiftsRemaining())
							{				
								CloseAfterDelay(_closeDelaySeconds);
							}
							
							// Stops after the first matching cell, so one tap accepts one gift.
							break;
						}
					}
				}
			}
		}
	}
}
