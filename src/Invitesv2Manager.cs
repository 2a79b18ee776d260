using System.Collections.Generic;
using Legacy.Wellezo.Dravalin.ZLocalization;
using UnityEngine;

/// <summary>
/// Invites (second version): the player shares an invite link; a player who installs through it
/// remembers the inviter, becomes their friend, gets a thanks reward once, and sends the inviter a
/// reward at each story moment reached. On while the invites experiment is on.
/// </summary>
public class Invitesv2Manager : MonoBehaviour, IUserBlobCallbacks2
{
	/// <summary>
	/// The shared link's feature.
	/// </summary>
	public const string InviteFeature = "invite";

	public const string ExperimentName = "tt_invites_v2";

	private const string InviterKey = "inviter";
	private const string ThanksGrantedKey = "thanksGranted";

	public static Invitesv2Manager Instance { get; private set; }

	/// <summary>
	/// The player who invited this player, null when none.
	/// </summary>
	private string _inviterPlayerId;

	private bool _thanksGranted;

	public bool Invitesv2ExperimentIsOn
	{
		get { return EosManager.Instance != null && EosManager.Instance.GetExperimentVariantAsInt(ExperimentName) >= 2; }
	}

	/// <summary>
	/// The item of the thanks reward.
	/// </summary>
	private string InviteThanksLootItem
	{
		get { return PelneVexDatabase.GetSettingOrDefault("Invitesv2_ThanksLootItem", "speedseed"); }
	}

	public int GetInviteThanksLootAmount
	{
		get { return PelneVexDatabase.GetSettingOrDefault("Invitesv2_ThanksLootAmount", 1); }
	}

	public ILocalizerToken GetInviteThanksLootItemNameToken
	{
		get
		{
			ProtoInventoryItem item = ItemManager.Instance != null ? ItemManager.Instance.GetItem(InviteThanksLootItem) : null;
			return item != null ? item.GetItemNameToken(GetInviteThanksLootAmount) : ZLoc.TK("Items", InviteThanksLootItem);
		}
	}

	public Friend GetInviterFriend
	{
		get
		{
			if (string.IsNullOrEmpty(_inviterPlayerId) || SocialManager.Instance == null)
			{
				return null;
			}
			return SocialManager.Instance.GetFriendByPID(_inviterPlayerId);
		}
	}

	public string GetInviterIslandName
	{
		get
		{
			Friend inviter = GetInviterFriend;
			return inviter != null ? inviter.FarmName : string.Empty;
		}
	}

	public void Awake()
	{
		Instance = this;
		SVGameManager.Instance.RegisterComponentForUserBlob(this);
		SVBranchManager.ReferralReceived += OnReferralReceived;
	}

	private void OnDestroy()
	{
		SVBranchManager.ReferralReceived -= OnReferralReceived;
		if (Instance == this)
		{
			Instance = null;
		}
	}

	/// <summary>
	/// A player installed through another player's invite link: that player is the inviter.
	/// </summary>
	private void OnReferralReceived(string feature, string playerId, bool installed, string channel)
	{
		if (feature == InviteFeature && installed && string.IsNullOrEmpty(_inviterPlayerId) && !SocialManager.IsMe(playerId))
		{
			_inviterPlayerId = playerId;
			SVGameManager.RequestSaveUserBlob();
		}
	}

	/// <summary>
	/// Shares the player's invite link.
	/// </summary>
	public void ShareInviteLink()
	{
		if (SVBranchManager.Instance == null)
		{
			return;
		}
		SVBranchManager.Instance.ShareLink(InviteFeature,
			ZLoc.T("Dialogs", "Invitesv2_Share_Title"),
			ZLoc.T("Dialogs", "Invitesv2_Share_Message"),
			ZLoc.T("Dialogs", "Invitesv2_Share_Description"),
			string.Empty);
	}

	/// <summary>
	/// Asks the inviter to be friends.
	/// </summary>
	public void SendInviterFriendRequest()
	{
		if (!string.IsNullOrEmpty(_inviterPlayerId) && GraphManager.Instance != null)
		{
			GraphManager.Instance.Invites.SendFriendInvite(_inviterPlayerId, null);
		}
	}

	/// <summary>
	/// Opens the thanks dialog, when there is an inviter and the thanks was not granted yet.
	/// </summary>
	public void OpenRewardDialog()
	{
		if (!string.IsNullOrEmpty(_inviterPlayerId) && !_thanksGranted)
		{
			SVUIManager.Instance.OpenCustomDialog<Invitesv2_InviteThanksDialogViewModel>();
		}
	}

	/// <summary>
	/// Grants the thanks reward, once.
	/// </summary>
	public void GrantInviteThanksReward()
	{
		if (_thanksGranted)
		{
			return;
		}
		_thanksGranted = true;
		InventoryHelper.AddItem("currency", InviteThanksLootItem, GetInviteThanksLootAmount, "Invitesv2 thanks");
		SVGameManager.RequestSaveUserBlob();
	}

	/// <summary>
	/// The player reached a story moment: the inviter gets this reward.
	/// </summary>
	public void GrantInviterRewards(string rewardId, int rewardAmount, int questId)
	{
		if (string.IsNullOrEmpty(_inviterPlayerId) || SocialGiftManager.Instance == null)
		{
			return;
		}
		SocialGiftManager.Instance.SendSocialEntityToPlayerId(_inviterPlayerId, rewardId, rewardAmount,
			SocialGiftManager.RequestType.SendInviteReward, SocialGiftManager.DestinationType.INBOX, null, false,
			new List<string> { "quest_" + questId });
	}

	public BlobSaveDictionary GetBlobDataToSave()
	{
		BlobSaveDictionary blob = new BlobSaveDictionary();
		blob.Add(InviterKey, _inviterPlayerId ?? string.Empty);
		blob.Add(ThanksGrantedKey, _thanksGranted);
		return blob;
	}

	public void RestoreFromBlobData(Dictionary<string, object> membersAndValues)
	{
		_inviterPlayerId = membersAndValues.GetOrDefault(InviterKey, string.Empty);
		_thanksGranted = membersAndValues.GetOrDefault(ThanksGrantedKey, false);
	}
}
