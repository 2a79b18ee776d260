using System;
using System.Collections.Generic;
using Legacy.Wellezo.Dravalin;
using Legacy.Wellezo.Dravalin.GuildsModelV2;
using UnityEngine;

/// <summary>
/// The player's alliance (co-op): which alliance the player is in, as the guild service knows it,
/// the alliance events others listen to, the shared event data and currencies kept on the guild,
/// the alliance chat messages, and opening the alliance dialogs.
/// </summary>
public class AllianceManager : MonoBehaviour
{
	/// <summary>
	/// The level from which alliances are open to the player.
	/// </summary>
	public const int UnlockLevel = 5;

	public const int MaximumMembersPerAlliance = 30;

	/// <summary>
	/// The stars an alliance needs for each tier, best tier first.
	/// </summary>
	public const long AllianceTier1Threshold = 3000;
	public const long AllianceTier2Threshold = 1000;
	public const long AllianceTier3Threshold = 0;

	/// <summary>
	/// The guild meta key holding the co-op event data (the challenges, which the co-op's member
	/// scores are read from).
	/// </summary>
	public const string EventMetaKey = "challenges";

	/// <summary>
	/// The player attribute holding the weekly challenge points of the previous week.
	/// </summary>
	public const string WcpPrevPtsKey = "wcpPrevPts";

	/// <summary>
	/// The player attribute counting the helping hands the player donated.
	/// </summary>
	public const string KnightsDonatedKey = "knightsDonated";

	/// <summary>
	/// The name of the beach club, the alliance building, in the farm.
	/// </summary>
	public const string BeachClubObjectName = "BeachClub";

	private const string ErrorTitleKey = "AllianceManager_Error_Title";

	public static AllianceManager Instance { get; private set; }

	/// <summary>
	/// Raised when the player's alliance changed (joined, left, another one).
	/// </summary>
	public static event Action CurrentAllianceChanged;

	/// <summary>
	/// Raised when the player joined an alliance: its id, whether the player owns it.
	/// </summary>
	public static event Action<string, bool> AllianceJoin;

	/// <summary>
	/// Raised when the player left an alliance: its id.
	/// </summary>
	public static event Action<string> AllianceQuit;

	/// <summary>
	/// Raised when the player created an alliance: auto accept, level requirement, language.
	/// </summary>
	public static event Action<bool, int, string> AllianceCreate;

	public static event Action AllianceRequestHero;

	/// <summary>
	/// Raised when the player lent a hero to another member: the member's id.
	/// </summary>
	public static event Action<string> AllianceLendHero;

	/// <summary>
	/// Raised once the player's alliance (or having none) is known.
	/// </summary>
	public static event Action AllianceInitialized;

	public static event Action StartEventV2;

	public static event Action<AllianceZaldeLin> AllianceZaldeLinChange;

	public static AllianceInfo CurrentAlliance { get; private set; }

	public static bool IsAllianceInitialized { get; private set; }

	/// <summary>
	/// The helping hands the player donated to alliance members.
	/// </summary>
	public static long KnightsDonated { get; set; }

	private static AllianceZaldeLin _currentAllianceZaldeLin;

	private static bool _joiningForEvent;

	/// <summary>
	/// How far the player is in the alliance introduction; a change is announced.
	/// </summary>
	public static AllianceZaldeLin CurrentAllianceZaldeLin
	{
		get { return _currentAllianceZaldeLin; }
		set
		{
			if (_currentAllianceZaldeLin != value)
			{
				_currentAllianceZaldeLin = value;
				if (AllianceZaldeLinChange != null)
				{
					AllianceZaldeLinChange(value);
				}
			}
		}
	}

	public static bool InAlliance
	{
		get { return CurrentAlliance != null; }
	}

	public static bool IsUnlocked
	{
		get { return SVLevelManager.Instance != null && SVLevelManager.Instance.Level >= UnlockLevel; }
	}

	private void Awake()
	{
		Instance = this;
	}

	private void OnEnable()
	{
		TormeVexNotifications.GameDidLoad += OnGameDidLoad;
	}

	private void OnDisable()
	{
		TormeVexNotifications.GameDidLoad -= OnGameDidLoad;
	}

	private void OnDestroy()
	{
		if (Instance == this)
		{
			Instance = null;
		}
	}

	private void OnGameDidLoad()
	{
		if (!SVGameManager.VisitMode)
		{
			RefreshCurrentAlliance(null);
		}
	}

