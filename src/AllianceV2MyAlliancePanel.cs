/*
 * Shows the local player's own alliance and drives its membership actions. Refresh starts three
 * server refreshes at once and uses the refreshReady counter so that the info card, banner and
 * rank badge are filled only after the last one reports back. The busy flag is shared by
 * refreshing and leaving, so neither can start while the other is running. Buttons either raise
 * events for the owner to handle or open dialogs directly: leave confirmation, friend invites and
 * the community chat.
 */
using static Legacy.Wellezo.Dravalin.GuildsV2;
using System;
using UnityEngine;
using Wellezo.Core.Util;
using Wellezo.Dravalin;

public class AllianceV2MyAlliancePanel : AllianceV2CommonInfoPanel
{
	private const string lsYes = "Yes";

	private const string lsNo = "No";

	private const string lsLeaveTitle = "AllianceInfoPanel_LeaveTitle";

	private const string lsLeaveConfirm = "AllianceInfoPanel_LeaveConfirm";

	private const string lsLeaveConfirm_SocialBoosts = "AllianceInfoPanel_LeaveConfirm_SocialBoosts";

	private const string lsLeavingBody = "AllianceInfoPanel_LeavingBody";

	private const string lsPromoteTitle = "AllianceMemberTile_PromoteMember";

	private const string lsEjectTitle = "AllianceMemberTile_DemoteMember";

	private const string lsAreYouSure_Promote = "AllianceManager_AreYouSure_Promote";

	private const string lsAreYouSure_Eject = "AllianceManager_AreYouSure_Eject";

	public SVButtonCallDelegate MoreOptionsButton;

	public GameObject Spinner;

	public SVButtonCallDelegate LeaveButton;

	public SVButtonCallDelegate EditButton;

	public SVButtonCallDelegate InviteButton;

	public SVButtonCallDelegate GoToChatButton;

	public GameObject ScrollableHitZone;

	public UISprite rankSpriteGold;

	public UISprite rankSpriteSilver;

	public UISprite rankSpriteBronze;

	/// <summary>
	/// True while a refresh or a leave request is in progress. Refresh and LeaveButton_Clicked do
	/// nothing while it is set.
	/// </summary>
	private bool busy;

	/// <summary>
	/// Counts how many of the three refresh callbacks have reported back since Refresh last reset
	/// it to 0.
	/// </summary>
	private int refreshReady;

	public event System.Action LeftAlliance;

	public event System.Action MembersRefreshRequested;

	public event AllianceV2ReportAllianceHandler AllianceMoreOptionsClicked;

	public event System.Action EditButtonClicked;

	private void Awake()
	{
		LeaveButton.Clicked += LeaveButton_Clicked;
		InviteButton.Clicked += InviteButton_Clicked;
		MoreOptionsButton.Clicked += MoreOptionsButton_Clicked;
		GoToChatButton.Clicked += GoToChatButton_Clicked;
		if (EditButton != null)
		{
			// The edit button is optional in the prefab and is shown only to the alliance leader.
			EditButton.gameObject.SetActive(Manager.IsLeader);
			EditButton.Clicked += EditButton_Clicked;
		}
		// Rank badges stay hidden until RefreshIfReady has star data to pick one.
		rankSpriteGold.gameObject.SetActive(value: false);
		rankSpriteSilver.gameObject.SetActive(value: false);
		rankSpriteBronze.gameObject.SetActive(value: false);
		InviteButton.gameObject.SetActive(value: true);
	}

	public override void Refresh()
	{
		if (!busy && Manager.Alliance != null)
		{
			// A leader never sees the alliance more-options button, so it is hidden on every
			// refresh.
			if (Manager.Alliance.LocalPlayerIsLeader && MoreOptionsButton != null && MoreOptionsButton.gameObject.activeSelf)
			{
				MoreOptionsButton.gameObject.SetActive(value: false);
			}
			// The counter is reset before the three requests start, so their callbacks count up
			// from 0 to 3.
			refreshReady = 0;
			busy = true;
			AllianceInfoCard.gameObject.SetActive(value: false);
			Spinner.SetActive(value: true);
			PlayerList.Populate();
			Manager.Alliance.Refresh(delegate(CallbackArgs result)
			{
				// Unity's overloaded equality makes a destroyed panel compare equal to null, so a
				// late callback does nothing. Only a non-fatal result counts toward the three
				// completions.
				if (this != null && !Manager.HandleFatalError(result))
				{
					RefreshIfReady();
				}
			});
			Manager.Alliance.RefreshMembers(delegate(CallbackArgs result)
			{
				if (this != null && !Manager.HandleFatalError(result))
				{
					RefreshIfReady();
				}
			});
			Manager.Alliance.RefreshMemberSummaryBlobs(RefreshIfReady);
		}
	}

	private void RefreshIfReady()
	{
		refreshReady++;
		// The check uses == rather than >=, so the panel is populated once per cycle, when the
		// third callback arrives.
		if (refreshReady == 3)
		{
			if (this == null || Manager.Alliance == null)
			{
				return;
			}
			busy = false;
			Spinner.SetActive(value: false);
			Populate(Manager.Alliance);
			if (BannerIcon != null)
			{
				BannerIcon.SetSprite(Manager.Alliance.BannerIcon);
			}
			// Every badge is cleared first, so at most one stays visible after a refresh.
			rankSpriteGold.gameObject.SetActive(value: false);
			rankSpriteSilver.gameObject.SetActive(value: false);
			rankSpriteBronze.gameObject.SetActive(value: false);
			// The tiers are tested from Tier1 to Tier3 and the first match wins. A star count that
			// meets both the Tier1 and Tier2 thresholds shows only gold. A count below all three
			// thresholds shows no badge.
			if (Manager.Alliance.Stars >= AllianceManager.AllianceTier1Threshold)
			{
				rankSpriteGold.gameObject.SetActive(value: true);
			}
			else if (Manager.Alliance.Stars >= AllianceManager.AllianceTier2Threshold)
			{
				rankSpriteSilver.gameObject.SetActive(value: true);
			}
			else if (Manager.Alliance.Stars >= AllianceManager.AllianceTier3Threshold)
			{
				rankSpriteBronze.gameObject.SetActive(value: true);
			}
		}
	}

