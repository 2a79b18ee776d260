/*
 * Shows the friends who asked for gifts as a grid of checkable cells, and lets the player send
 * gifts to the checked ones or delete their requests. Start loads the requests and shows a
 * spinner. The grid is built at once if friends are already known, or else when the
 * friends-updated notification arrives. Checkbox clicks are routed back to the panel so that
 * UpdatedSendButton keeps the action and select buttons in step with the cells. A send sets
 * _waitingForSend and starts a timeout; a successful callback or the timeout sets _isClosing and,
 * after a short delay, moves the parent dialog to the receive or send tab.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Legacy.Wellezo.Dravalin.ZLocalization;
using UnityEngine;

public class GiftRequestsPanel : MonoBehaviour
{
	public UIScrollView draggablePanel;

	public UIGrid itemGrid;

	public GameObject scrollHitZone;

	public Transform spinner;

	public GameObject CellPrefab;

	public UILabel DescriptionLabel;

	public UIButton AcceptButton;

	public UIButton DeleteButton;

	public GameObject SelectAllButton;

	public GameObject DeselectAllButton;

	/// <summary>
	/// True from a send click until its callback runs or the timeout fires; it blocks repeated
	/// sends and keeps Accept disabled.
	/// </summary>
	private bool _waitingForSend;

	/// <summary>
	/// Set once a close has been scheduled, so that a later send callback or timeout leaves the
	/// panel alone.
	/// </summary>
	private bool _isClosing;

	/// <summary>
	/// The pending send timeout. It is killed when the send callback arrives, on destroy, and
	/// before a new send starts.
	/// </summary>
	private SchedulerProcess sendTimeoutSchedulerProcess;

	private FacebookGiftingManager _giftingManager;

	/// <summary>
	/// The pending requests. SetupFriends rebuilds the cells from this list, and OnClickDelete
	/// removes entries from it.
	/// </summary>
	private List<FacebookGiftingManager.Gift> _requests;

	/// <summary>
	/// One cell per request whose sender resolves to a friend, in request order; cells are looked
	/// up by the friend's user id.
	/// </summary>
	private List<FriendCell> _friendCells;

	/// <summary>
	/// Unix seconds at send start, used to report how long the send took.
	/// </summary>
	private long sendStartedTimestamp;

	private void Start()
	{
		_giftingManager = FacebookGiftingManager.Instance;
		_requests = _giftingManager.GetGiftRequests();
		// Both buttons stay disabled until SetupFriends has built the grid.
		AcceptButton.isEnabled = false;
		DeleteButton.isEnabled = false;
		if (spinner != null)
		{
			// SetupFriends later hides the spinner through this FadeGroup, so the component is
			// added if it is missing.
			if (spinner.gameObject.GetComponent<FadeGroup>() == null)
			{
				spinner.gameObject.AddComponent<FadeGroup>();
			}
			spinner.gameObject.SetActive(true);
			spinner.gameObject.GetComponent<FadeGroup>().Alpha = 1f;
		}
		// Subscribing before the friend-count check means friends data that arrives later still
		// builds the grid; when friends are already present, SetupFriends unsubscribes straight
		// away.
		TormeVexNotifications.FriendsDataUpdated += OnFriendsDataUpdated;
		if (DescriptionLabel != null)
		{
			DescriptionLabel.text = string.Empty;
		}
		if (SocialManager.Instance.SocialFriends.Count > 0)
		{
			SetupFriends();
		}
		// The view is reported together with the current number of send-gifts alerts.
		int key = SVAlertManager.NumAlertsForCategory("sendGifts");
		StatManager.Instance.TrackSocialGifting("gift_requests", "view", key.ToStringInvariant());
	}

	private void OnDestroy()
	{
		// Unsubscribing and killing the timeout keep either one from calling into a destroyed
		// panel.
		TormeVexNotifications.FriendsDataUpdated -= OnFriendsDataUpdated;
		if (sendTimeoutSchedulerProcess != null)
		{
			sendTimeoutSchedulerProcess.Kill();
		}
	}

	private void OnFriendsDataUpdated(bool error)
	{
		// On error the dialog closes and a generic error is shown; otherwise the requests are
		// reloaded before the grid is built.
		if (error)
		{
			SVUIManager.Instance.CloseDialog(base.gameObject);
			SVGenericDialog.Open(ZLoc.T("Dialogs", "Error"), ZLoc.T("App", "fb_friends_query_error"), ZLoc.T("Dialogs", "OK"));
		}
		else
		{
			_requests = _giftingManager.GetGiftRequests();
			SetupFriends();
		}
	}

	private void SetupFriends()
	{
		// Unsubscribing here makes the first friends update the only one that builds the grid;
		// later rebuilds come from OnClickDelete.
		TormeVexNotifications.FriendsDataUpdated -= OnFriendsDataUpdated;
		AcceptButton.isEnabled = true;
		DeleteButton.isEnabled = true;
		if (spinner != null)
		{
			// Clearing the field after hiding the spinner makes later rebuilds skip it.
			spinner.gameObject.GetComponent<FadeGroup>().Alpha = 0f;
			spinner = null;
		}
		// Unity's Destroy completes only at the end of the frame, so each child is detached first;
		// this lets childCount fall and keeps the loop from re-reading the same child.
		while (itemGrid.transform.childCount > 0)
		{
			Transform child = itemGrid.transform.GetChild(0);
			child.parent = null;
			NGUITools.Destroy(child.gameObject);
		}
		string fromName = string.Empty;
		if (_requests.Count > 0 && _requests[0].friend != null)
		{
			fromName = _requests[0].friend.FarmName;
		}
		// The description names the first sender and counts the rest. With 3 requests it names the
		// farm of requests[0] and says 2 others; with 0 or 1 request it uses the singular text,
		// with an empty name when there is no sender.
		if (_requests.Count <= 1)
		{
			DescriptionLabel.text = ZLoc.T2("Dialogs", "FriendsGiftRequest_desc_singular", "friendName", fromName);
		}
		else
		{
			DescriptionLabel.text = ZLoc.T2("Dialogs", "FriendsGiftRequest_desc", "friendName", fromName, "count", _requests.Count - 1, "others", ZLoc.TK("Dialogs", "FriendsGiftRequest_desc_Other", string.Empty, _requests.Count - 1));
		}
		_friendCells = new List<FriendCell>();
		foreach (FacebookGiftingManager.Gift request in _requests)
		{
			// A request whose sender is not among the friends gets no cell, so send and delete
			// skip it too.
			Friend friendByFBId = _giftingManager.GetFriend(request.fromId);
			if (friendByFBId == null)
			{
				continue;
			}
			AddFriendCell(friendByFBId, FriendCell.State.SEND_GIFT);
		}
		// Children have changed, so the grid is repositioned and the scroll position is reset.
		UIHelper.ForceRepositionGrid(base.gameObject, itemGrid);
		draggablePanel.ResetPosition();
	}

	private void AddFriendCell(Friend friend, FriendCell.State state)
	{
		GameObject gameObject = NGUITools.AddChild(itemGrid.gameObject, CellPrefab.gameObject);
		FriendCell component = gameObject.GetComponent<FriendCell>();
		// Cells start checked, so every request is selected by default.
		component.GiftingCheckBox.value = true;
		component.SetupForwardEvents(scrollHitZone);
		// A click on the checkbox calls OnFriendSlotSelected on this panel by message.
		UIButtonMessage uIButtonMessage = component.GiftingCheckBox.gameObject.AddComponent<UIButtonMessage>();
		uIButtonMessage.target = base.gameObject;
		uIButtonMessage.functionName = "OnFriendSlotSelected";
		component.Setup(friend, state, 0);
		// Names are zero-padded indexes, such as "0004" for the fifth cell, so alphabetical order
		// matches insertion order.
		gameObject.name = $"{_friendCells.Count:0000}";
		_friendCells.Add(component);
	}

	private void OnFriendSlotSelected(GameObject target)
	{
		// Ignored while a send is pending; the send callback refreshes the buttons itself.
		if (!_waitingForSend)
		{
			UpdatedSendButton();
		}
	}

	private FriendCell FindFriendCell(string fbid)
	{
		// A linear search by user id that returns the first match, or null.
		foreach (FriendCell friendCell in _friendCells)
		{
			if (friendCell.Friend.UserId == fbid)
			{
				return friendCell;
			}
		}
		return null;
	}

	private void OnClickSend(GameObject target)
	{
		if (_waitingForSend)
		{
			return;
		}
		// A timeout left over from an earlier send is killed and logged before a new one starts.
		if (sendTimeoutSchedulerProcess != null)
		{
			sendTimeoutSchedulerProcess.Kill();
			SVDebugLog.SplunkLogDynamicSampled("GiftRequestsPanel.OnClickSend sendTimeoutSchedulerProcess!=null, killed", string.Empty, string.Empty, SVDebugLog.SplunkSampleId.GiftRequestPanel_OnClickSend_TimeoutRunning);
		}
		List<string> checkedFBIDs = new List<string>();
		List<FacebookGiftingManager.Gift> uncheckedRequests = new List<FacebookGiftingManager.Gift>();
		// Requests are split by checkbox state; requests without a cell go into neither list.
		foreach (FacebookGiftingManager.Gift request in _requests)
		{
			FriendCell friendCell = FindFriendCell(request.fromId);
			if (friendCell == null)
			{
				continue;
			}
			if (friendCell.GiftingCheckBox.value)
			{
				checkedFBIDs.Add(request.fromId);
			}
			else
			{
				uncheckedRequests.Add(request);
			}
		}
		// Nothing is sent when no cell is checked.
		if (checkedFBIDs.Count == 0)
		{
			return;
		}
		_waitingForSend = true;
		UpdatedSendButton();
		// The timeout comes from runtime config with a default of 60 seconds; the scheduler takes
		// milliseconds, so 60 becomes 60000.
		int sendTimeoutSeconds = SVZRuntime.GetOrDefault("GiftRequestsPanelSendTimeoutSeconds", 60);
		sendTimeoutSchedulerProcess = SchedulerManager.Instance.Scheduler().CancellableOneTimeCallbackRelative(1000 * sendTimeoutSeconds, OnSendTimeout);
		StatManager.Instance.TrackSocialGifting("gift_send", "click_send", string.Empty + sendTimeoutSeconds);
		sendStartedTimestamp = SVTime.CurrentUnix();
		_giftingManager.SendGifts(checkedFBIDs, delegate(bool success, List<string> fbids)
		{
			// The callback can outlive the panel; Unity's overloaded equality makes this == null
			// true once the component is destroyed, and after _isClosing is set the callback does
			// nothing.
			if (this == null)
			{
				SVDebugLog.SplunkLogDynamicSampled("GiftRequestsPanel.OnClickSend SendGifts callback but this==null (Panel already destroyed)", string.Empty, string.Empty, SVDebugLog.SplunkSampleId.GiftRequestPanel_OnClickSend_Destroyed);
			}
			else if (!_isClosing)
			{
				_waitingForSend = false;
				if (sendTimeoutSchedulerProcess == null)
				{
					SVDebugLog.SplunkLogDynamicSampled("GiftRequestsPanel.OnClickSend callback sendTimeoutSchedulerProcess=null but not closing", string.Empty, string.Empty, SVDebugLog.SplunkSampleId.GiftRequestPanel_OnClickSend_FinishNoTimeout);
				}
				else
				{
					// Stops the timeout so that it cannot close the panel after the send has
					// finished.
					sendTimeoutSchedulerProcess.Kill();
				}
				// On success each sent cell is marked sent and unchecked, the elapsed seconds are
				// reported and the panel closes after a delay; on failure the panel stays open
				// with the selection kept.
				if (success)
				{
					long secondsToSend = SVTime.CurrentUnix() - sendStartedTimestamp;
					StatManager.Instance.TrackSocialGifting("gift_send", "time_to_send", string.Empty + secondsToSend);
					foreach (string fbid in checkedFBIDs)
					{
						FriendCell sentCell = FindFriendCell(fbid);
						if (!(sentCell == null))
						{
							sentCell.SetState(FriendCell.State.SENT_GIFT);
							sentCell.GiftingCheckBox.value = false;
						}
					}
					_isClosing = true;
					StartCoroutine(CloseAfterDelay());
				}
				else
				{
					SVDebugLog.SplunkLogDynamicSampled("GiftRequestsPanel.OnClickSend success=false", string.Empty, string.Empty, SVDebugLog.SplunkSampleId.GiftRequestPanel_OnClickSend_FinishFail);
				}
				// With _waitingForSend now false, Accept is enabled again if any cell is still
				// checked.
				UpdatedSendButton();
			}
		});
	}

	public void OnSendTimeout(SchedulerProcess process)
	{
		// The mismatch and null checks only log; the method goes on to close either way.
		if (process != sendTimeoutSchedulerProcess)
		{
			SVDebugLog.SplunkLogDynamicSampled("GiftRequestsPanel.OnSendTimeout process != sendTimeoutSchedulerProcess", string.Empty, string.Empty, SVDebugLog.SplunkSampleId.GiftRequestPanel_OnSendTimeout);
		}
		if (sendTimeoutSchedulerProcess != null)
		{
			sendTimeoutSchedulerProcess.Kill();
			sendTimeoutSchedulerProcess = null;
		}
		else
		{
			SVDebugLog.SplunkLogDynamicSampled("GiftRequestsPanel.OnSendTimeout sendTimeoutSchedulerProcess=null", string.Empty, string.Empty, SVDebugLog.SplunkSampleId.GiftRequestPanel_OnSendTimeout);
		}
		if (this == null)
		{
			SVDebugLog.SplunkLogDynamicSampled("GiftRequestsPanel.OnSendTimeout this==null", string.Empty, string.Empty, SVDebugLog.SplunkSampleId.GiftRequestPanel_OnSendTimeout);
			return;
		}
		// Closes without waiting for the send callback; a callback that arrives later sees
		// _isClosing and does nothing.
		if (!_isClosing)
		{
			_isClosing = true;
			_waitingForSend = false;
			SVDebugLog.SplunkLogDynamicSampled("GiftRequestsPanel.OnSendTimeout closing", string.Empty, string.Empty, SVDebugLog.SplunkSampleId.GiftRequestPanel_OnSendTimeout);
			int key = SVZRuntime.GetOrDefault("GiftRequestsPanelSendTimeoutSeconds", 60);
			StatManager.Instance.TrackSocialGifting("gift_send", "send_timeout", string.Empty + key);
			StartCoroutine(CloseAfterDelay());
		}
	}

	private IEnumerator CloseAfterDelay()
	{
		// Waits 0.7 seconds of scaled game time, then switches the tab.
		yield return new WaitForSeconds(0.7f);
		TransitionToNextScreen();
	}

	private void OnClickDelete(GameObject target)
	{
		// Collects and unchecks every checked request that has a cell.
		List<FacebookGiftingManager.Gift> checkedRequests = new List<FacebookGiftingManager.Gift>();
		foreach (FacebookGiftingManager.Gift request in _requests)
		{
			FriendCell friendCell = FindFriendCell(request.fromId);
			if (!(friendCell == null) && friendCell.GiftingCheckBox.value)
			{
				friendCell.GiftingCheckBox.value = false;
				checkedRequests.Add(request);
			}
		}
		if (checkedRequests.Count == 0)
		{
			return;
		}
		// The manager deletes the requests, then they are removed from the local list and the grid
		// is rebuilt with every remaining cell checked again.
		_giftingManager.DeleteRequests(checkedRequests);
		foreach (FacebookGiftingManager.Gift request in checkedRequests)
		{
			_requests.Remove(request);
		}
		SetupFriends();
		// The panel closes after the delay once no requests remain.
		if (_requests.Count == 0)
		{
			StartCoroutine(CloseAfterDelay());
		}
	}

	private void TransitionToNextScreen()
	{
		// Expects a CommunityDialog among the parents; it moves to the receive tab if there are
		// gifts to accept, and to the send tab otherwise.
		CommunityDialog communityDialog = NGUITools.FindInParents<CommunityDialog>(base.gameObject);
		if (_giftingManager.AnyGiftsToAccept())
		{
			communityDialog.TransitionToGiftingTab(communityDialog.GiftingReceiveTab);
		}
		else
		{
			communityDialog.TransitionToGiftingTab(communityDialog.GiftingSendTab);
		}
	}

	public void OnClickSelectAll()
	{
		SelectAll(enabled: true);
	}

	public void OnClickDeselectAll()
	{
		SelectAll(enabled: false);
	}

	private void SelectAll(bool enabled)
	{
		// Sets every cell's checkbox, then swaps the select and deselect buttons;
		// UpdatedSendButton then recomputes them from the actual cell states.
		foreach (FriendCell friendCell in _friendCells)
		{
			if (friendCell != null && friendCell.GiftingCheckBox != null)
			{
				friendCell.GiftingCheckBox.value = enabled;
			}
		}
		if (SelectAllButton != null && SelectAllButton.gameObject != null)
		{
			SelectAllButton.gameObject.SetActive(!enabled);
		}
		if (DeselectAllButton != null && DeselectAllButton.gameObject != null)
		{
			DeselectAllButton.gameObject.SetActive(enabled);
		}
		UpdatedSendButton();
	}

	private void UpdatedSendButton()
	{
		bool anyChecked = false;
		bool anyUnchecked = false;
		foreach (FriendCell friendCell in _friendCells)
		{
			if (!(friendCell == null) && !(friendCell.GiftingCheckBox == null))
			{
				if (friendCell.GiftingCheckBox.value)
				{
					anyChecked = true;
				}
				else
				{
					anyUnchecked = true;
				}
			}
		}
		// Accept needs at least one checked cell and no pending send; Delete needs only a checked
		// cell.
		AcceptButton.isEnabled = (anyChecked && !_waitingForSend);
		DeleteButton.isEnabled = anyChecked;
		if (SelectAllButton != null && SelectAllButton.gameObject != null)
		{
			// Select All shows while any cell is unchecked and Deselect All shows otherwise, which
			// includes the case of no cells at all.
			SelectAllButton.gameObject.SetActive(anyUnchecked);
		}
		if (DeselectAllButton != null && DeselectAllButton.gameObject != null)
		{
			DeselectAllButton.gameObject.SetActive(!anyUnchecked);
		}
	}
}