	/// <summary>
	/// Asks the service which alliance the player is in and fetches it; the player counts as
	/// initialized afterwards, in an alliance or not.
	/// </summary>
	public static void RefreshCurrentAlliance(Action done)
	{
		GuildsV2.Player.GetGuildId(SVGameManager.PlayerIDString, delegate(GuildsV2.CallbackArgs<GuildIdDataModel> args)
		{
			GuildIdDataModel data = args.ResponseContainer != null ? args.ResponseContainer.SingleItem : null;
			if (args.Result != GuildsV2.Result.Success || data == null || string.IsNullOrEmpty(data.GuildId))
			{
				if (args.Result == GuildsV2.Result.Success)
				{
					SetCurrentAlliance(null);
				}
				FinishInitialization(done);
				return;
			}
			AllianceInfo.GetInfoFromServer(data.GuildId, delegate(AllianceInfoFetchResult result)
			{
				if (result.AllianceInfo != null)
				{
					SetCurrentAlliance(result.AllianceInfo);
					// The members are named by their game data (the co-op's leaderboard shows them).
					result.AllianceInfo.RefreshMemberSummaryBlobs(null);
				}
				FinishInitialization(done);
			});
		});
	}

	private static void FinishInitialization(Action done)
	{
		bool first = !IsAllianceInitialized;
		IsAllianceInitialized = true;
		if (first && AllianceInitialized != null)
		{
			AllianceInitialized();
		}
		if (done != null)
		{
			done();
		}
	}

	/// <summary>
	/// Makes this the player's alliance (null: none) and announces the change; leaving an
	/// alliance raises AllianceQuit.
	/// </summary>
	public static void SetCurrentAlliance(AllianceInfo alliance)
	{
		AllianceInfo previous = CurrentAlliance;
		if (previous == alliance)
		{
			return;
		}
		CurrentAlliance = alliance;
		if (previous != null && (alliance == null || alliance.Id != previous.Id) && AllianceQuit != null)
		{
			AllianceQuit(previous.Id);
		}
		if (CurrentAllianceChanged != null)
		{
			CurrentAllianceChanged();
		}
		// A co-op joined from an event's flow starts the event.
		if (alliance != null && _joiningForEvent)
		{
			_joiningForEvent = false;
			RaiseStartEventV2();
		}
	}

	/// <summary>
	/// Joins the alliance; on success it becomes the player's alliance.
	/// </summary>
	public static void Join(AllianceInfo alliance, AllianceResultCallback callback)
	{
		GuildsV2.Members.AddPlayerToGuild(alliance.Id, SVGameManager.PlayerIDString, delegate(GuildsV2.CallbackArgs<GuildMembershipDataModel> args)
		{
			if (args.Result == GuildsV2.Result.Success)
			{
				GuildMembershipDataModel membership = args.ResponseContainer != null ? args.ResponseContainer.SingleItem : null;
				alliance.AddMember(SVGameManager.PlayerIDString, membership != null ? membership.Roles : null);
				AllianceInfo.AddToCache(alliance);
				SetCurrentAlliance(alliance);
				if (AllianceJoin != null)
				{
					AllianceJoin(alliance.Id, false);
				}
			}
			if (callback != null)
			{
				callback(args);
			}
		});
	}

	/// <summary>
	/// Creates an alliance led by the player; on success it becomes the player's alliance.
	/// </summary>
	public static void Create(AllianceInfo alliance, bool autoAccept, AllianceResultCallback callback)
	{
		GuildCreateParameters parameters = new GuildCreateParameters(alliance.Name, alliance.Description);
		parameters.CreatorPlayerId = SVGameManager.PlayerIDString;
		parameters.InviteStatus = autoAccept ? GuildInviteStatus.OPEN : GuildInviteStatus.CLOSED;
		parameters.Meta = alliance.GetAttributes();
		GuildsV2.Guild.Create(parameters, delegate(GuildsV2.CallbackArgs<GuildCreateResponseDataModel> args)
		{
			GuildCreateResponseDataModel data = args.ResponseContainer != null ? args.ResponseContainer.SingleItem : null;
			if (args.Result == GuildsV2.Result.Success && data != null)
			{
				AllianceInfo created = new AllianceInfo(data.GuildId);
				created.SetAttributes(alliance.GetAttributes());
				created.AddMember(SVGameManager.PlayerIDString, new List<string> { AllianceInfo.LeaderRole });
				AllianceInfo.AddToCache(created);
				SetCurrentAlliance(created);
				if (AllianceCreate != null)
				{
					AllianceCreate(autoAccept, created.LevelRequirement, created.Language);
				}
				if (AllianceJoin != null)
				{
					AllianceJoin(created.Id, true);
				}
			}
			if (callback != null)
			{
				callback(args);
			}
		});
	}

