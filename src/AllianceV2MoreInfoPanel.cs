/*
 * Shows another alliance's details and member list and drives joining it. FetchInfoAndPopulate
 * hides the info card, member grid and Join button behind a spinner, asks the server for the
 * alliance, then either raises BackClicked and shows an error or hands the result to Populate.
 * Populate stores the alliance in a field that the Join and more-options handlers read later.
 * Joining ends in JoinAlliance, which raises JoinClicked and, on success, BackClicked; if the
 * player already belongs to an alliance, a chooser dialog comes first and the current alliance is
 * left before the new one is joined.
 */
using Legacy.Wellezo.Dravalin.GuildsModelV2;
using Legacy.Wellezo.Dravalin.ZLocalization;
using System;
using UnityEngine;

/// <summary>
/// This is a control script for the Alliance or Co-op info panel
/// </summary>
public class AllianceV2MoreInfoPanel : AllianceV2CommonInfoPanel
{
	/// <summary>
	/// Unity-assigned controls for an Alliance Plan Panel
	/// </summary>
	public SVButtonCallDelegate JoinButton;

	public SVButtonCallDelegate BackButton;

	public SVButtonCallDelegate MoreOptionsButton;

	public GameObject Spinner;

	public GameObject ScrollableHitZone;

	public UISprite rankSpriteGold;

	public UISprite rankSpriteSilver;

	public UISprite rankSpriteBronze;

	public GameObject TooltipPrefab;

	/// <summary>
	/// The alliance on display, set by Populate and read by the join, more-options and member-tile
	/// code.
	/// </summary>
	private AllianceInfo alliance;

	/// <summary>
	/// This event is called when the Join button is clicked on the Alliance Plan Panel
	/// </summary>
	public event AllianceV2JoinAllianceHandler JoinClicked;

	public event Action BackClicked;

	public event AllianceV2ReportAllianceHandler AllianceMoreOptionsClicked;

	public event AllianceV2ReportPlayerHandler PlayerMoreOptionsClicked;

	private void Awake()
	{
		JoinButton.Clicked += OnJoinButtonClicked;
		BackButton.Clicked += OnBackButtonClicked;
		MoreOptionsButton.Clicked += OnAllianceMoreOptionsButtonClicked;
	}

	public void FetchInfoAndPopulate(string guildId)
	{
		AllianceInfoCard.gameObject.SetActive(value: false);
		Spinner.SetActive(value: true);
		JoinButton.gameObject.SetActive(value: false);
		PlayerList.ItemGrid.gameObject.SetActive(value: false);
		AllianceInfo.GetInfoFromServer(guildId, delegate(AllianceInfoFetchResult args)
		{
			// The server reply can arrive after the panel is destroyed; Unity's overloaded
			// equality makes a destroyed object compare equal to null, so nothing is touched in
			// that case.
			if (!(this == null))
			{
				Spinner.SetActive(value: false);
				if (!Manager.HandleFatalError(args.Result))
				{
					// Any nonzero result counts as failure: the panel first raises BackClicked to
					// leave, then shows the error dialog for the response code.
					if (args.Result.Result != 0)
					{
						if (BackClicked != null)
						{
							BackClicked();
						}
						AllianceManager.ShowErrorResultDialog(args.Result.ResponseCodeAsEnum);
					}
					else
					{
						Populate(args.AllianceInfo);
					}
				}
			}
		});
	}

