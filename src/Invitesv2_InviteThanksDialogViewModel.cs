/*
 * Backs the dialog that thanks a player for accepting an invite. It reads the inviter's and the
 * player's island names, the reward amount and the reward item token from singleton managers. The
 * call to action grants the reward through Invitesv2Manager. The hardware back button is blocked,
 * so the dialog can only be left through that flow.
 */
using UnityEngine;
using Legacy.Wellezo.Dravalin.ZLocalization;

public class Invitesv2_InviteThanksDialogViewModel : ViewModelBase
												   , IHardwareBackButtonHandler
{
	public Invitesv2_InviteThanksDialogViewModel()
	{
	}

	// Use this for initialization
	public override void Initialize(ViewModelBase parent, params object[] models)
	{
		base.Initialize(parent, models);
		
	}

	/// <summary>
	/// Initializes itself with no parent or models when the component starts.
	/// </summary>
	void Start()
	{

		//  hack to get around UI manager issue
		this.Initialize(null, null);
	}

	public string GetInviterIslandName
	{
		get
		{
			string islandName = string.Empty;
			// Returns an empty string while the invite manager does not exist.
			if (Invitesv2Manager.Instance != null)
			{
				islandName = Invitesv2Manager.Instance.GetInviterIslandName;
			}
			return islandName;
		}
	}
	public string GetIslandName
	{
		get
		{
			string islandName = string.Empty;
			// Both the social manager and the player's own friend record must exist, otherwise the
			// name stays empty.
			if (SocialManager.Instance != null &&
				SocialManager.Instance.PlayerAsFriend != null)
			{
				islandName = SocialManager.Instance.PlayerAsFriend.FarmName;
			}
			return islandName;
		}
	}
	public string GetInviteThanksLootAmountString
	{
		get
		{
			return Invitesv2Manager.Instance.GetInviteThanksLootAmount.ToString();
		}
	}
	public int GetInviteThanksLootAmount
	{
		get
		{
			// Defaults to 1 when the invite manager is absent.
			int lootAmount = 1;

			if (Invitesv2Manager.Instance != null)
			{
				lootAmount = Invitesv2Manager.Instance.GetInviteThanksLootAmount;
			}
			return lootAmount;
		}
	}
	public ILocalizerToken GetInviteThanksLootToken
	{
		get
		{
			return Invitesv2Manager.Instance.GetInviteThanksLootItemNameToken;
		}
	}
	public Friend GetInviterFriend
	{
		get
		{
			return Invitesv2Manager.Instance.GetInviterFriend;
		}
	}
	public void OnCTAClick()
	{
		Invitesv2Manager.Instance.GrantInviteThanksReward();
	}
	#region IHardwareBackButtonHandler implementation

	public void OnHardwareBackButtonPressed(ref BackButtonFlags flags)
	{
		if (this != null) // explicit null check to push trigger these via the C++ hardware button engine
		{
			// Not allowed to back out of Invite Thanks Dialog
			flags.BackButtonEnabled = false;
			// Both flags are cleared, so neither this handler nor the engine closes the dialog;
			// the toaster tells the player why nothing happened.
			flags.CloseDialogInEngine = false;
			ToasterHelper.ShowInfoToaster(ZLoc.T2("Dialogs", "Toaster_BackButtonDisabled"));
		}
	}
	#endregion
}
