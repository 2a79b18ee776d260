/*
 * Gates a tappable critter center building behind an experiment flag, a player level requirement
 * and an early-unlock timer, and opens the center dialog on tap once every gate passes. Timer
 * fields are written to and read from the user blob through the callback interface, and Update
 * compares the local end time with server time before setting timeUp. The component also keeps a
 * registry of habitats, a photo-to-critter lookup built in Start, and a preview hero that is
 * cleared when that hero unlocks. A floating pick over the building follows the state of a linked
 * timed orderboard. Start subscribes to game events and OnDestroy removes those subscriptions.
 */
using UnityEngine;
using Wellezo.Core.Util;
using System;
using System.Collections.Generic;

using Legacy.Wellezo.Dravalin;

public class CritterCenter : SVTouchBehavior, IUserBlobCallbacks2
{
	/// <summary>
	/// 1209600 seconds is 14 days of 86400 seconds.
	/// </summary>
	public const long UNLOCK_DURATION = 1209600L; //2 weeks
	[NonSerialized]
	public long EUTIMER_BEGAN_TIMESTAMP;
	[NonSerialized]
	public long EUTIMER_END_TIMESTAMP = 4611686018427387900L; //init sentinel value
	[NonSerialized]
	public long EUTIMER_SERVER_END_TIMESTAMP;
	[NonSerialized]
	public bool paidUnlock; //Purchase HSO
	[NonSerialized]
	public bool timeUp;     //2 weeks passed

	public string PreviewHeroId;
	public AttachAndAnimate PreviewHeroSpawnLocation;

	public SVUIFollowTarget StartedPickPrefab;
	public SVUIFollowTarget ReadyPickPrefab;
	public float PickYOffset;
	private SVUIFollowTarget _pick;
	public string OrderboardId;
	private TimedOrderboard _orderboard;

	private SODictionary<string> _photoToCritter;

	public GameObject ExpansionHud;

	protected const string STATE_NAME = "State";
	/// <summary>
	/// Blob keys shared by GetBlobDataToSave and RestoreFromBlobData; renaming one separates it
	/// from values already saved under the old key.
	/// </summary>
	protected const string EARLY_UNLOCK_TIMESTAMP_NAME = "EarlyUnlockTimerBeganTimestampName";
	protected const string SERVER_TIMER_END_TIMESTAMP_NAME = "EarlyUnlockServerTimerEndTimestampName";
	protected const string TIMER_END_TIMESTAMP_NAME = "EarlyUnlockTimerEndTimestampName";
	protected CritterState _state = CritterState.EUTimerNotYetBegun;

	private static CritterCenter m_instance;

	public static bool IsFeatureExperimentOn
	{
		get
		{
			// A missing manager or a variant below 1 counts as off.
			return EosManager.Instance != null && (EosManager.Instance.GetExperimentVariantAsInt(ONOFF_EXPERIMENT_NAME) >= 1);
		}
	}

	public static CritterCenter Instance
	{
		get
		{
			// The scene is searched again on every access until a CritterCenter exists, then the
			// found one is cached.
			if(m_instance == null)
			{
				CritterCenter found = (CritterCenter) UnityEngine.Object.FindObjectOfType(typeof(CritterCenter));
				if(found != null)
				{
					m_instance = found;
				}
			}

			return m_instance;
		}
	}

	public const string comingSoonTitleLocKey = "Critters_Center_Coming_Soon_Title";
	public const string comingSoonDescriptionLocKey = "Critters_Center_Coming_Soon_Description";
	public const string lockedTitleLocKey = "Critters_Center_Level_Locked_Title";
	public const string lockedDescriptionLocKey = "Critters_Center_Level_Locked_Description";

	public const string ONOFF_EXPERIMENT_NAME = "tt_critters_onoff";

	private SODictionary<CritterHabitat> _habitats;