	/// <summary>
	/// This method populate an Alliance Plan Panel with the appropriate data
	/// </summary>
	/// <param name="alliance">The alliance data source of the panel</param>
	public override void Populate(AllianceInfo alliance)
	{
		this.alliance = alliance;
		base.Populate(alliance);
		// The local leader never sees the alliance more-options button here.
		if (alliance.LocalPlayerIsLeader && MoreOptionsButton != null && MoreOptionsButton.gameObject.activeSelf)
		{
			MoreOptionsButton.gameObject.SetActive(value: false);
		}
		// Join is offered only when the player has no alliance or is viewing a different one.
		if (Manager.Alliance == null || Manager.Alliance.Id != alliance.Id)
		{
			JoinButton.gameObject.SetActive(value: true);
		}
		else
		{
			JoinButton.gameObject.SetActive(value: false);
		}
		if (LanguageLabel != null)
		{
			ZLocManager instance = ZLocManager.Instance;
			// The label keeps its previous text unless the localization manager exists and the
			// alliance language code has an entry in the translation table.
			if (instance != null && ZLocManager._languageLocaleTranslation.ContainsKey(alliance.Language))
			{
				LanguageLabel.text = "(" + ZLocManager._languageLocaleTranslation[alliance.Language] + ")";
			}
		}
		// A missing list or a count mismatch, such as 3 members loaded for a MemberCount of 5,
		// triggers a member fetch; base.Populate runs again in the callback to rebuild the list.
		if (alliance.Members == null || alliance.Members.Count != alliance.MemberCount)
		{
			Spinner.SetActive(value: true);
			alliance.RefreshMembers(delegate(Legacy.Wellezo.Dravalin.GuildsV2.CallbackArgs result)
			{
				if (!(this == null))
				{
					Spinner.SetActive(value: false);
					if (!Manager.HandleFatalError(result))
					{
						base.Populate(alliance);
					}
				}
			});
		}
		else
		{
			Spinner.SetActive(value: false);
		}
		// All badges are hidden first, then thresholds are tested from tier 1 downward, so at most
		// one badge shows and an alliance below tier 3 shows none.
		rankSpriteGold.gameObject.SetActive(value: false);
		rankSpriteSilver.gameObject.SetActive(value: false);
		rankSpriteBronze.gameObject.SetActive(value: false);
		if (alliance.Stars >= AllianceManager.AllianceTier1Threshold)
		{
			rankSpriteGold.gameObject.SetActive(value: true);
		}
		else if (alliance.Stars >= AllianceManager.AllianceTier2Threshold)
		{
			rankSpriteSilver.gameObject.SetActive(value: true);
		}
		else if (alliance.Stars >= AllianceManager.AllianceTier3Threshold)
		{
			rankSpriteBronze.gameObject.SetActive(value: true);
		}
	}

	/// <summary>
	/// Call the Join Button's click handler
	/// </summary>
	private void OnJoinButtonClicked(SVButtonCallDelegate dispatchingComponent)
	{
		if (JoinButton == null)
		{
			return;
		}
		// A player under the level requirement only gets a tooltip placed slightly above the Join
		// button; no join is attempted.
		if (SVLevelManager.Instance.Level < alliance.LevelRequirement)
		{
			string message = ZLoc.T2("Dialogs", "AllianceManager_Tooltip_MinLevelNotMet", "level", alliance.LevelRequirement);
			SVTooltip.AddTooltip(JoinButton.gameObject, TooltipPrefab, message).offset = new Vector3(0f, 0.07f, 0f);
			return;
		}
		// A player already in an alliance must pick between the current alliance and this one,
		// since the flow below leaves the current one before joining.
		if (Manager.Alliance != null)
		{
			GameObject chooserDialog = SVUIManager.Instance.OpenDialogByName("AllianceV2ChooseCoop");
			AllianceV2ChooseCoop chooser = chooserDialog.GetComponent<AllianceV2ChooseCoop>();
			if (chooser == null)
			{
				return;
			}
			AllianceInfo[] allianceToChoose = new AllianceInfo[2]
			{
				Manager.Alliance,
				alliance
			};
			chooser.Setup(allianceToChoose, delegate(AllianceV2AllianceCard chosenAlliance)
			{
				SVUIManager.Instance.CloseDialog(chooserDialog);
				// Choosing nothing or the current alliance (a reference comparison) just closes
				// the chooser.
				if (!(chosenAlliance == null) && chosenAlliance.AllianceInfo != null && (object)chosenAlliance.AllianceInfo != Manager.Alliance)
				{
					// A CLOSED invite status on the chosen alliance stops the switch with a
					// message before anything is left; otherwise the join happens only after a
					// successful leave.
					if (chosenAlliance.AllianceInfo.InviteStatus == GuildInviteStatus.CLOSED)
					{
						SVGenericDialog.OpenLocalized("AllianceJoin_Header", "AllianceJoin_MustLeaveFirst", "OK", null);
					}
					else
					{
						Manager.Alliance.Leave(delegate(Legacy.Wellezo.Dravalin.GuildsV2.CallbackArgs result)
						{
							if (!Manager.HandleFatalError(result))
							{
								if (result.Result == Legacy.Wellezo.Dravalin.GuildsV2.Result.Success)
								{
									JoinAlliance(chosenAlliance.AllianceInfo);
								}
								else
								{
									AllianceManager.ShowErrorResultDialog(result.ResponseCodeAsEnum);
								}
							}
						});
					}
				}
			});
		}
		else
		{
			JoinAlliance(alliance);
		}
	}

