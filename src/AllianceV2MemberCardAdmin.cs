/*
 * Setup stores the alliance, member id and two callbacks that the button handlers read later, so
 * it must run before any click. A confirmed action sends a guild request, and its reply goes
 * through Finish. Finish closes this dialog whether the request succeeded or failed.
 */
using System;
using Legacy.Wellezo.Dravalin;
using Legacy.Wellezo.Dravalin.GuildsModelV2;
using UnityEngine;

/// <summary>
/// The leader's options for a member: make the member leader, or eject them from the alliance.
/// Either asks first; done, the alliance page is refreshed; closing without acting calls back.
/// </summary>
public class AllianceV2MemberCardAdmin : MonoBehaviour
{
	public UILabel NameLabel;

	public SVButtonCallDelegate PromoteButton;

	public SVButtonCallDelegate EjectButton;

	public SVButtonCallDelegate CloseButton;

	private AllianceInfo _alliance;

	private string _playerId;

	private Action _cancelled;

	private Action _done;

	private void Awake()
	{
		PromoteButton.Clicked += OnPromoteClicked;
		EjectButton.Clicked += OnEjectClicked;
		if (CloseButton != null)
		{
			CloseButton.Clicked += OnCloseClicked;
		}
	}

	public void Setup(AllianceInfo alliance, string playerName, string playerId, bool isLeader, Action cancelled, Action done)
	{
		_alliance = alliance;
		_playerId = playerId;
		_cancelled = cancelled;
		_done = done;
		if (NameLabel != null)
		{
			NameLabel.text = playerName;
		}
		// The actions appear only when the local player leads the alliance and this member is not
		// the leader. For example, a leader viewing their own entry sees neither button.
		bool canAdmin = alliance != null && alliance.LocalPlayerIsLeader && !isLeader;
		PromoteButton.gameObject.SetActive(canAdmin);
		EjectButton.gameObject.SetActive(canAdmin);
	}

	private void OnPromoteClicked(SVButtonCallDelegate button)
	{
		Confirm("AllianceMemberTile_PromoteMember", "AllianceManager_AreYouSure_Promote", delegate
		{
			GuildsV2.Members.AddRole(_alliance.Id, _playerId, AllianceInfo.LeaderRole, delegate(GuildsV2.CallbackArgs<GuildMembersDataModel> args)
			{
				Finish(args);
			});
		});
	}

	private void OnEjectClicked(SVButtonCallDelegate button)
	{
		Confirm("AllianceMemberTile_DemoteMember", "AllianceManager_AreYouSure_Eject", delegate
		{
			GuildsV2.Members.RemovePlayerFromGuild(_alliance.Id, _playerId, delegate(GuildsV2.CallbackArgs<GuildMembersDataModel> args)
			{
				Finish(args);
			});
		});
	}

	private void Confirm(string titleKey, string bodyKey, Action yes)
	{
		SVGenericMultifunctionDialog dialog = SVGenericMultifunctionDialog.OpenLocalizedWithRedButton(titleKey, bodyKey, "Yes", "No");
		// Both answers close the confirmation first, and only Yes then runs the action, so No
		// sends no request.
		dialog.SetButtonCallbacks(delegate
		{
			dialog.Close();
			yes();
		}, delegate
		{
			dialog.Close();
		});
	}

	private void Finish(GuildsV2.CallbackArgs args)
	{
		// done runs only on success; on failure the error dialog is shown instead.
		if (args.Result != GuildsV2.Result.Success)
		{
			AllianceManager.ShowErrorResultDialog(args.ResponseCodeAsEnum);
		}
		else if (_done != null)
		{
			_done();
		}
		// Unity's null check skips closing when this dialog was destroyed while the request was
		// pending.
		if (this != null)
		{
			SVUIManager.Instance.CloseDialog(gameObject);
		}
	}

	private void OnCloseClicked(SVButtonCallDelegate button)
	{
		if (_cancelled != null)
		{
			_cancelled();
		}
		SVUIManager.Instance.CloseDialog(gameObject);
	}
}