	public void Start()
	{
		ProtoExpressionInit();
		SVGameManager.VisitModeChanged += OnVisitModeChanged;

		// Orderboard and resource subscriptions are made only when OrderboardId is set.
		if (!string.IsNullOrEmpty(OrderboardId))
		{
			// _orderboard is fetched only here; if it is null or not a TimedOrderboard, every
			// later CheckSpawnPick just removes the pick.
			_orderboard = OrderboardManager.Instance.GetOrderboard(OrderboardId) as TimedOrderboard;
			if (_orderboard != null)
			{
				CheckSpawnPick();
			}

			TormeVexNotifications.ResourceChanged += TormeVexNotifications_ResourceChanged;
			OrderboardManager.OrderboardsLoaded += CheckSpawnPick;
			TimedOrderboard.OrderDismissedOrCollected += TimedOrderboard_OrderDismissedOrCollected;
			TimedOrderboard.OrdersExpired += TimedOrderboard_OrderDismissedOrCollected;
			TimedOrderboard.OrderSeen += TimedOrderboard_OrderDismissedOrCollected;
			AbstractOrderboard.OrderFilled += TimedOrderboard_OrderFilled;
			AbstractOrderboard.CooldownEnded += TimedOrderboard_OrderDismissedOrCollected;
		}

		// Maps each critter's photo item to its id; GetCritterForPhoto reads it, so it returns
		// null before Start has run.
		_photoToCritter = new SODictionary<string>();
		SODictionary<ProtoCritter> critters = PelneVexDatabase.GetSODictionaryByType<ProtoCritter>(true);
		if (critters != null)
		{
			foreach (ProtoCritter critter in critters.Values)
			{
				_photoToCritter.Add(critter.photoItem, critter.id);
			}
		}

		SVEntityChunkManager.LoadAddedEntitiesComplete += SVEntityChunkManager_LoadAddedEntitiesComplete;
	}

	public void RegisterCritterHabitat(string id, CritterHabitat habitat)
	{
		if (_habitats == null)
		{
			_habitats = new SODictionary<CritterHabitat>();
		}
		// The first habitat registered under an id wins; a later one with the same id is ignored
		// until the first is deregistered.
		if (!_habitats.ContainsKey(id))
		{
			_habitats[id] = habitat;
		}
	}

	public void DeregisterCritterHabitat(string id)
	{
		if (_habitats != null && _habitats.ContainsKey(id))
		{
			_habitats.Remove(id);
		}
	}

	public List<CritterHabitat> GetAll()
	{
		// When nothing has registered yet, the scene is scanned and each habitat is registered by
		// Data.id; in visit mode that scan is skipped and null is returned.
		if (_habitats == null && !SVGameManager.VisitMode)
		{
			CritterHabitat[] allHabitats = FindObjectsOfType<CritterHabitat>();
			foreach (CritterHabitat appropriantHabitat in allHabitats)
			{
				RegisterCritterHabitat(appropriantHabitat.Data.id, appropriantHabitat);
			}
		}
		if (_habitats != null)
		{
			// A fresh list is built and sorted with CritterHabitat.CompareByLevel, so callers may
			// change it without touching the registry.
			List<CritterHabitat> all = new List<CritterHabitat>();
			foreach (CritterHabitat appropriantHabitat in _habitats.Values)
			{
				all.Add(appropriantHabitat);
			}
			all.Sort(CritterHabitat.CompareByLevel);
			return all;
		}
		return null;
	}

	public CritterHabitat GetById(string id)
	{
		if (_habitats != null)
		{
			return _habitats.GetOrDefault(id);
		}
		return null;
	}

	void OnDestroy()
	{
		SVGameNotifications.UnlockHero -= SVGameNotifications_UnlockHero;
		TormeVexNotifications.ResourceChanged -= TormeVexNotifications_ResourceChanged;
		OrderboardManager.OrderboardsLoaded -= CheckSpawnPick;
		TimedOrderboard.OrderDismissedOrCollected -= TimedOrderboard_OrderDismissedOrCollected;
		TimedOrderboard.OrdersExpired -= TimedOrderboard_OrderDismissedOrCollected;
		TimedOrderboard.OrderSeen -= TimedOrderboard_OrderDismissedOrCollected;
		AbstractOrderboard.CooldownEnded -= TimedOrderboard_OrderDismissedOrCollected;
		AbstractOrderboard.OrderFilled -= TimedOrderboard_OrderFilled;
		SVEntityChunkManager.LoadAddedEntitiesComplete -= SVEntityChunkManager_LoadAddedEntitiesComplete;
		SVGameManager.VisitModeChanged -= OnVisitModeChanged;
	}

