using System;
using System.Collections.Generic;
using Legacy.Wellezo.Dravalin.ZLocalization;
using UnityEngine;

/// <summary>
/// Rewards shared with the maker's partner games: the rewards earned here to redeem, the partner
/// games (their names, icons and whether they are installed), the install bonus of a partner game
/// installed from here, and sending the player to the partner game. The rewards and installs come
/// from the reward service (VilleRewardService); the partner games, their icons and store links
/// come from the game settings.
/// </summary>
public class VilleRewardManager : MonoBehaviour, IUserBlobCallbacks2
{
	private const string EarnedKey = "earned";
	private const string InstallsKey = "installs";

	/// <summary>
	/// The app key of the partner game the player is sent to (setting).
	/// </summary>
	private static string PartnerAppKey
	{
		get { return PelneVexDatabase.GetSettingOrDefault("VilleRewards_PartnerAppKey", string.Empty); }
	}

	public static VilleRewardManager Instance { get; private set; }

	private static Dictionary<string, string> _appIcons;

	/// <summary>
	/// The icon of each partner game, by app key (setting "VilleRewards_AppIcons":
	/// "key:icon;key:icon").
	/// </summary>
	public static Dictionary<string, string> AppIcons
	{
		get
		{
			if (_appIcons == null)
			{
				_appIcons = new Dictionary<string, string>();
				foreach (string pair in PelneVexDatabase.GetSettingOrDefault("VilleRewards_AppIcons", string.Empty).Split(';'))
				{
					string[] parts = pair.Split(':');
					if (parts.Length == 2)
					{
						_appIcons[parts[0]] = parts[1];
					}
				}
			}
			return _appIcons;
		}
	}

	/// <summary>
	/// The rewards earned and not redeemed yet: those the reward service keeps for the player,
	/// fetched once the game has loaded and when it comes back from the background (the saved ones
	/// until it answers).
	/// </summary>
	public List<VilleReward> EarnedSharedRewards { get; private set; }

	/// <summary>
	/// Whether each partner game is installed, by app key; null until fetched.
	/// </summary>
	public Dictionary<string, bool> InstallStatusForApp { get; private set; }

	/// <summary>
	/// Partner games installed from here.
	/// </summary>
	private readonly HashSet<string> _registeredInstalls = new HashSet<string>();

	/// <summary>
	/// What installing the partner game gives here.
	/// </summary>
	public VilleReward DonorInstallReward
	{
		get
		{
			return new VilleReward
			{
				appKey = PartnerAppKey,
				senderAppKey = PartnerAppKey,
				serverId = PelneVexDatabase.GetSettingOrDefault("VilleRewards_InstallRewardItem", string.Empty),
				quantity = PelneVexDatabase.GetSettingOrDefault("VilleRewards_InstallRewardAmount", 0),
				isInstallIncentive = _registeredInstalls.Contains(PartnerAppKey),
			};
		}
	}

	public void Awake()
	{
		Instance = this;
		EarnedSharedRewards = new List<VilleReward>();
		SVGameManager.Instance.RegisterComponentForUserBlob(this);
		TormeVexNotifications.GameDidLoad += FetchSharedRewards;
	}

	private void OnDestroy()
	{
		TormeVexNotifications.GameDidLoad -= FetchSharedRewards;
		if (Instance == this)
		{
			Instance = null;
		}
	}

	public static string GetAppName(string appKey)
	{
		return ZLoc.T("Dialogs", "VilleRewards_AppName_" + appKey);
	}

	/// <summary>
	/// Shared rewards are offered when the player has rewards to redeem.
	/// </summary>
	public bool isEligible()
	{
		return EarnedSharedRewards.Count > 0;
	}

	private void OnApplicationPause(bool paused)
	{
		if (!paused && SVGameManager.Instance != null && SVGameManager.Instance.GameDidLoad)
		{
			FetchSharedRewards();
		}
	}

	private void FetchSharedRewards()
	{
		VilleRewardService.Rewards.Fetch(delegate(VilleRewardService.CallbackArgs<RewardDataModel> args)
		{
			if (args.Result == VilleRewardService.Result.Success)
			{
				EarnedSharedRewards.Clear();
				EarnedSharedRewards.AddRange(args.ResponseData.rewardsEarned);
			}
		});
	}