	public static bool IsAllianceMember(string playerId)
	{
		return CurrentAlliance != null && CurrentAlliance.IsMember(playerId);
	}

	public static void RaiseAllianceRequestHero()
	{
		if (AllianceRequestHero != null)
		{
			AllianceRequestHero();
		}
	}

	public static void RaiseAllianceLendHero(string playerId)
	{
		KnightsDonated++;
		if (AllianceLendHero != null)
		{
			AllianceLendHero(playerId);
		}
	}

	public static void RaiseStartEventV2()
	{
		if (StartEventV2 != null)
		{
			StartEventV2();
		}
	}

	/// <summary>
	/// The alliances with the most stars, or the newest, best first.
	/// </summary>
	public static void GetTopAlliances(AllianceV2BrowsePanel.SortType sortType, GetAllianceListCallback callback)
	{
		List<GuildsV2.SortCriteria> sort = new List<GuildsV2.SortCriteria>
		{
			new GuildsV2.SortCriteria(sortType == AllianceV2BrowsePanel.SortType.Newest ? "created" : AllianceInfo.StarsKey, true)
		};
		GuildsV2.Search.SearchByGuildName(null, false, null, 0, MaximumMembersPerAlliance, null, null, sort, null, delegate(GuildsV2.CallbackArgs<SearchResultSet<GuildDataModel>> args)
		{
			List<AllianceInfo> alliances = new List<AllianceInfo>();
			SearchResultSet<GuildDataModel> set = args.ResponseContainer != null ? args.ResponseContainer.SingleItem : null;
			if (args.Result == GuildsV2.Result.Success && set != null && set.ResultSet != null)
			{
				foreach (GuildDataModel guild in set.ResultSet)
				{
					AllianceInfo info = new AllianceInfo(guild);
					AllianceInfo.AddToCache(info);
					alliances.Add(info);
				}
			}
			if (callback != null)
			{
				callback(args, alliances);
			}
		});
	}

	/// <summary>
	/// The co-op event data kept on the guild; null when not in an alliance or on failure.
	/// </summary>
	public static void GetEventMetaData(Action<Dictionary<string, object>> callback)
	{
		if (CurrentAlliance == null)
		{
			callback(null);
			return;
		}
		GuildsV2.Guild.Meta.GetSubset(CurrentAlliance.Id, EventMetaKey, delegate(GuildsV2.CallbackArgs<GenericDataModel> args)
		{
			Dictionary<string, object> data = null;
			GenericDataModel model = args.ResponseContainer != null ? args.ResponseContainer.SingleItem : null;
			if (args.Result == GuildsV2.Result.Success && model != null && model.Data != null)
			{
				data = model.Data;
			}
			callback(data);
		});
	}

	/// <summary>
	/// Writes the challenges' data into the co-op event data kept on the guild.
	/// </summary>
	public static void UpdateEventMetaData(Dictionary<string, object> challenges, AllianceResultCallback callback)
	{
		if (CurrentAlliance == null)
		{
			return;
		}
		Dictionary<string, object> meta = new Dictionary<string, object>
		{
			{ EventMetaKey, challenges }
		};
		GuildsV2.Guild.Meta.Put(CurrentAlliance.Id, meta, delegate(GuildsV2.CallbackArgs<GuildDataModel> args)
		{
			if (callback != null)
			{
				callback(args);
			}
		});
	}

	/// <summary>
	/// The amount of a co-op event currency kept on the guild; 0 when unknown.
	/// </summary>
	public static void GetCoopEventPoints(string currencyName, Action<int> callback)
	{
		if (CurrentAlliance == null)
		{
			callback(0);
			return;
		}
		GuildsV2.Guild.Currencies.GetAmount(CurrentAlliance.Id, currencyName, delegate(GuildsV2.CallbackArgs<GenericDataModel> args)
		{
			int points = 0;
			GenericDataModel model = args.ResponseContainer != null ? args.ResponseContainer.SingleItem : null;
			if (args.Result == GuildsV2.Result.Success && model != null && model.Data != null)
			{
				points = Convert.ToInt32(model.Data.GetOrDefault(currencyName, (object)0));
			}
			callback(points);
		});
	}