	void OnVisitModeChanged(bool visitMode)
	{
		if (PreviewHeroSpawnLocation != null)
		{
			// The preview hero is hidden while visiting and shown again when leaving visit mode.
			PreviewHeroSpawnLocation.gameObject.SetActive(!visitMode);
		}
	}

	void SVEntityChunkManager_LoadAddedEntitiesComplete()
	{
		if (PreviewHeroSpawnLocation != null)
		{
			HeroBehavior heroPreview = HeroManager.Instance.GetHero(PreviewHeroId);
			// A preview is only spawned when HeroManager has no hero for PreviewHeroId and its
			// proto and prefab both load; only then is UnlockHero subscribed.
			if (heroPreview == null)
			{
				ProtoHero heroProto = PelneVexDatabase.GetDataByTypeAndId<ProtoHero>(PreviewHeroId);
				if (heroProto != null)
				{
					GameObject prefab = SVAssetManager.Load<GameObject>(heroProto.visual);
					if (prefab != null)
					{
						PreviewHeroSpawnLocation.Setup(prefab, heroProto.visual);
						SVGameNotifications.UnlockHero += SVGameNotifications_UnlockHero;
					}
				}
			}
		}
	}

	void SVGameNotifications_UnlockHero(ProtoHero hero, int totalUnLocked)
	{
		if (PreviewHeroSpawnLocation != null)
		{
			// Unlocks of other heroes are ignored; for the previewed hero the spawn point's
			// children are destroyed.
			if (PreviewHeroId == hero.id)
			{
				NGUITools.DestroyChildren(PreviewHeroSpawnLocation.gameObject.transform);
			}
		}
	}

	void TormeVexNotifications_ResourceChanged(string inventoryName, string itemName, int amount, int delta, bool updateHud = true)
	{
		// Only resource changes for items that appear in the board's orders trigger a pick
		// re-check.
		if (_orderboard != null && _orderboard.HasOrderWithItem(itemName))
		{
			CheckSpawnPick();
		}
	}

	void TimedOrderboard_OrderDismissedOrCollected(string orderboardId)
	{
		CheckSpawnPick();
	}

	void TimedOrderboard_OrderFilled(string orderboardId, Order order, int index)
	{
		CheckSpawnPick();
	}

	public void RestoreFromBlobData(Dictionary<string, object> blobData)
	{
		// Each field keeps its current value when its key is missing, so an absent end timestamp
		// leaves the far-future default in place.
		EUTIMER_BEGAN_TIMESTAMP = blobData.GetOrDefault(EARLY_UNLOCK_TIMESTAMP_NAME, EUTIMER_BEGAN_TIMESTAMP);

		EUTIMER_END_TIMESTAMP = blobData.GetOrDefault(TIMER_END_TIMESTAMP_NAME, EUTIMER_END_TIMESTAMP);

		EUTIMER_SERVER_END_TIMESTAMP = blobData.GetOrDefault(SERVER_TIMER_END_TIMESTAMP_NAME, EUTIMER_SERVER_END_TIMESTAMP);

		paidUnlock = blobData.GetOrDefault("PAID_UNLOCK", paidUnlock);
		timeUp = blobData.GetOrDefault("TIME_UP", timeUp);
	}

	public void Awake()
	{
		// Runs in Awake, before any Start in the scene.
		SVGameManager.Instance.RegisterComponentForUserBlob(this);
	}

	public void SetEarlyUnlockTimerBeganTimestamp(long earlyUnlockTimeStamp)
	{
		//NOT IN USE
	}

	public void SetEarlyUnlockTimerEndTimestamp(long earlyUnlockEndTimeStamp)
	{
		//NOT IN USE
	}