	/// <summary>
	/// We need to leave our previous alliance before joining a new one.
	/// </summary>
	private void LeaveAndJoinNewAlliance(AllianceInfo allianceInfo)
	{
		// The join starts only after the server confirms the leave; a fatal error is handled by
		// Manager and ends the sequence there.
		Manager.Alliance.Leave(delegate(Legacy.Wellezo.Dravalin.GuildsV2.CallbackArgs result)
		{
			if (!Manager.HandleFatalError(result))
			{
				if (result.Result == Legacy.Wellezo.Dravalin.GuildsV2.Result.Success)
				{
					JoinAlliance(allianceInfo);
				}
				else
				{
					AllianceManager.ShowErrorResultDialog(result.ResponseCodeAsEnum);
				}
			}
		});
	}

	/// <summary>
	/// Final step of joining an Alliance. Accepts the invite and sends the event back to the main window.
	/// </summary>
	/// <param name="allianceInfo">The alliance to join</param>
	private void JoinAlliance(AllianceInfo allianceInfo)
	{
		// The actual join is performed by the JoinClicked subscriber; with no subscriber nothing
		// happens, and success returns to the main panel through BackClicked.
		if (JoinClicked != null)
		{
			JoinClicked(allianceInfo, delegate(Legacy.Wellezo.Dravalin.GuildsV2.CallbackArgs result)
			{
				if (result.Result == Legacy.Wellezo.Dravalin.GuildsV2.Result.Success && BackClicked != null)
				{
					BackClicked();
				}
			});
		}
	}

	/// <summary>
	/// This method is executed when back hyperlink is clicked, signifying the action of going from the Alliance Plan Panel to Alliance Main Panel
	/// </summary>
	private void OnBackButtonClicked(SVButtonCallDelegate dispatchingComponent)
	{
		if (BackClicked != null)
		{
			BackClicked();
		}
	}

	private void OnAllianceMoreOptionsButtonClicked(SVButtonCallDelegate dispatchingComponent)
	{
		if (AllianceMoreOptionsClicked != null)
		{
			// Passes this panel, the displayed alliance and the button's transform to the
			// subscriber.
			AllianceMoreOptionsClicked(this, alliance, MoreOptionsButton.transform);
		}
	}

	/// <summary>
	/// Runs for each member cell: the card forwards its press and drag events to the scroll hit
	/// zone, shares this panel's Manager, and is filled with the member and the displayed alliance.
	/// </summary>
	protected override void CreateTileForMember(GameObject cell, AllianceMemberInfo player)
	{
		AllianceV2MemberCard memberCard = cell.GetComponent<AllianceV2MemberCard>();
		memberCard.SetScrollableHitZone(ScrollableHitZone);
		memberCard.Manager = Manager;
		memberCard.SetPlayerInfo(player, alliance);
	}

	/// <summary>
	/// Relays a member card's more-options request to PlayerMoreOptionsClicked subscribers
	/// unchanged.
	/// </summary>
	private void OnMemberMoreOptionsClicked(AllianceV2CommonPlayerCard sender, Transform buttonTransform)
	{
		if (PlayerMoreOptionsClicked != null)
		{
			PlayerMoreOptionsClicked(sender, buttonTransform);
		}
	}
}