	/// <summary>
	/// Adds to the player's own currencies in the alliance.
	/// </summary>
	public static void PerformPlayerCurrencyTransaction(List<CurrencyActionParameters> actions, AllianceResultCallback callback)
	{
		if (CurrentAlliance == null)
		{
			return;
		}
		GuildsV2.Player.Currencies.PostTransaction(SVGameManager.PlayerIDString, CurrentAlliance.Id, actions, delegate(GuildsV2.CallbackArgs<PlayerDataModel> args)
		{
			if (callback != null)
			{
				callback(args);
			}
		});
	}

	/// <summary>
	/// Adds to the alliance's currencies.
	/// </summary>
	public static void PerformGuildCurrencyTransactions(List<CurrencyActionParameters> actions, AllianceResultCallback callback)
	{
		if (CurrentAlliance == null)
		{
			return;
		}
		GuildsV2.Guild.Currencies.PostTransactions(CurrentAlliance.Id, actions, delegate(GuildsV2.CallbackArgs<MultipleGuildCurrencyTransactionDataModel> args)
		{
			if (callback != null)
			{
				callback(args);
			}
		});
	}

	/// <summary>
	/// Keeps the player's weekly challenge points as last week's on the player's alliance record.
	/// </summary>
	public static void UpdatePlayerWcpPrevPts()
	{
		if (CurrentAlliance == null || WeeklyChallengeEventV2Manager.Instance == null)
		{
			return;
		}
		Dictionary<string, object> attributes = new Dictionary<string, object>
		{
			{ WcpPrevPtsKey, WeeklyChallengeEventV2Manager.Instance.CurrentPoints }
		};
		GuildsV2.Player.Attributes.Put(SVGameManager.PlayerIDString, CurrentAlliance.Id, attributes, null);
	}

	/// <summary>
	/// Counts a gift sent to an alliance member (or to the alliance when no member is named).
	/// </summary>
	public static void TrackGiftSent(string recipientId)
	{
		if (StatManager.Instance != null)
		{
			StatManager.Instance.TrackCount("alliance", "gift", "sent", CurrentAlliance != null ? CurrentAlliance.Id : string.Empty, recipientId ?? string.Empty, 1);
		}
	}

	/// <summary>
	/// Posts a message in one of the alliance's conversations; the callback gets the error, or
	/// null on success.
	/// </summary>
	public static void SendCustomMessageToChat(SVConversationInfo conversation, AllianceChatMessage message, Action<string> callback)
	{
		if (CurrentAlliance == null)
		{
			callback("NOT_IN_ALLIANCE");
			return;
		}
		AllianceChatManager.SendMessage(conversation, message, callback);
	}

	/// <summary>
	/// The beach club building of the farm, null when there is none.
	/// </summary>
	public static GameObject GetBeachClubGO()
	{
		return GameObject.Find(BeachClubObjectName);
	}

	/// <summary>
	/// Opens the alliance dialog (on the given alliance, or the player's), or tells the player
	/// alliances are still locked.
	/// </summary>
	public static void OpenManagerOrLockedDialog(bool showCreate = false, string allianceId = null)
	{
		if (!IsUnlocked)
		{
			SVGenericMultifunctionDialog.OpenLocalized("AllianceManager_Locked_Title", "AllianceManager_Locked_Description", "Ok");
			return;
		}
		AllianceV2ManagerDialog dialog = SVUIManager.Instance.OpenCustomDialog<AllianceV2ManagerDialog>();
		if (dialog != null)
		{
			dialog.Show(showCreate, allianceId);
		}
	}

	/// <summary>
	/// Opens the alliance dialog on the list of alliances to join, for a co-op event.
	/// </summary>
	public static void JoinCoopForEventFlow()
	{
		_joiningForEvent = true;
		OpenManagerOrLockedDialog(!InAlliance, null);
	}

	public static void ShowErrorDialog(string errorKey)
	{
		SVGenericMultifunctionDialog.OpenLocalized(ErrorTitleKey, "AllianceManager_Error_" + errorKey, "Ok");
	}

	public static void ShowErrorResultDialog(ResultCode code)
	{
		ShowErrorDialog(code.ToString());
	}
}