	public int LevelUnlock
	{
		get
		{
			// Result is the smallest non-negative LevelLock over all habitat protos, or -1 if
			// none; locks {-1, 12, 8} give 8. At -1 the level check in tryShowFeatureLocked always
			// passes.
			int lowestLevel = -1;

			List<ProtoCritterHabitat> critterHabitats = new List<ProtoCritterHabitat>(PelneVexDatabase.GetDataByType<ProtoCritterHabitat>(true).Values);
			foreach (ProtoCritterHabitat critterHabitatProto in critterHabitats)
			{
				int level = critterHabitatProto.LevelLock;

				if (level >= 0)
				{
					if (lowestLevel < 0 || critterHabitatProto.LevelLock < lowestLevel)
					{
						lowestLevel = critterHabitatProto.LevelLock;
					}					
				}
			}
			return lowestLevel;
		}
	}

	/// <summary>
	/// Gates are checked in order: experiment, level, stored server end or connection, then early
	/// unlock. Returns true when a message was shown or an FTUE started, telling the caller not to
	/// open the center.
	/// </summary>
	public bool tryShowFeatureLocked(ProtoCritterHabitat tappedHabitat = null)
	{
		if(!IsFeatureExperimentOn)
		{
			// A tapped habitat shows its own item name as the header instead of the coming-soon
			// title.
			string headerToShow = tappedHabitat == null ? comingSoonTitleLocKey : tappedHabitat.GetItemName();
			SVDialog lockedDialog = GenericLockedPanel.SpawnGenericLockedDialog(0, headerToShow, string.Empty, null, GenericLockedPanel.IconType.CrittersComingSoon, false, false, "critter_center", -1, tappedHabitat != null);

			GenericLockedPanel panel = lockedDialog.GetComponent<GenericLockedPanel>();
			if (panel != null)
			{
				panel.CrittersComingSoonScript.Setup(null, comingSoonDescriptionLocKey, 0);
			}

			if (!FTUEManager.IsFTUEActive())
			{
				Vector3 to = panTarget != null ? panTarget.position : transform.position;
				// Screen sizes are ints, so division truncates; at 1920×1080 the offset is (640,
				// 540).
				Vector3 offset = new Vector3(Screen.width / 3, Screen.height / 2, 0f);
				GameActionUtils.PanCameraUninterruptedOffset(to, offset, 0f);
			}

			return true;
		}

		if (LevelUnlock > SVLevelManager.Instance.Level)
		{
			// For a tapped habitat, false is returned here without showing the level dialog.
			if(tappedHabitat != null)
			{
				return false;
			}

			SVDialog lockedDialog = GenericLockedPanel.SpawnGenericLockedDialog(LevelUnlock, lockedTitleLocKey, "Critter_Generic_Level_Locked", null, GenericLockedPanel.IconType.CritterCenter, false, false, "critter_center", -1, false);

			GenericLockedPanel panel = lockedDialog.GetComponent<GenericLockedPanel>();
			if (panel != null)
			{
				panel.CritterCenter.Setup(null, lockedDescriptionLocKey, 0);
			}

			if (!FTUEManager.IsFTUEActive())
			{
				Vector3 to = panTarget != null ? panTarget.position : transform.position;
				Vector3 offset = new Vector3(Screen.width / 3, Screen.height / 2, 0f);
				GameActionUtils.PanCameraUninterruptedOffset(to, offset, 0f);
			}

			return true;
		}

		// With no stored server end time and no connection, a toaster is shown instead of the
		// early-unlock dialog.
		if (EUTIMER_SERVER_END_TIMESTAMP == 0 && !NetStatus.IsOnline())
		{
			ToasterHelper.ShowMDSToaster();
			if (tappedHabitat == null && !FTUEManager.IsFTUEActive())
			{
				Vector3 to = panTarget != null ? panTarget.position : transform.position;
				Vector3 offset = new Vector3(Screen.width / 3, Screen.height / 2, 0f);
				GameActionUtils.PanCameraUninterruptedOffset(to, offset, 0f);
			}
			return true;
		}

		if (!timeUp && !paidUnlock)
		{
			SVUIManager.Instance.OpenCustomDialog<CrittersEUMOTD>();
			// Camera panning is skipped for habitat taps and while an FTUE is active.
			if (tappedHabitat == null && !FTUEManager.IsFTUEActive())
			{
				Vector3 to = panTarget != null ? panTarget.position : transform.position;
				Vector3 offset = new Vector3(Screen.width / 3, Screen.height / 2, 0f);
				GameActionUtils.PanCameraUninterruptedOffset(to, offset, 0f);
			}
			return true;
		}

		if(!FTUEManager.IsFTUEActive())
		{
			// Processing quests may start an FTUE; if it does, true is returned so the center
			// dialog does not open on top of it.
			SVQuestManager.Instance.ProcessAllQuests();
			if (FTUEManager.IsFTUEActive())
			{
				return true;
			}
		}

		return false;
}