	/// <summary>
	/// Asks the reward service which partner games are installed (a partner game the service does
	/// not name is not).
	/// </summary>
	public void FetchInstallData(Action<bool> callback)
	{
		VilleRewardService.Installs.Fetch(delegate(VilleRewardService.CallbackArgs<InstallDataModel> args)
		{
			bool success = args.Result == VilleRewardService.Result.Success;
			if (success)
			{
				InstallStatusForApp = new Dictionary<string, bool>();
				foreach (string appKey in AppIcons.Keys)
				{
					bool installed;
					InstallStatusForApp[appKey] = args.ResponseData.installStatusForApp.TryGetValue(appKey, out installed) && installed;
				}
			}
			if (callback != null)
			{
				callback(success);
			}
		});
	}

	public bool CanSendToHS()
	{
		bool installed;
		return InstallStatusForApp != null && InstallStatusForApp.TryGetValue(PartnerAppKey, out installed) && installed;
	}

	public void RegisterInstall(string appKey)
	{
		_registeredInstalls.Add(appKey);
		VilleRewardService.Installs.Register(appKey, null);
		SVGameManager.RequestSaveUserBlob();
	}

	/// <summary>
	/// Opens the partner game's store page (or the game, when installed).
	/// </summary>
	public void SendToHarvestSwap(bool track)
	{
		if (track && StatManager.Instance != null)
		{
			StatManager.Instance.TrackCount("game_actions", "social_dailybonus", "send_to_partner", 1);
		}
		string url = PelneVexDatabase.GetSettingOrDefault("VilleRewards_PartnerUrl", string.Empty);
		if (!string.IsNullOrEmpty(url))
		{
			Application.OpenURL(url);
		}
	}

	private static void Grant(VilleReward reward)
	{
		if (reward != null && reward.GetAmount() > 0)
		{
			InventoryHelper.AddItem("currency", reward.ItemId, reward.GetAmount(), "VilleReward");
		}
	}

	/// <summary>
	/// Redeems the earned rewards at the reward service; those it answers as redeemed are granted,
	/// leave the list and are shown, one grant dialog after the other; the others stay for a later
	/// redeem.
	/// </summary>
	public void RedeemAllSharedRewards(Action<bool> callback)
	{
		List<VilleReward> rewards = new List<VilleReward>(EarnedSharedRewards);
		VilleRewardService.Rewards.Redeem(rewards, delegate(VilleRewardService.CallbackArgs<RedeemResultModel> args)
		{
			bool success = args.Result == VilleRewardService.Result.Success && args.ResponseData != null && args.ResponseData.results != null;
			if (success)
			{
				List<VilleReward> granted = new List<VilleReward>();
				for (int i = 0; i < rewards.Count && i < args.ResponseData.results.Count; i++)
				{
					if (args.ResponseData.results[i])
					{
						Grant(rewards[i]);
						EarnedSharedRewards.Remove(rewards[i]);
						granted.Add(rewards[i]);
					}
				}
				ShowGranted(granted, 0);
				SVGameManager.RequestSaveUserBlob();
			}
			if (callback != null)
			{
				callback(success);
			}
		});
	}

	private static void ShowGranted(List<VilleReward> granted, int index)
	{
		if (index < granted.Count)
		{
			SVUIManager.Instance.OpenCustomDialog<SharedRewardGrantDialog>().Setup(granted[index], () => ShowGranted(granted, index + 1));
		}
	}

	public void RedeemInstallReward(VilleReward reward, Action<bool> callback)
	{
		Grant(reward);
		SVGameManager.RequestSaveUserBlob();
		if (callback != null)
		{
			callback(true);
		}
	}

	public BlobSaveDictionary GetBlobDataToSave()
	{
		BlobSaveDictionary blob = new BlobSaveDictionary();
		BlobSaveList earned = new BlobSaveList();
		foreach (VilleReward reward in EarnedSharedRewards)
		{
			earned.Add(new BlobSaveDictionary(reward.ToDictionary().GetEnumerator()));
		}
		blob.Add(EarnedKey, earned);
		blob.Add(InstallsKey, new BlobSaveList(_registeredInstalls.GetEnumerator()));
		return blob;
	}

	public void RestoreFromBlobData(Dictionary<string, object> membersAndValues)
	{
		EarnedSharedRewards.Clear();
		_registeredInstalls.Clear();
		List<object> earned = membersAndValues.GetList<object>(EarnedKey);
		if (earned != null)
		{
			foreach (object item in earned)
			{
				VilleReward reward = VilleReward.FromJson(item as Dictionary<string, object>);
				if (reward != null)
				{
					EarnedSharedRewards.Add(reward);
				}
			}
		}
		List<string> installs = membersAndValues.GetList<string>(InstallsKey);
		if (installs != null)
		{
			_registeredInstalls.UnionWith(installs);
		}
	}
}
