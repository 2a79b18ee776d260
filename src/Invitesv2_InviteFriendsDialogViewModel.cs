/*
 * Backs the invite-friends dialog: the call-to-action shares an invite link through
 * Invitesv2Manager when it exists, and the properties expose the player's display friend code and
 * the thanks-loot amount and name token.
 */
using UnityEngine;
using Wellezo.Core.Platform;
using Legacy.Wellezo.Dravalin.ZLocalization;

public class Invitesv2_InviteFriendsDialogViewModel : GenericMOTDViewModel 
{	
	public override void Initialize(ViewModelBase parent, params object[] models)
	{
		base.Initialize(parent, models);
	}	

	public void OnCTAClick()
	{
		if(Invitesv2Manager.Instance != null)
		{
			Invitesv2Manager.Instance.ShareInviteLink();
		}
	}

	public ILocalizerToken GetInviteThanksLootToken
	{
		get { return Invitesv2Manager.Instance.GetInviteThanksLootItemNameToken; }
	}

	public string FriendCode
	{
		get { return GraphManager.Instance.FriendCodes.GetMyDisplayFriendCode(); }
	}

	public int GetInviteThanksLootAmount
	{
		get { return Invitesv2Manager.Instance.GetInviteThanksLootAmount; }
	}
}