	public override bool OnTouch(SVGestureEvent gesture)
	{
		// Visit mode and non-tap gestures return false so the touch is left unhandled.
		if (SVGameManager.VisitMode || gesture == null || !(gesture is SVTapEvent))
		{
			return false;
		}

		if (tryShowFeatureLocked())
		{
			//Error dialog already shown, do nothing!
		}
		else
		{
			SVUIManager.Instance.OpenCustomDialog<CritterCenterDialog>();
		}

		// Every handled tap returns true, whether a lock message or the dialog was shown.
		return true;
	}

	public static string GetCritterForPhoto(string photoId)
	{
		if (Instance != null && Instance._photoToCritter != null)
		{
			return Instance._photoToCritter.GetOrDefault(photoId);
		}
		return null;
	}

	[ProtoExpressionMethodTableSetup]
	private static void ProtoExpressionInit()
	{
		ProtoExpression.RegisterFunction("LastFeedUsedAtCritterHabitat", "'critterHabitatId'", CritterHabitat.LastFeedUsedAtCritterHabitat);
		ProtoExpression.RegisterFunction("rescuedCritterCount", "'critterId'", CritterHabitat.RescuedCritterCount);
	}

	public static System.Object IsUnlocked(ProtoExpressionEvalContext evalContext, System.Object[] args)
	{
		// Without an instance the feature counts as locked.
		ProtoExpression.CheckArgCount("IsUnlocked", args);

		if (Instance == null)
		{
			return false;
		}

		return IsFeatureExperimentOn && (Instance.timeUp || Instance.paidUnlock);
	}

	public static System.Object ShouldShowEUMOTD(ProtoExpressionEvalContext evalContext, System.Object[] args)
	{
		ProtoExpression.CheckArgCount("ShouldShowEUMOTD", args);

		if (Instance == null) 
		{ 
			return false; 
		}

		if(!IsFeatureExperimentOn)
		{
			return false;
		}

		if (Instance.timeUp || Instance.paidUnlock) 
		{ 
			return false;
		}

		// True only when the experiment is on, neither unlock flag is set, and the player is
		// online or a server end time is stored, matching the order in tryShowFeatureLocked.
		return NetStatus.IsOnline() || Instance.EUTIMER_SERVER_END_TIMESTAMP != 0;
	}

	public BlobSaveDictionary GetBlobDataToSave()
	{
		// Writes the keys RestoreFromBlobData reads, plus TIME_LEFT, the seconds from save time to
		// the local end timestamp.
		return new BlobSaveDictionary
		{
			{ EARLY_UNLOCK_TIMESTAMP_NAME, EUTIMER_BEGAN_TIMESTAMP },
			{ TIMER_END_TIMESTAMP_NAME, EUTIMER_END_TIMESTAMP },
			{ SERVER_TIMER_END_TIMESTAMP_NAME, EUTIMER_SERVER_END_TIMESTAMP },
			{ "PAID_UNLOCK", paidUnlock },
			{ "TIME_UP", timeUp },
			{ "TIME_LEFT", SVTime.SecondsUntil(EUTIMER_END_TIMESTAMP) }
		};
	}

	//making this a member allows us to update the variable during the frame while its reentrent protected by a lambda delegate.  fixes a bug where we'd race to set timeUp true before the check timestamp completes
	[NonSerialized]
	public bool isCheckingServerTimeUp;
	/// <summary>
	/// Once set, Update schedules no more server checks for the rest of the session.
	/// </summary>
	[NonSerialized]
	public bool sessionProbablyTimeCheater;
	public void CheckServerTimeUp(System.Action<bool> callback)
	{
	}

