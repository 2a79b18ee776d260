/*
 * Exposes the invite thanks-loot amount and item name token from Invitesv2Manager for the invite
 * info dialog to bind.
 */
using UnityEngine;
using Wellezo.Core.Platform;
using Legacy.Wellezo.Dravalin.ZLocalization;

public class Invitesv2_InviteInfoDialogViewModel : ViewModelBase 
{	
	public override void Initialize(ViewModelBase parent, params object[] models)
	{
		base.Initialize(parent,models);
	}

	public int GetInviteThanksLootAmount
	{
		get { return Invitesv2Manager.Instance.GetInviteThanksLootAmount; }
	}

	public ILocalizerToken GetInviteThanksLootToken
	{
		get { return Invitesv2Manager.Instance.GetInviteThanksLootItemNameToken; }
	}
}
