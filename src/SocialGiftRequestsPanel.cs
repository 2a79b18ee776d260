using System.Collections.Generic;
using Legacy.Wellezo.Dravalin.MarketV2Entity;
using UnityEngine;

/// <summary>
/// The gift requests friends sent: one friend cell per request; "send all" sends each friend the
/// item asked for and closes the requests.
/// </summary>
public class SocialGiftRequestsPanel : MonoBehaviour
{
	public UIGrid grid;

	public FriendCell cellPrefab;

	public GameObject scrollHitZone;

	protected List<MarketV2EntitySocial> _requests = new List<MarketV2EntitySocial>();

	protected SocialGiftDialog _parentController;

	protected virtual void OnEnable()
	{
		_parentController = NGUITools.FindInParents<SocialGiftDialog>(gameObject);
		StatOpen();
		Refresh();
	}

	/// <summary>
	/// Counts that the panel was opened.
	/// </summary>
	protected virtual void StatOpen()
	{
		StatManager.Instance.TrackCount("hud_clicks", "social", "gifting", "gift_requests", "view", 1);
	}

	protected void Refresh()
	{
		_requests.Clear();
		if (grid != null)
		{
			NGUITools.DestroyChildren(grid.transform);
		}
		if (SocialGiftManager.Instance == null)
		{
			return;
		}
		SocialGiftManager.DestinationType destination = _parentController != null ? _parentController.DestinationLabel : SocialGiftManager.DestinationType.INBOX;
		_requests.AddRange(SocialGiftManager.Instance.GetEntitiesForDestination(destination, true));
		if (grid == null || cellPrefab == null)
		{
			return;
		}
		foreach (MarketV2EntitySocial request in _requests)
		{
			Friend friend = SocialManager.Instance != null ? SocialManager.Instance.GetFriendByPID(request.OwnerId) : null;
			if (friend == null)
			{
				continue;
			}
			FriendCell cell = NGUITools.AddChild(grid.gameObject, cellPrefab.gameObject).GetComponent<FriendCell>();
			cell.Setup(friend, FriendCell.State.SEND_GIFT, request.Amount);
			cell.SetupForwardEvents(scrollHitZone);
		}
		grid.Reposition();
	}

	/// <summary>
	/// Sends every requester the item they asked for.
	/// </summary>
	public void OnClickSendAll()
	{
		foreach (MarketV2EntitySocial request in _requests)
		{
			SocialGiftManager.Instance.SendSocialEntityToPlayerId(request.OwnerId, request.ItemId, request.Amount);
			SocialGiftManager.Instance.MarkEntityAccepted(request);
		}
		Refresh();
	}
}