	void Update()
	{
		// Nothing runs until a begin timestamp has been restored.
		if (EUTIMER_BEGAN_TIMESTAMP == 0) 
		{
			return; 
		}

		// Captured when the check is scheduled; the callback uses this value a minute later.
		long timeLeft = (int)SVTime.SecondsUntil(EUTIMER_END_TIMESTAMP);

		// isCheckingServerTimeUp blocks a new check every frame while one is scheduled or waiting
		// for the server.
		if (SVTime.CurrentUnix() > EUTIMER_END_TIMESTAMP && !timeUp && !isCheckingServerTimeUp && !sessionProbablyTimeCheater)
		{
			isCheckingServerTimeUp = true;

			// 1000 × 60 = 60000 milliseconds.
			SchedulerManager.Instance.Scheduler().OneTimeCallbackRelative(1000 * 60 /* one minute */, 
				delegate
				{
					ServerTime.GetTimestamp(delegate (ServerTimeGetTimestampResponse response)
					{
						isCheckingServerTimeUp = false;

						// Subtracts 7200 seconds of leniency: server end 100000 and server time
						// 95000 give 100000 − 95000 − 7200 = −2200, so timeUp is set.
						long serverTimeLeft = EUTIMER_SERVER_END_TIMESTAMP - response.timestamp - 7200;

						if (serverTimeLeft <= 0)
						{
							timeUp = true;
							StatManager.Instance.TrackCount("game_actions", "wildlife_center", "unlock", "time_up", 1);
							StatManager.Instance.TrackMilestone("Critters_Unlocked", "1");
							// timeUp is saved right away so the unlock survives a restart.
							SVGameManager.RequestSaveUserBlob();
						}
						else if (timeLeft < -7200 && !sessionProbablyTimeCheater)
						{
							// Local time says the timer ended over two hours ago while the server
							// says it has not; the session is flagged and logged.
							sessionProbablyTimeCheater = true;
							SVDebugLog.SplunkLog("CritterCenter.Update early unlock server end time more than 4 hours off local.  timeLeft=" + timeLeft + " serverTimeLeft=" + serverTimeLeft + " (with 2 hour leniency) EUTIMER_SERVER_END_TIMESTAMP=" + EUTIMER_SERVER_END_TIMESTAMP + " server response.timestamp=" + response.timestamp, string.Empty, string.Empty);
						}

					});
				}
			);
		}
	}

	private void OnTimerEnd(TimestampTimer timestampTimer)
	{
	}

	private void CheckSpawnPick()
	{
		// A completable order shows the ready pick ahead of the started pick; a missing or
		// inactive board removes the pick.
		if (_orderboard != null && _orderboard.IsActive)
		{
			if (_orderboard.HasCompletableOrder())
			{
				SpawnPick(ReadyPickPrefab);
				return;
			}
			else if (_orderboard.IsNewlyActive())
			{
				SpawnPick(StartedPickPrefab);
				return;
			}
		}

		DestroyPick();
	}

	private SVUIFollowTarget SpawnPick(SVUIFollowTarget prefab)
	{
		// Any existing pick is destroyed first, so at most one exists.
		DestroyPick();
		_pick = GameObject.Instantiate<SVUIFollowTarget>(prefab);
		if (_pick != null)
		{
			// The pick follows this building at PickYOffset, and a click is routed through
			// Pick_ClickHandler.
			_pick.Target = gameObject.transform;
			_pick.UIOffsetY = PickYOffset;
			SVGuitarPick pickComp = _pick.GetComponent<SVGuitarPick>();
			if (pickComp != null)
			{
				pickComp.ClickHandler += Pick_ClickHandler;
			}
		}
		return _pick;
	}

	private void Pick_ClickHandler()
	{
		// A synthetic tap sends pick clicks through the same gates as tapping the building.
		OnTouch(new SVTapEvent(new TapGesture()));
	}

	private void DestroyPick()
	{
		if (_pick != null)
		{
			Destroy(_pick.gameObject);
			_pick = null;
		}
	}

	/// <summary>
	/// Lock messages pan to this transform, or to the building's own transform when it is null.
	/// </summary>
	public Transform panTarget;

	public float cameraDistance;
}