	protected override void CreateTileForMember(GameObject cell, AllianceMemberInfo player)
	{
		AllianceV2MemberCard memberCard = cell.GetComponent<AllianceV2MemberCard>();
		memberCard.SetScrollableHitZone(ScrollableHitZone);
		memberCard.Manager = Manager;
		memberCard.SetPlayerInfo(player, Manager.Alliance);
		// A member card closing its options menu is passed on as a request to refresh the member
		// list.
		memberCard.MoreOptionsClosed += OnPlayerMoreOptionsClosed;
	}

	private void OnPlayerMoreOptionsClosed()
	{
		if (this.MembersRefreshRequested != null)
		{
			this.MembersRefreshRequested();
		}
	}

	private void MoreOptionsButton_Clicked(SVButtonCallDelegate dispatchingComponent)
	{
		if (AllianceMoreOptionsClicked != null)
		{
			AllianceMoreOptionsClicked(this, Manager.Alliance, dispatchingComponent.transform);
		}
	}

	private void GoToChatButton_Clicked(SVButtonCallDelegate dispatchingComponent)
	{
		if (!PlayerPurchaseTracker.IsMarkedAsCheater())
		{
			// The dialog that contains this panel is closed before the community dialog opens.
			SVUIManager.Instance.CloseDialog(NGUITools.FindInParents<SVDialog>(base.gameObject).gameObject, false);
			CommunityDialog communityDialog = SVUIManager.Instance.OpenCustomDialog<CommunityDialog>();
			if (communityDialog != null)
			{
				// The tab can only be chosen once the dialog has started, so the handler is
				// attached to the static start event.
				CommunityDialog.OnCommunityDialogStarted += CoopChatTabSelect;
			}
		}
	}

	private void CoopChatTabSelect()
	{
		if (CommunityDialog.Instance != null && CommunityDialog.Instance.FarmClubTab != null)
		{
			CommunityDialog.Instance.FarmClubTab.Select();
		}
		// The handler removes itself, so later openings of the community dialog do not jump to
		// this tab.
		CommunityDialog.OnCommunityDialogStarted -= CoopChatTabSelect;
	}

	private void LeaveButton_Clicked(SVButtonCallDelegate dispatchingComponent)
	{
		if (!busy)
		{
			// The wording about social boosts is used only while that feature is on.
			string locKey = (!SocialBoostManager.IsFeatureOn()) ? "AllianceInfoPanel_LeaveConfirm" : "AllianceInfoPanel_LeaveConfirm_SocialBoosts";
			SVGenericMultifunctionDialog dialog = SVGenericMultifunctionDialog.OpenLocalizedWithRedButton("AllianceInfoPanel_LeaveTitle", locKey, "Yes", "No");
			dialog.SetButtonCallbacks(delegate
			{
				// busy is checked a second time because another action may have started while the
				// dialog was open.
				if (!busy)
				{
					busy = true;
					dialog.SetLocKeys("AllianceInfoPanel_LeaveTitle", "AllianceInfoPanel_LeavingBody");
					dialog.SwitchToWaiting();
					// The invite button stays hidden after a leave, even a failed one.
					InviteButton.gameObject.SetActive(value: false);
					Manager.Alliance.Leave(delegate(CallbackArgs result)
					{
						if (dialog != null)
						{
							dialog.Close();
						}
						if (!Manager.HandleFatalError(result))
						{
							// A result of 0 counts as a successful leave. Any other non-fatal code
							// shows the error dialog instead.
							if (result.Result == 0)
							{
								if (this.LeftAlliance != null)
								{
									this.LeftAlliance();
								}
							}
							else
							{
								AllianceManager.ShowErrorResultDialog(result.ResponseCodeAsEnum);
							}
							// busy is cleared on both the fatal and the non-fatal path, so the
							// panel can act again after the request ends.
							busy = false;
						}
						else
						{
							busy = false;
						}
					});
				}
			}, delegate
			{
				if (dialog != null)
				{
					dialog.Close();
				}
			});
		}
	}

	private void InviteButton_Clicked(SVButtonCallDelegate dispatchingComponent)
	{
		if (!SocialManager.IsFacebookAuthenticated)
		{
			FriendsConnectDialog friendsConnectDialog = SVUIManager.Instance.OpenCustomDialog<FriendsConnectDialog>();
			if (friendsConnectDialog != null)
			{
				// Without Facebook authentication the connect dialog opens instead of the invite
				// screen.
				friendsConnectDialog.onlyFacebook = Legacy.Wellezo.Dravalin.WellezoMiSocial.AnyFriendChannels();
			}
		}
		else
		{
			MFSMainDialog.ShowAllianceInviteMFS();
		}
	}

	private void EditButton_Clicked(SVButtonCallDelegate dispatchingComponent)
	{
		if (this.EditButtonClicked != null)
		{
			this.EditButtonClicked();
		}
	}
}
