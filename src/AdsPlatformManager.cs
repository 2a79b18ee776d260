using System;
using System.Collections.Generic;
using UnityEngine;
using Wellezo.Ads.UnityAdsWrapper;

/// <summary>
/// Watch to earn: whether a rewarded video can be offered in a slot (the quest slot, the game
/// board slot), showing it through the ads package, counting the day's views (an IAdsViewer kept in
/// the user blob) and granting the reward once a video has been watched to its end.
/// </summary>
public class AdsPlatformManager : MonoBehaviour, IUserBlobCallbacks2
{
	public delegate void ShowRewardDialogDelegate(WatchToEarnRewards reward, string platform);

	public delegate void OnVideoFinishedDelegate(string slotId, bool completed);

	/// <summary>
	/// The platform whose videos are shown.
	/// </summary>
	public static string CURRENT_PLATFORM = "unity";

	public const string QUEST_SLOT_ID = "w2e_quest";
	public const string GAMEBOARD_SLOT_ID = "w2e_game_board";
	public const string XPROMO_HUD_SLOT_ID = "xpromo_hud";

	const string kQuestType = "quest";
	const string kGameBoardType = "game_board";
	const string kLevelGateSetting = "WatchToEarnLevelGate";
	const string kRewardDialogName = "WatchToEarnRewardDialog";

	public static AdsPlatformManager Instance { get; private set; }

	/// <summary>
	/// Raised when the number of views left changes.
	/// </summary>
	public static event Action OnUpdateViews;

	private IAdsViewer _viewer = new GenericAdViewer();

	public void Awake()
	{
		Instance = this;
		if (SVGameManager.Instance != null)
		{
			SVGameManager.Instance.RegisterComponentForUserBlob(this);
		}
		// The ads service starts here, so that its placements' videos can be offered.
		if (AdsService != null)
		{
			AdsService.Initialize();
		}
	}

	private void OnDestroy()
	{
		if (Instance == this)
		{
			Instance = null;
		}
	}

	#region Blob

	public BlobSaveDictionary GetBlobDataToSave()
	{
		BlobSaveDictionary data = new BlobSaveDictionary();
		data.Add(GenericAdViewer.PERSISTENCE_DICT_KEY, _viewer.GetBlobDataToSave());
		return data;
	}

	public void RestoreFromBlobData(Dictionary<string, object> membersAndValues)
	{
		_viewer.RestoreFromBlobData(membersAndValues);
	}

	#endregion

	#region Slots and types

	/// <summary>
	/// The watch to earn type ("quest", "game_board") of a slot; a type is its own type, and no slot
	/// is the quest type.
	/// </summary>
	public string GetTypeForSlotID(string slotId)
	{
		if (slotId == GAMEBOARD_SLOT_ID || slotId == kGameBoardType)
		{
			return kGameBoardType;
		}
		return kQuestType;
	}

	public static string GetSlotIDForType(string type)
	{
		if (type == kGameBoardType || type == GAMEBOARD_SLOT_ID)
		{
			return GAMEBOARD_SLOT_ID;
		}
		return QUEST_SLOT_ID;
	}

	#endregion

	#region Availability

	/// <summary>
	/// Why watch to earn is off: "Level" below the level gate, empty when it is on.
	/// </summary>
	public static string GetDisableReason()
	{
		object gate = PelneVexDatabase.GetSetting(kLevelGateSetting);
		if (gate != null && SVLevelManager.Instance != null && SVLevelManager.Instance.Level < Convert.ToInt32(gate))
		{
			return "Level";
		}
		return string.Empty;
	}

	/// <summary>
	/// Ads may use the advertising id; the device stand-in never limits ad tracking.
	/// </summary>
	public static bool IsIDFAEnabled()
	{
		return true;
	}

	public bool IsFeatureEnabled(string slotOrType)
	{
		return string.IsNullOrEmpty(GetDisableReason());
	}

	/// <summary>
	/// True when the ads package has a video ready for the slot.
	/// </summary>
	public bool CanShowVideoAd(string slotId, string platform = null)
	{
		UnityAdsServiceBase service = AdsService;
		return service != null && service.IsAdReady(GetSlotIDForType(slotId));
	}

	public bool HasViews()
	{
		return _viewer.HasViews();
	}

	public int GetViewsAvailable()
	{
		return _viewer.GetViewsAvailable();
	}

	public void RaiseUpdateViews()
	{
		if (OnUpdateViews != null)
		{
			OnUpdateViews();
		}
	}

	private static UnityAdsServiceBase AdsService
	{
		get
		{
			UnityAdsPackage package = UnityAdsBootstrap.UnityAdsPackage;
			return package != null ? package.UnityAdsService : null;
		}
	}

	#endregion

	#region Videos and rewards

	public string GetW2EReward(string platform)
	{
		return _viewer.GetW2EReward(platform);
	}

	public int GetW2ERewardAmount(string platform)
	{
		return _viewer.GetW2ERewardAmount(platform);
	}

	/// <summary>
	/// Shows a video of the type's slot when one is ready and views are left; a video watched to its
	/// end counts a view and, with showRewardDialog, offers its reward in the reward dialog.
	/// </summary>
	public void ShowVideoAd(string type, bool showRewardDialog, string platform = null)
	{
		if (platform == null)
		{
			platform = CURRENT_PLATFORM;
		}
		string slotId = GetSlotIDForType(type);
		if (!CanShowVideoAd(slotId, platform) || !HasViews())
		{
			Debug.Log("[AdsPlatformManager] No video to show for " + slotId);
			return;
		}
		AdsService.ShowAd(slotId, result => OnVideoFinished(slotId, result.ShouldGrant, showRewardDialog, platform));
	}

	private void OnVideoFinished(string slotId, bool completed, bool showRewardDialog, string platform)
	{
		if (!completed)
		{
			return;
		}
		_viewer.IncrementViews();
		if (showRewardDialog)
		{
			ShowRewardDialog(new WatchToEarnRewards(GetW2EReward(platform), GetW2ERewardAmount(platform)), platform);
		}
	}

	private void ShowRewardDialog(WatchToEarnRewards reward, string platform)
	{
		GameObject dialog = SVUIManager.Instance.OpenDialogByName(kRewardDialogName);
		WatchToEarnRewardDialog rewardDialog = dialog != null ? dialog.GetComponent<WatchToEarnRewardDialog>() : null;
		if (rewardDialog != null)
		{
			rewardDialog.Initialize(reward, platform);
		}
		else
		{
			ClaimReward(platform, reward);
		}
	}

	/// <summary>
	/// Sprays the reward of a watched video to the HUD, whose doobers put it in the player's
	/// inventory.
	/// </summary>
	public void ClaimReward(string platform, WatchToEarnRewards reward)
	{
		if (reward == null || string.IsNullOrEmpty(reward.RewardName) || InventoryHelper.Currency == null)
		{
			return;
		}
		SVUIManager.Instance.SprayDoobersForResource(reward.RewardName, reward.Amount);
		SVGameManager.RequestSaveUserBlob();
	}

	#endregion

	#region Branded HUD ad

	/// <summary>
	/// The branded HUD ad comes with a cross promotion the ads package does not offer: none is
	/// available.
	/// </summary>
	public bool IsBrandedHudAdAvailable()
	{
		return false;
	}

	public string GetBrandedHudImageUrl()
	{
		return null;
	}

	public void ShowBrandedHudAd()
	{
	}

	#endregion
}
