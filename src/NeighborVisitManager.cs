/*
 * Drives visiting a friend's farm and the speed seed currency used while there. VisitFriend,
 * reached directly or through DelayedVisit's polling coroutine, checks that visits are allowed.
 * When leaving home it snapshots the friend list and saves first, then loads the friend's blob,
 * and on success fills the static Neighbor properties and switches visit mode. At home,
 * IncrementUsedSpeedSeed records pending uses, and SpawnDoobers turns them into currency removals
 * and loot once the visit blob manager is ready. Update refills the currency on a cooldown, and
 * only the home game saves or restores the timer, the intro flag and the pending count.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Legacy.Wellezo.Dravalin.ZLocalization;

// doer person for visiting
// allows us to go visit, starts as a vcr post load, is used as
// a hook when the the game saves or loads data into the game

public sealed class NeighborVisitManager : MonoBehaviour, IUserBlobCallbacks2
{
	public delegate void FriendshipFertilizerEvent();
	public static event FriendshipFertilizerEvent OnUseFriendshipFertilizer;
	private static void FriendshipFertilizerHandler()
	{
		if (OnUseFriendshipFertilizer != null)
		{
			OnUseFriendshipFertilizer();
		}
	}

	public delegate void VisitFriendEvent(string playerId);
	public static event VisitFriendEvent OnVisitFriend;
	private static void VisitFriendHandler(string playerId)
	{
		if (OnVisitFriend != null)
		{
			OnVisitFriend(playerId);
		}
	}

	/// <summary>
	/// Unix time of the next currency refill. 0 means not armed, and OnGameDidLoad sets it to 1 so
	/// the first Update refills at once.
	/// </summary>
	private long _speedSeedTime = 0;

	/// <summary>
	/// Uses recorded by IncrementUsedSpeedSeed and not yet paid out by SpawnDoobers; it is saved in
	/// the blob, so pending uses survive a reload.
	/// </summary>
	private int _usedSpeedSeed = 0;

	static bool DisplayedSpeedSeedIntro = false;

	// doober for speed seeds
	public GameObject GuitarPick;

	//
	// public properties
	//

	public static long NeighborPlayerID { get; private set; }
	public static string NeighborName { get; private set; }
	public static int NeighborLikeCount { get; private set; }
	public static string PictureURL { get; private set; }
	public static int MySpeedSeed { get; private set; }
	public static int NeighborXP { get; private set; }
	public static int SpeedSeedTime { get; private set; }
	public static string NeighborGuild { get; private set; }
	public static Friend NeighborFriend { get; private set; }
	public static List<Friend> Friends { get; private set; }
	public static string NeighborVisitSource { get; set; }


	/// <summary>
	/// Parsed from the setting's string on every read; int.Parse throws FormatException if the
	/// value is not an integer.
	/// </summary>
	public static int MaxFriendshipFertilizerToShow
	{
		get
		{
			return int.Parse(PelneVexDatabase.GetSetting("FertilizerReceiveCap").stringValue);
		}
	}
	public static int CurrentFriendshipFertilizerCount { get; set; }
	private static string currencyName = "speedseedvisit";

	static bool _isNeighborLiked = false;

	public static NeighborVisitManager Instance;

	public static void GotoVisitState()
	{
		SVGameStateManager _gameStateManager = SVGameStateManager.Instance;

		if (_gameStateManager != null && _gameStateManager.CurrentState() != VisitState.Instance)
		{
			_gameStateManager.PushGameState(VisitState.Instance);
		}
	}

	/// <summary>
	/// Changes only the cached count and flag for the neighbor being shown, then pushes the new
	/// like state to VisitState.
	/// </summary>
	public static void LikePlayer(long playerID)
	{
		NeighborLikeCount++;
		_isNeighborLiked = true;

		VisitState.SetLikeStates(_isNeighborLiked);
	}

	public static void UnlikePlayer(long playerID)
	{
		NeighborLikeCount--;
		_isNeighborLiked = false;

		VisitState.SetLikeStates(_isNeighborLiked);
	}

	public static bool IsNeighborLikedByMe()
	{
		return _isNeighborLiked;
	}

	public void Awake()
	{
		SVGameManager.Instance.RegisterComponentForUserBlob(this);

		SVEntityChunkManager.LoadAddedEntitiesComplete += this.OnGameDidLoad;
	}

	public static bool VisitsAllowed()
	{
		// Each condition is a load or spawn still in progress, so a visit is refused until every
		// entity is loaded and nothing else is mid-flight.
		if (SVGameManager.VisitModeLoading || HighlightAvailableExpansions.AreVisitsBlocked() || AllianceKnightsManager.FarmHandSpawnInFlight || !SVEntityChunkManager.AllEntitiesLoaded)
		{
			return false;
		}

		return true;
	}

	bool enableVisits = false;

	/// <summary>
	/// Refill interval in seconds, added to Unix time in Update; Start replaces this default with
	/// the runtime setting when one exists.
	/// </summary>
	int cooldowntime = 64800;

	void Start()
	{
		// Instance is set in Start, not Awake, so callers reading it before this component starts
		// get null.
		Instance = this;

		cooldowntime = SVZRuntime.GetOrDefault("SpeedSeedVisitCooldown", cooldowntime);

		// At home the friend snapshot taken for the last visit is dropped; during a visit it is
		// kept.
		if (!SVGameManager.VisitMode && Friends != null)
		{
			Friends.Clear();
			Friends = null;
		}

		CurrentFriendshipFertilizerCount = 0;
	}

	void Update()
	{
		// Once the deadline passes, the next one is scheduled from now rather than from the old
		// deadline, and the currency is topped up to its max. Example: the value 1 set on load
		// fires on the first frame and schedules now + cooldowntime.
		if (_speedSeedTime != 0 && _speedSeedTime < SVTime.CurrentUnix())
		{
			_speedSeedTime = SVTime.CurrentUnix() + cooldowntime;

			InventoryHelper.Currency.Add(currencyName, (int)InventoryHelper.Currency.GetMaxValue(currencyName), "SpeedSeedCooldown");
			MySpeedSeed = InventoryHelper.Currency.GetCount(currencyName);
			SVGameManager.RequestSaveUserBlob();
		}

		// The long timer is copied into the public int property each frame.
		SpeedSeedTime = (int)_speedSeedTime;
	}

	private void OnGameDidLoad()
	{
		// Unsubscribes on the first call, so this runs once per load.
		SVEntityChunkManager.LoadAddedEntitiesComplete -= this.OnGameDidLoad;
		// Home game: starts the payout loop, arms the refill timer if no saved time exists, and
		// reads the seed count. Visit game: only enables visits, because SpawnDoobers, which
		// otherwise sets the flag, is not started.
		if (!SVGameManager.VisitMode)
		{
			StartCoroutine(SpawnDoobers());
			if (_speedSeedTime == 0)
			{
				_speedSeedTime = 1;
			}

			MySpeedSeed = InventoryHelper.Currency.GetCount(currencyName);
		}
		else
		{
			enableVisits = true;
		}
	}

	public void DelayedVisit(Friend f, string visitUISource)
	{
		NeighborVisitSource = visitUISource;
		SocialHelpManager.Instance.FetchSocialRequestsByZids(f.PlayerID);
		StartCoroutine(GoVisitFriend(f));
	}

	IEnumerator GoVisitFriend(Friend f)
	{
		// Polls every 0.1 s until no dialog is open and VisitsAllowed passes. VisitFriend still
		// checks enableVisits and may return without visiting.
		while (SVUIManager.Instance.AnyOpenDialogs() || !VisitsAllowed())
		{
			yield return new WaitForSeconds(0.1f);
		}
		VisitFriend(f);
	}

	IEnumerator SpawnDoobers()
	{		
		// wait for visit load to not be visit load

		while (true)
		{
			// The first loop waits until FriendAppendBlobManager exists and reports
			// doneSpinningUp.
			FriendAppendBlobManager visitBlobManager = FriendAppendBlobManager.Instance;

			if (visitBlobManager != null)
			{
				if (visitBlobManager.doneSpinningUp)
				{
					break;
				}
				else
				{
					yield return new WaitForSeconds(0.1f);
				}
			}
			else
			{
				yield return new WaitForSeconds(0.1f);
			}
		}

		// The second loop runs every second for the component's lifetime: it pays out pending
		// uses, then sets enableVisits.
		while (true)
		{
			// missed speedseed detection from visiting
			if (!SVGameManager.VisitMode && LootTableManager.Instance != null && SVUIManager.Instance != null && _usedSpeedSeed > 0)
			{
				Dictionary<string, int> spawned = new Dictionary<string, int>();
				// Each pending use removes one seed if any remain and picks a loot table: the
				// all-spent table when the count is 0, otherwise Award1. Example: 2 seeds and 2
				// uses give the first use 1 left and Award1, the second 0 left and AwardAllSpent.
				while (_usedSpeedSeed > 0)
				{
					MySpeedSeed = InventoryHelper.Currency.GetCount(currencyName);
					if (MySpeedSeed > 0)
					{
						InventoryHelper.Currency.Remove(currencyName, 1, "UseSpeedSeed");
						MySpeedSeed--;
					}

					string loottable;

					if (MySpeedSeed == 0)
					{
						loottable = (string)PelneVexDatabase.GetSetting("SpeedSeedVisitAwardAllSpent");
					}
					else
					{
						loottable = (string)PelneVexDatabase.GetSetting("SpeedSeedVisitAward1");
					}

					if (loottable != null && !string.IsNullOrEmpty(loottable) && UICamera.currentCamera != null)
					{
						// spawn a couple doobers at the player
						LootArgs loot = new LootArgs(loottable);
						// spawn the doobers for the drops, let player collect
						Dictionary<string, int> winnings = LootTableManager.Instance.PeekDoobers(loot, null);
						// Drops are summed per resource across all uses, so each resource gets one
						// doober below.
						foreach(string key in winnings.Keys)
						{
							if (spawned.ContainsKey(key))
							{
								spawned[key] += winnings[key];
							}
							else
							{
								spawned[key] = winnings[key];
							}
						}
					}
					_usedSpeedSeed--;
				}
				// pausetime is the index of the resource key, so doobers pause (index + 1) × 0.5
				// s: 0.5, 1.0 and 1.5 s. Keys with 0 still advance it.
				int pausetime = 0;
				// Doobers start at the screen centre, 10 units in front of the main camera.
				Vector3 pos = Camera.main.ViewportToWorldPoint(new Vector3(0.5f, 0.5f, 10f));
				foreach (string key in spawned.Keys)
				{
					if (spawned[key] > 0)
					{
						GameObject doobGameObject = SVUIManager.Instance.CreateDooberForResource(key, spawned[key], pos, 0f, pausetime);
						if (doobGameObject != null)
						{
							SVDoober doober = doobGameObject.GetComponent<SVDoober>();
							if (doober != null)
							{
								doober.PauseTime = ((pausetime + 1) * 0.5f);
								doober.DisperseOnMap = false;
								doober.TextColor = Color.white;
							}
						}
					}
					pausetime++;
				}
				SVGameManager.RequestSaveUserBlob();
			}
			enableVisits = true;
			yield return new WaitForSeconds(1.0f);
		}
	}


	void OnDestroy()
	{
		// Also unsubscribes here in case the load never completed.
		Instance = null;
		SVEntityChunkManager.LoadAddedEntitiesComplete -= this.OnGameDidLoad;
	}

	//
	// public
	//

	public void ShowIntro(bool forceIt = false)
	{
		if (SVGameManager.VisitMode)
		{
			// Shows the intro when forced or when it has not been seen. The flag is set only the
			// first time and is mirrored to FriendAppendBlobManager.
			if (forceIt || DisplayedSpeedSeedIntro == false)
			{
				SVUIManager.Instance.OpenDialogByName("FriendshipFertilizerInfoGuide");
				if (DisplayedSpeedSeedIntro == false)
				{
					DisplayedSpeedSeedIntro = true;
					FriendAppendBlobManager visitBlobManager = FriendAppendBlobManager.Instance;
					if (visitBlobManager != null)
					{
						visitBlobManager.SetDisplayedSpeedSeedIntro();
					}
				}
			}
		}
	}

	public void SetDisplayedSpeedSeedIntro()
	{
		DisplayedSpeedSeedIntro = true;
		SVGameManager.RequestSaveUserBlob();
	}

	public void ShowOutOfSpeedSeed()
	{
		if (MySpeedSeed <= 0)
		{
			SVUIManager.Instance.OpenDialogByName("OutOfFriendshipFertilizerDialog");
		}
	}

	public void IncrementUsedSpeedSeed()
	{
		// Counted only at home; in visit mode the call does nothing, and the event is not raised
		// either.
		if (SVGameManager.VisitMode == false)
		{
			FriendshipFertilizerHandler();
			_usedSpeedSeed++;
			SVGameManager.RequestSaveUserBlob();
		}
	}

	public void VisitFriend(Friend friend)
	{
		// enableVisits becomes true after OnGameDidLoad in visit mode, or after the first pass of
		// SpawnDoobers at home; until then requests are ignored.
		if (!enableVisits)
		{
			return;
		}

		if (!VisitsAllowed())
		{
			return;
		}

		SVGameStateManager gameStateManager = SVGameStateManager.Instance;
		SocialManager socialManager = SocialManager.Instance;
		SVGameManager svgm = SVGameManager.Instance;

		// only change into visit mode if we are not in visit mode
		if (svgm != null && gameStateManager != null && socialManager != null)
		{
			// Only when leaving home are the toasters dismissed, the visit tracked, the friend
			// list snapshotted and the own blob saved before the friend's data loads. Going from
			// one visit to another only loads.
			if (!SVGameManager.VisitMode)
			{
				SVToaster.DismissAllToasters();
				SVTooltip.DismissAllTooltips();

				VisitFriendHandler(friend != null ? friend.PlayerID : "unknown");

				StatManager.Instance.TrackSocial(sEvent: "visit",
					s3: (friend != null ? friend.ZID : "invalid_friend_zid"),
					s4: WellezoConvert.ToStringInvariant(MySpeedSeed));

				Friends = new List<Friend>();

				foreach (Friend f in socialManager.AppUserFriends.Values)
				{
					Friends.Add(f);
				}

				svgm.SaveUserBlob();
            }

			// Set before the async load, so VisitsAllowed refuses further visits meanwhile; of the
			// two branches below, only the failure branch clears it.
			SVGameManager.VisitModeLoading = true;

			SVBlobLoadingManager loader = SVBlobLoadingManager.Instance as SVBlobLoadingManager;

			// Use loader.LoadUser instead of SVGameManager.LoadUser. It gives us async load views in the Visit Scene instead of freezing.
			loader.LoadUser(friend.PlayerID, success =>
			{
				if (success)
				{
					// Convert.ToInt64 parses the string id and throws if it is not numeric.
					NeighborPlayerID = System.Convert.ToInt64(friend.PlayerID);
					NeighborName = friend.FarmName;
					NeighborLikeCount = friend.NumLikes;
					NeighborXP = friend.Level;
					_isNeighborLiked = socialManager.IsLiked(NeighborPlayerID);
					PictureURL = friend.Picture;
					NeighborGuild = friend.GuildId;
					NeighborFriend = friend;

					// Raises a cached count of 0 to 1 when the neighbor is already liked, so the
					// count includes this player's like.
					if (_isNeighborLiked && NeighborLikeCount == 0)
					{
						// this would be an unlike, so, subtract one
						NeighborLikeCount++;
					}

					SVGameManager.ChangeVisitMode(friend.PlayerID);
					GraphManager.RaiseFriendableInteraction(
						friend.PlayerID,
						GraphManager.FriendReason.VISITED);
				}
				else
				{
					SVGenericDialog.OpenLocalized("NeighborVisit_Error_Header", "NeighborVisit_Error_FailedToGetFriendData");
					SVGameManager.VisitModeLoading = false;
				}
			});
		}
	}

	public bool UseSpeedSeed(string id, string protoId, Vector3 position)
	{
		// Returns false and shows the out-of-seed dialog when none remain. Otherwise it returns
		// true, even when no visit blob manager exists and only the tracking and decrement happen.
		if (MySpeedSeed > 0)
		{
			StatManager.Instance.TrackSocial(sEvent: "fertilize",
										s3: WellezoConvert.ToStringInvariant(NeighborPlayerID),
										s4: protoId);

			MySpeedSeed--;

			FriendAppendBlobManager visitBlobManager = FriendAppendBlobManager.Instance as FriendAppendBlobManager;
			if (visitBlobManager != null)
			{
				visitBlobManager.SpeedSeedUsed();
				visitBlobManager.SpeedSeedSent(NeighborPlayerID, id);

				// The last seed gives fly-off text and the all-spent loot; other uses give Award1.
				// Both drop at the UI position converted to world space.
				if (MySpeedSeed == 0)
				{
					// NO SeedCoins left, show them a message about it
					SVFlyOffTextManager.Instance.SpawnText(ZLoc.T("Dialogs", "Neighbor_SpeedSeedLastUsed"), position, 3f);
					string loottable = (string)PelneVexDatabase.GetSetting("SpeedSeedVisitAwardAllSpent");
					// Popup some loot for being out of speedseed
					if (!string.IsNullOrEmpty(loottable) && UICamera.currentCamera != null)
					{
						// spawn a couple doobers at the player
						LootArgs loot = new LootArgs(loottable);
						// spawn the doobers for the drops, let player collect
						LootTableManager.Instance.SpawnDoobersAt(loot, UIHelper.UIToWorldPoint(position));
					}
				}
				else
				{
					string loottable = (string)PelneVexDatabase.GetSetting("SpeedSeedVisitAward1");
					if (!string.IsNullOrEmpty(loottable) && UICamera.currentCamera != null)
					{
						// spawn a couple doobers at the player
						LootArgs loot = new LootArgs(loottable);
						// spawn the doobers for the drops, let player collect
						LootTableManager.Instance.SpawnDoobersAt(loot, UIHelper.UIToWorldPoint(position));
					}
				}
			}
		}
		else
		{
			ShowOutOfSpeedSeed();
			return false;
		}
		return true;
	}

	public void AddFriendFertilizer()
	{
		// Changes only the local count; the currency inventory is not touched.
		MySpeedSeed++;
	}

	public void SpeedSeedReceived(long playerId, string object_id)
	{
		// Mills are searched before crops under the entities root. The first one whose id matches
		// is fast-finished and the search stops; if nothing matches, nothing happens.
		MillStage[] millStages = SVEntitiesManager.Instance.gameObject.GetComponentsInChildren<MillStage>();
		foreach (MillStage millStage in millStages)
		{
			MillStage m = millStage.GetComponent<MillStage>();
			if (m != null)
			{
				if (m.GetId() == object_id)
				{
					m.FastFinishFromVisit(playerId);
					return;
				}
			}
		}

		GenericCropStage[] crops = SVEntitiesManager.Instance.gameObject.GetComponentsInChildren<GenericCropStage>();
		foreach (GenericCropStage crop in crops)
		{
			if (crop != null)
			{
				if (crop.GetId() == object_id)
				{
					crop.FastFinishFromVisit(playerId);
					return;
				}
			}
		}
	}

	public BlobSaveDictionary GetBlobDataToSave()
	{
		// In visit mode it returns null, so nothing from this component is written into the
		// friend's data.
		if (!SVGameManager.VisitMode)
		{
			BlobSaveDictionary result = new BlobSaveDictionary
			{
				{ "speedSeedTime", _speedSeedTime },
				{ "displayedSpeedseedIntro", DisplayedSpeedSeedIntro },
				{ "usedSpeedSeed", _usedSpeedSeed },
			};
			return result;
		}

		return null;
	}

	public void RestoreFromBlobData(Dictionary<string, object> dict)
	{
		// don't try and change visit speedseed count from the blob, we just save it, and update it locally
		// the parts for refreshing and sending your speedseed should only be sent to you

		// this file gets written to chunks but we want to ignore those because they are only for displaying (and also causes problems if read/written to incorrectly)
		if (!SVGameManager.VisitMode)
		{
			// The timer falls back to 0 and the other two keep their current values when keys are
			// missing.
			_speedSeedTime = dict.GetOrDefault("speedSeedTime", 0);
			DisplayedSpeedSeedIntro = dict.GetOrDefault("displayedSpeedseedIntro", DisplayedSpeedSeedIntro);
			_usedSpeedSeed = dict.GetOrDefault("usedSpeedSeed", _usedSpeedSeed);
		}
	}
}
