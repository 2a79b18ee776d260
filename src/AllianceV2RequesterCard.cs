/*
 * A card for one player who has asked to join the alliance or has been invited to it.
 * SetPlayerInfo picks the label wording for the request or invite case. Refresh shows the accept
 * and reject buttons only to the alliance leader. Button clicks are passed on as events that carry
 * this card.
 */
using System;
using UnityEngine;
using Wellezo.Core.Util;
using Wellezo.Dravalin;

public class AllianceV2RequesterCard : AllianceV2CommonPlayerCard
{
	public SVLocLabel AskedToJoinLabel;

	public SVLocLabel DenyButtonLabel;

	public UILabel StarsLabel;

	public SVButtonCallDelegate AcceptButton;

	public SVButtonCallDelegate RejectButton;

	public event Action<AllianceV2RequesterCard> AcceptClicked;

	public event Action<AllianceV2RequesterCard> RejectClicked;

	private void Awake()
	{
		AcceptButton.Clicked += AcceptButton_Clicked;
		RejectButton.Clicked += RejectButton_Clicked;
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
	}

	public override void SetPlayerInfo(string playerId, string name, string pictureUrl, long stars, long knightsDonated, long likes, bool isFriend, bool isLeader, bool isRequest)
	{
		base.SetPlayerInfo(playerId, name, pictureUrl, stars, knightsDonated, likes, isFriend, isLeader, isRequest);
		// Requests and invites differ only in the "asked to join" text and the caption on the deny
		// button. Both are optional labels.
		if (isRequest)
		{
			if (AskedToJoinLabel != null)
			{
				AskedToJoinLabel.LocKey = "AllianceManager_RequestingToJoinMyGuild";
				AskedToJoinLabel.Localize(new object[2]
				{
					"playerName",
					name
				});
			}
			if (DenyButtonLabel)
			{
				DenyButtonLabel.LocKey = "AllianceMemberTile_DenyRequest";
				DenyButtonLabel.Localize();
			}
		}
		else
		{
			if (AskedToJoinLabel != null)
			{
				AskedToJoinLabel.LocKey = "AllianceManager_InvitedToJoinMyGuild";
				AskedToJoinLabel.Localize(new object[2]
				{
					"playerName",
					name
				});
			}
			if (DenyButtonLabel)
			{
				DenyButtonLabel.LocKey = "AllianceMemberTile_DeleteInvite";
				DenyButtonLabel.Localize();
			}
		}
	}

	protected override void Refresh()
	{
		// Accept is offered only for incoming requests. Reject also removes outgoing invites.
		// Neither button appears on the leader's own card.
		AcceptButton.gameObject.SetActive(Manager.IsLeader && !base.IsLeader && base.IsRequest);
		RejectButton.gameObject.SetActive(Manager.IsLeader && !base.IsLeader);
		StarsLabel.text = WellezoConvert.ToStringInvariant(Stars);
	}

	private void AcceptButton_Clicked(SVButtonCallDelegate dispatchingComponent)
	{
		if (this.AcceptClicked != null)
		{
			this.AcceptClicked(this);
		}
	}

	private void RejectButton_Clicked(SVButtonCallDelegate dispatchingComponent)
	{
		if (this.RejectClicked != null)
		{
			this.RejectClicked(this);
		}
	}
}
