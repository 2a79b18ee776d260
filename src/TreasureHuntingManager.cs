/*
 * Runs a timed sea-search feature: it keeps one state record per sea sector, moves each record
 * from idle to searching to searched, and resets the whole sea after every sector is searched.
 * Start builds the records from the sea-sector prototypes, and the game-load event then places
 * them on a grid and starts a coroutine that refreshes highlights and the chest-ready flag once a
 * second. Taps are projected onto the sea plane and turned into a sector key. That key either
 * opens the search dialog, offers a paid rush, or collects the loot. A new search waits for a
 * "placed" event before its timer counts. Progress goes to the user blob and comes back from it,
 * with _sectorData and _searching holding the state that all methods share.
 */
using Legacy.Wellezo.Dravalin;
using Legacy.Wellezo.Dravalin.ZLocalization;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public sealed class TreasureHuntingManager : MonoBehaviour, IGestureListener, IUserBlobCallbacks2
{
	/// <summary>
	/// Runtime state of one sea sector, stored under its prototype id in "x,y" form. The search
	/// fields only matter in SEARCHING, and ClearSearch and CompleteSearch zero them again.
	/// </summary>
	public class Sector
	{
		public ProtoSeaSector ProtoData;

		/// <summary>
		/// Sector grid coordinates decoded from the key in LoadData, not tile coordinates.
		/// </summary>
		public int x;

		public int y;

		/// <summary>
		/// World-space centre of the sector at seaLevel, filled in by LoadData.
		/// </summary>
		public Vector3 position;

		public SearchState searchState;

		/// <summary>
		/// Start of the search in unix seconds. It is reset when the boat is placed, and a paid
		/// rush moves it back by searchDuration.
		/// </summary>
		public long searchTime;

		public string searchTool;

		public int searchDuration;

		/// <summary>
		/// True from StartSearch until the "placed" search event arrives. While it is set, the
		/// sector is left out of highlighting, fast-finish prompts and the chest-ready check.
		/// </summary>
		public bool waitForBoat;

		public FastFinish fastFinish;

		public GameObject target;

		/// <summary>
		/// True only in SEARCHING while the end time searchTime + searchDuration is still ahead. A
		/// SEARCHING sector that reads false here has finished its timer and waits for a tap to
		/// collect.
		/// </summary>
		public bool isSearching
		{
			get
			{
				if (searchState == SearchState.SEARCHING)
				{
					return SVTime.SecondsUntil(searchTime + searchDuration) > 0f;
				}
				return false;
			}
		}

		/// <summary>
		/// Builds the tap and prompt anchor on first use under the manager's transform, at the
		/// sector centre. Its box collider is one sector edge long on every axis: with tileSize 4
		/// and 10 tiles per sector it is a 40-unit cube. Later calls return the same object.
		/// </summary>
		public GameObject GetTarget()
		{
			if (target == null)
			{
				target = new GameObject(ProtoData.id + "-target");
				target.transform.parent = Instance.transform;
				target.transform.localScale = Vector3.one;
				target.transform.position = position;
				BoxCollider boxCollider = SVPhysicsHelper.AddCollider<BoxCollider>(target, true);
				float size = _tileSize * (float)_tilesPerSector;
				boxCollider.size = new Vector3(size, size, size);
			}
			return target;
		}
	}

	/// <summary>
	/// The integer values are stored in the save blob under "ss", so they must not be renumbered.
	/// </summary>
	public enum SearchState
	{
		IDLE = 0,
		SEARCHING = 1,
		SEARCHED = 2
	}

	/// <summary>
	/// Set by the constructor and cleared in OnDestroy. The static expression functions return
	/// false while it is null.
	/// </summary>
	public static TreasureHuntingManager Instance = null;

	public float seaLevel = -80f;

	public GameObject HighlighterPrefab;

	public SVDialog SearchPrefab;

	/// <summary>
	/// Tile-unit bounds of all defined sectors, computed in LoadData. The max edges are one sector
	/// past the last one, so they are exclusive.
	/// </summary>
	public static int SEA_MIN_EDGE_X;

	public static int SEA_MIN_EDGE_Y;

	public static int SEA_MAX_EDGE_X;

	public static int SEA_MAX_EDGE_Y;

	/// <summary>
	/// Blocks StartTreasureHuntingMode and StopTreasureHuntingMode while a HUD tween is pending.
	/// DelayedTransition or EndTransition clears it.
	/// </summary>
	private bool transition;

	private SODictionary<Sector> _sectorData;

	/// <summary>
	/// Sectors in SEARCHING state, whether they are waiting for the boat, timing or finished.
	/// HandleTap allows at most 3 of them.
	/// </summary>
	private HashSet<Sector> _searching = new HashSet<Sector>();

	/// <summary>
	/// Sector whose search dialog is open. It is handed to the highlighter and cleared by most
	/// state changes.
	/// </summary>
	private Sector _selected = null;

	/// <summary>
	/// Journal or sea-complete dialog currently shown. While it is set, a non-play tap closes it
	/// instead of selecting a sector.
	/// </summary>
	private GameObject _rewardDialog;

	private GameObject _allSearchedEffect;

	/// <summary>
	/// Keeps HighlightSector from starting CompleteAllSectors again while the completion sequence
	/// runs.
	/// </summary>
	private bool _playingAllSearchedEffect;

	/// <summary>
	/// True while treasure hunting mode is entered. PeriodicUpdate uses it to choose between the
	/// full highlight and the reduced alternate highlight.
	/// </summary>
	private bool _active;

	/// <summary>
	/// Set when every sector is searched but dialogs are still queued. It keeps PeriodicUpdate
	/// calling the highlight, so the completion check is retried.
	/// </summary>
	private bool _checkForFinish;

	private GameObject _lighthouse;

	private SeaSectorHighlighter _highlighter;

	/// <summary>
	/// Guards against starting a second PeriodicUpdate coroutine.
	/// </summary>
	private bool _isUpdating;

	/// <summary>
	/// The lighthouse, boat and buoy helpers are registered through AddAttachPoints and consumed by
	/// SurpriseAndDelight.
	/// </summary>
	private TreasureHuntingAnimHelper LighthouseAnims;

	private TreasureHuntingAnimHelper BoatAnims;

	private List<TreasureHuntingAnimHelper> BuoyAnims = new List<TreasureHuntingAnimHelper>(0);

	private TreasureHuntingAnimHelper ActiveBuoyAnim;

	public const string customMotdId = "MOTD_LighthouseEarlyAccess";

	private bool _uiFrozen;

	/// <summary>
	/// True when some placed search has run out its timer. PeriodicUpdate recomputes it and raises
	/// the chest-ready event only when it changes.
	/// </summary>
	public bool ReadyToCollect { get; private set; }

	public ProtoTreasureHunt ProtoData
	{
		get
		{
			return GetProtoData();
		}
	}

	/// <summary>
	/// Feature gate read from a database setting expression, with false as the evaluation default.
	/// </summary>
	public static bool isUnlocked()
	{
		return PelneVexDatabase.GetSetting("LighthouseIsFeatureEnabled").expressionValue.EvaluateOrDefault(false);
	}

	/// <summary>
	/// The merchant also needs at least 5 Map_Piece_01 in currency inventory.
	/// </summary>
	public static bool isMerchantUnlocked()
	{
		if (isUnlocked())
		{
			return InventoryHelper.Currency.GetCount("Map_Piece_01") >= 5;
		}
		return false;
	}

	/// <summary>
	/// Expression function with no arguments. It returns false in the editor and when no manager
	/// exists, so data evaluated there always sees the feature as locked.
	/// </summary>
	public static object isLighthouseUnlocked(ProtoExpressionEvalContext evalContext, object[] args)
	{
		ProtoExpression.CheckArgCount("isLighthouseUnlocked", args, new string[0]);
		if (evalContext.IsEditor || Instance == null)
		{
			return false;
		}
		return isUnlocked();
	}

	/// <summary>
	/// The HUD icon can show before the feature unlocks, namely while the early-access MOTD card is
	/// active.
	/// </summary>
	public static object isLighthouseHudIconEnabled(ProtoExpressionEvalContext evalContext, object[] args)
	{
		ProtoExpression.CheckArgCount("isLighthouseHudIconEnabled", args, new string[0]);
		if (evalContext.IsEditor || Instance == null)
		{
			return false;
		}
		if (isUnlocked())
		{
			return true;
		}
		if (MotdManager.Instance != null && MotdManager.Instance.IsCardActive("MOTD_LighthouseEarlyAccess"))
		{
			return true;
		}
		return false;
	}

	public static object isLighthouseMerchantUnlocked(ProtoExpressionEvalContext evalContext, object[] args)
	{
		ProtoExpression.CheckArgCount("isLighthouseMerchantUnlocked", args, new string[0]);
		if (evalContext.IsEditor || Instance == null)
		{
			return false;
		}
		return isMerchantUnlocked();
	}

	/// <summary>
	/// Does nothing when no object named Lighthouse_01 exists. Otherwise it focuses the camera on
	/// it and, once the focus finishes, enters the mode if requested and the manager still exists.
	/// </summary>
	public static void GoThere(bool enterMode = true)
	{
		GameObject gameObject = GameActionUtils.FindObjectByName("Lighthouse_01");
		if (gameObject != null)
		{
			float nonNormalizedDistance = SVRtsCameraController.GetNonNormalizedDistance(0.75f);
			SVRtsCameraController.FocusCameraAt(gameObject.transform.position, nonNormalizedDistance, delegate
			{
				if (enterMode && Instance != null)
				{
					Instance.StartTreasureHuntingMode();
				}
			});
		}
	}

	/// <summary>
	/// Read from database settings on every access. The tile and sector maths therefore always uses
	/// the current values.
	/// </summary>
	private static int _tilesPerSector
	{
		get
		{
			return (int)PelneVexDatabase.GetSetting("tilesPerSeaSector");
		}
	}

	private static float _tileSize
	{
		get
		{
			return (float)PelneVexDatabase.GetSetting("tileSize");
		}
	}

	/// <summary>
	/// Only an instance of exactly this type becomes Instance, so a derived instance does not
	/// replace it.
	/// </summary>
	public TreasureHuntingManager()
	{
		if (GetType() == typeof(TreasureHuntingManager))
		{
			Instance = this;
		}
	}

	public void Awake()
	{
		SVGameManager.Instance.RegisterComponentForUserBlob(this);
	}

	/// <summary>
	/// Creates one Sector per ProtoSeaSector, keyed by prototype id. Grid coordinates and positions
	/// stay zero until LoadData runs on game load. The three subscriptions are undone in OnDestroy.
	/// </summary>
	private void Start()
	{
		_sectorData = new SODictionary<Sector>();
		SODictionary<ProtoSeaSector> sODictionaryByType = PelneVexDatabase.GetSODictionaryByType<ProtoSeaSector>(true);
		foreach (ProtoSeaSector value in sODictionaryByType.Values)
		{
			Sector sector = new Sector();
			sector.ProtoData = value;
			_sectorData.Add(value.id, sector);
		}
		TormeVexNotifications.GameDidLoad += OnGameDidLoad;
		SVGameNotifications.TreasureHuntingSearch += SearchCallback;
		TormeVexNotifications.UIFrozen += UIFrozenCallback;
	}

	private void OnDestroy()
	{
		TormeVexNotifications.GameDidLoad -= OnGameDidLoad;
		SVGameNotifications.TreasureHuntingSearch -= SearchCallback;
		TormeVexNotifications.UIFrozen -= UIFrozenCallback;
		Instance = null;
	}

	/// <summary>
	/// Only hides fast-finish prompts when freezing. Nothing is reshown on unfreeze until the next
	/// HighlightSector.
	/// </summary>
	private void UIFrozenCallback(bool frozen)
	{
		_uiFrozen = frozen;
		if (_uiFrozen)
		{
			HideUI();
		}
	}

	/// <summary>
	/// LoadData must run first so that sector positions and edges exist before highlighting or
	/// taps. After that, the lighthouse is looked up by name, its completion effect child is cached
	/// and its animation helper is registered.
	/// </summary>
	private void OnGameDidLoad()
	{
		LoadData();
		CheckAndStartTreasureHunting();
		if (_lighthouse == null)
		{
			_lighthouse = GameActionUtils.FindObjectByName("Lighthouse_01");
		}
		if (_lighthouse != null)
		{
			Transform transform = _lighthouse.transform.Find("SearchedAllSeaSectors_01");
			if ((bool)transform)
			{
				_allSearchedEffect = transform.gameObject;
			}
			AddAttachPoints("Lighthouse", _lighthouse);
		}
	}

	/// <summary>
	/// Ticks once a second for the manager's lifetime. Highlights are refreshed only while
	/// something is searching or a finish check is pending. Example: a placed search started at
	/// 1000 with duration 300 reads as not searching at 1301, so ReadyToCollect becomes true.
	/// </summary>
	private IEnumerator PeriodicUpdate()
	{
		_isUpdating = true;
		while (true)
		{
			yield return new WaitForSeconds(1f);
			bool chest = false;
			if (_searching.Count > 0 || _checkForFinish)
			{
				if (_active)
				{
					HighlightSector();
				}
				else
				{
					AltModeHightlight();
				}
				using (HashSet<Sector>.Enumerator enumerator = _searching.GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						Sector current = enumerator.Current;
						if (!current.isSearching && !current.waitForBoat)
						{
							chest = true;
							break;
						}
					}
				}
			}
			// Raising only on a change avoids a notification every second.
			if (chest != ReadyToCollect)
			{
				ReadyToCollect = chest;
				SVGameNotifications.RaiseTreasureHuntingChestReady(ReadyToCollect);
			}
		}
	}

	/// <summary>
	/// Schedules one notification per item name, firing at starttime + duration, with its text
	/// localized from the same id. It does nothing while the feature is locked.
	/// </summary>
	private void UpdateLocalNotification(string itemName, long starttime, int duration)
	{
		if (!isUnlocked())
		{
			return;
		}
		LocalNotificationManager instance = LocalNotificationManager.Instance;
		if (instance != null)
		{
			string notifId = "treasure_hunting_completed_" + itemName + "_notif";
			long triggerTime = starttime + duration;
			string mess = ZLoc.T("App", notifId);
			LocalNotif notif = new LocalNotif(notifId, 5, mess, triggerTime);
			instance.SetLocalNotification(notif);
		}
	}

	/// <summary>
	/// Sectors searched with Net_Rare_01 get no rush prompt. For any other tool, the other prompts
	/// are hidden and this sector's prompt is shown.
	/// </summary>
	private void ShowPayToRushDialog(Sector sector)
	{
		if (!(sector.searchTool == "Net_Rare_01"))
		{
			HideUI();
			SVFastFinish fastFinish = GetFastFinish(sector);
			fastFinish.ShowFastFinishPrompt("UI-Prefabs-F2M/TreasureHunting/PickWindowTreasureHunting");
		}
	}

	/// <summary>
	/// Moving the start back by one duration puts the end time at the original start, which is
	/// already past. Example: start 1000 and duration 300 become start 700 and end 1000. The sector
	/// then becomes collectable but is not collected automatically.
	/// </summary>
	private void OnPayToRush(Sector sector, int remainingSeconds, int totalSeconds, int finishCost)
	{
		sector.searchTime -= sector.searchDuration;
		HighlightSector();
		StatManager.Instance.TrackEconomy(-finishCost, (string)PelneVexDatabase.GetSetting("HardCostCurrency"), "outflow", "speedup", "treasure_hunting", sector.searchTool, WellezoConvert.ToStringInvariant(remainingSeconds));
		SVGameManager.RequestSaveUserBlob();
	}

	/// <summary>
	/// Writes the hunt id and every sector's state, and the start time and tool only for SEARCHING
	/// sectors. Duration and waitForBoat are not saved; restore recomputes the duration and treats
	/// the boat as placed. Nothing is written when no hunt prototype exists.
	/// </summary>
	public BlobSaveDictionary GetBlobDataToSave()
	{
		BlobSaveDictionary blobSaveDictionary = new BlobSaveDictionary();
		if (ProtoData != null)
		{
			blobSaveDictionary.Add("searchId", ProtoData.id);
			BlobSaveDictionary sectorsBlob = new BlobSaveDictionary();
			blobSaveDictionary.Add("sectors", sectorsBlob);
			foreach (Sector value in _sectorData.Values)
			{
				if (value != null)
				{
					BlobSaveDictionary sectorBlob = new BlobSaveDictionary();
					sectorsBlob.Add(value.ProtoData.id, sectorBlob);
					sectorBlob.Add("ss", (int)value.searchState);
					if (value.searchState == SearchState.SEARCHING)
					{
						sectorBlob.Add("st", value.searchTime);
						sectorBlob.Add("so", value.searchTool);
					}
				}
			}
		}
		return blobSaveDictionary;
	}

	/// <summary>
	/// Always clears progress first. Saved data is applied only when its searchId equals the
	/// current hunt, and a missing id defaults to the current one. Unknown sector keys and
	/// non-dictionary entries are skipped, and restored searches resume timing from their saved
	/// start.
	/// </summary>
	public void RestoreFromBlobData(Dictionary<string, object> dict)
	{
		ClearSearch();
		if (ProtoData != null && WellezoUtil.GetOrDefault(dict, "searchId", ProtoData.id) == ProtoData.id)
		{
			Dictionary<string, object> savedSectors = WellezoUtil.GetDictionary(dict, "sectors");
			if (savedSectors == null)
			{
				return;
			}
			foreach (KeyValuePair<string, object> item in savedSectors)
			{
				Sector sector = GetSector(item.Key);
				if (sector == null)
				{
					continue;
				}
				Dictionary<string, object> savedSector = item.Value as Dictionary<string, object>;
				if (savedSector != null)
				{
					sector.searchState = (SearchState)WellezoUtil.GetOrDefault(savedSector, "ss", (int)sector.searchState);
					if (sector.searchState == SearchState.SEARCHING)
					{
						sector.searchTime = WellezoUtil.GetOrDefault(savedSector, "st", sector.searchTime);
						sector.searchTool = WellezoUtil.GetOrDefault(savedSector, "so", sector.searchTool);
						sector.searchDuration = GetSearchToolDuration(sector.searchTool);
						sector.waitForBoat = false;
						_searching.Add(sector);
					}
				}
			}
		}
	}

	/// <summary>
	/// Returns every sector to IDLE. Targets and fast-finish components are kept for reuse.
	/// </summary>
	private void ClearSearch()
	{
		_searching.Clear();
		foreach (Sector value in _sectorData.Values)
		{
			if (value != null)
			{
				value.searchState = SearchState.IDLE;
				value.searchTime = 0L;
				value.searchTool = null;
				value.searchDuration = 0;
				value.waitForBoat = false;
			}
		}
	}

	/// <summary>
	/// Returns the first hunt prototype with the given experiment variant, or null. ProtoData
	/// always asks for variant 0 and queries again on every access.
	/// </summary>
	private ProtoTreasureHunt GetProtoData(int variant)
	{
		SODictionary<ProtoTreasureHunt> dataByType = PelneVexDatabase.GetDataByType<ProtoTreasureHunt>(true);
		foreach (ProtoTreasureHunt value in dataByType.Values)
		{
			if (value.experimentVariant == variant)
			{
				return value;
			}
		}
		return null;
	}

	private ProtoTreasureHunt GetProtoData()
	{
		return GetProtoData(0);
	}

	/// <summary>
	/// Wipes progress and saves. The highlight is redrawn only while the treasure hunting mode
	/// state is current.
	/// </summary>
	public void DebugResetSearch()
	{
		ClearSearch();
		if (ProtoData != null && SVGameStateManager.Instance.CurrentState() == TreasureHuntingMode.Instance)
		{
			_selected = null;
			HighlightSector();
		}
		SVGameManager.RequestSaveUserBlob();
	}

	/// <summary>
	/// The sentinels are replaced by real extremes as keys are decoded. Example: key "2,-1" with
	/// tileSize 4 and 10 tiles per sector gives centre x = 2.5*40 = 100 and z = -0.5*40 = -20.
	/// Sectors x 0..2 give tile edges 0 and 30.
	/// </summary>
	private void LoadData()
	{
		int minX = 100000;
		int maxX = -100000;
		int minY = 100000;
		int maxY = -100000;
		foreach (string key in _sectorData.Keys)
		{
			int x;
			int y;
			DecodeKey(key, out x, out y);
			_sectorData[key].x = x;
			_sectorData[key].y = y;
			_sectorData[key].position = new Vector3(((float)x + 0.5f) * _tileSize * (float)_tilesPerSector, seaLevel, ((float)y + 0.5f) * _tileSize * (float)_tilesPerSector);
			minX = Mathf.Min(minX, x);
			maxX = Mathf.Max(maxX, x);
			minY = Mathf.Min(minY, y);
			maxY = Mathf.Max(maxY, y);
		}
		SEA_MIN_EDGE_X = minX * _tilesPerSector;
		SEA_MIN_EDGE_Y = minY * _tilesPerSector;
		SEA_MAX_EDGE_X = (maxX + 1) * _tilesPerSector;
		SEA_MAX_EDGE_Y = (maxY + 1) * _tilesPerSector;
	}

	/// <summary>
	/// Produces the "x,y" form used as prototype id and dictionary key, for example (3, -2) gives
	/// "3,-2".
	/// </summary>
	public static string BuildKey(int x, int y)
	{
		return string.Empty + x + "," + y;
	}

	/// <summary>
	/// Splits on the comma. A part that fails to parse leaves its output at 0.
	/// </summary>
	public static void DecodeKey(string key, out int x, out int y)
	{
		string[] parts = key.Split(',');
		int.TryParse(parts[0], out x);
		int.TryParse(parts[1], out y);
	}

	/// <summary>
	/// Floor division keeps negative positions in the lower tile: x = -0.5 with tileSize 4 gives
	/// tile -1, not 0.
	/// </summary>
	public static int IsoToTileX(float x)
	{
		return (int)Math.Floor(x / _tileSize);
	}

	public static int IsoToTileZ(float z)
	{
		return (int)Math.Floor(z / _tileSize);
	}

	/// <summary>
	/// Floors through float division, so tile -1 with 10 tiles per sector lands in sector -1.
	/// </summary>
	public static int TileToSectorX(int x)
	{
		return (int)Math.Floor((float)x / (float)_tilesPerSector);
	}

	public static int TileToSectorZ(int z)
	{
		return (int)Math.Floor((float)z / (float)_tilesPerSector);
	}

	/// <summary>
	/// Applies the same world-to-tile-to-sector chain as the tap handlers and returns the key even
	/// when no sector is defined there.
	/// </summary>
	public string GetId(Vector3 worldPoint)
	{
		int x = IsoToTileX(worldPoint.x);
		int z = IsoToTileZ(worldPoint.z);
		x = TileToSectorX(x);
		z = TileToSectorZ(z);
		return BuildKey(x, z);
	}

	public Sector GetSector(int x, int y)
	{
		string key = BuildKey(x, y);
		return GetSector(key);
	}

	/// <summary>
	/// Returns null for a null or empty key and for keys with no sector.
	/// </summary>
	public Sector GetSector(string key)
	{
		Sector value = null;
		if (!string.IsNullOrEmpty(key))
		{
			_sectorData.TryGetValue(key, out value);
		}
		return value;
	}

	public bool IsDefined(string id)
	{
		return GetSector(id) != null;
	}

	/// <summary>
	/// Only an existing IDLE sector can start a search.
	/// </summary>
	public bool CanSearch(Sector sector)
	{
		if (sector != null && sector.searchState == SearchState.IDLE)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Reduced highlight used outside the mode. It shows only placed SEARCHING sectors, split into
	/// running and finished, while idle and searched sectors are left out.
	/// </summary>
	public void AltModeHightlight()
	{
		List<Sector> searching = new List<Sector>();
		List<Sector> searched = new List<Sector>();
		foreach (Sector value in _sectorData.Values)
		{
			switch (value.searchState)
			{
			case SearchState.SEARCHING:
				if (value.waitForBoat)
				{
					break;
				}
				if (value.isSearching)
				{
					searching.Add(value);
				}
				else
				{
					searched.Add(value);
				}
				break;
			default:
				break;
			}
		}
		if (_highlighter != null)
		{
			_highlighter.SetupAltMode(searching, searched);
		}
	}

	/// <summary>
	/// Keeps a fast-finish prompt on each running, placed search and dismisses any others. It sorts
	/// sectors into remaining, running and finished lists for the highlighter. When every sector is
	/// SEARCHED and no boat is in transit, it starts the completion sequence.
	/// </summary>
	public void HighlightSector()
	{
		bool boatInTransit = false;
		List<Sector> remaining = new List<Sector>();
		List<Sector> searching = new List<Sector>();
		List<Sector> searched = new List<Sector>();
		foreach (Sector value in _sectorData.Values)
		{
			if (value.isSearching && !value.waitForBoat)
			{
				GetFastFinish(value);
			}
			else if (value.fastFinish != null)
			{
				value.fastFinish.Dismiss();
			}
			switch (value.searchState)
			{
			case SearchState.IDLE:
				remaining.Add(value);
				break;
			case SearchState.SEARCHING:
				if (!value.waitForBoat)
				{
					if (value.isSearching)
					{
						searching.Add(value);
					}
					else
					{
						searched.Add(value);
					}
				}
				else
				{
					boatInTransit = true;
				}
				break;
			case SearchState.SEARCHED:
				break;
			}
		}
		if (_highlighter != null)
		{
			_highlighter.Setup(remaining, searching, searched, _selected);
		}
		// If dialogs are queued, completion is deferred through _checkForFinish so that
		// PeriodicUpdate retries it.
		if (!boatInTransit && remaining.Count == 0 && searching.Count == 0 && searched.Count == 0 && !_playingAllSearchedEffect)
		{
			if (!DialogManager.Instance.AnyQueuedDialogs())
			{
				_checkForFinish = false;
				StartCoroutine(CompleteAllSectors());
			}
			else
			{
				_checkForFinish = true;
			}
		}
	}

	/// <summary>
	/// Tracks completion and the achievement flag, shows the effect for 10 seconds if present, then
	/// sprays Net_Rare_01 at the lighthouse or the origin. It then opens the completion dialog and
	/// resets every sector to IDLE, so the sea can be searched again. The guard flag stays set
	/// until the reset is done.
	/// </summary>
	private IEnumerator CompleteAllSectors()
	{
		StatManager.Instance.TrackMilestone("TreasureHunting_Completed");
		StatManager.Instance.TrackCount("game_actions", "treasure_hunting", "map_reset");
		InventoryHelper.Flags.Add("th_ach_searchAllSea", 1, "Achievements");
		_playingAllSearchedEffect = true;
		if (_allSearchedEffect != null)
		{
			_allSearchedEffect.SetActive(true);
			yield return new WaitForSeconds(10f);
		}
		if (_allSearchedEffect != null)
		{
			_allSearchedEffect.SetActive(false);
		}
		Vector3 pos;
		if (_lighthouse != null)
		{
			pos = _lighthouse.transform.position;
		}
		else
		{
			pos = Vector3.zero;
		}
		SVUIManager.Instance.SprayDoobersForResource("Net_Rare_01", 3, 1, pos);
		ShowSeaCompleteDialog();
		ClearSearch();
		_playingAllSearchedEffect = false;
		HighlightSector();
	}

	/// <summary>
	/// The rush cost is the tool's hard-cash price scaled by (1 - elapsed/duration)^M, truncated
	/// and kept at least 1. Example: price 20, M 1 and 150 of 300 seconds elapsed give 10. When the
	/// sector is not searching, the cost stays 0. The prompt is created once, and later calls only
	/// update its cost.
	/// </summary>
	private FastFinish GetFastFinish(Sector sector)
	{
		int num = 0;
		string text = null;
		if (sector.searchState == SearchState.SEARCHING && !string.IsNullOrEmpty(sector.searchTool))
		{
			ProtoInventoryItem dataByTypeAndId = PelneVexDatabase.GetDataByTypeAndId<ProtoInventoryItem>(sector.searchTool);
			if (dataByTypeAndId != null)
			{
				num = getNetCost(sector.searchTool, dataByTypeAndId.hardCashPrice, (string)PelneVexDatabase.GetSetting("HardCostCurrency"));
				text = dataByTypeAndId.GetItemName();
			}
			float b = (float)PelneVexDatabase.GetSetting("SpeedupCurveCoefficientM");
			float num2 = (float)Math.Pow(1f - (float)(SVTime.CurrentUnix() - sector.searchTime) / (float)sector.searchDuration, b);
			num = (int)((float)num * num2);
			if (num < 1)
			{
				num = 1;
			}
		}
		if (sector.fastFinish == null)
		{
			sector.fastFinish = sector.GetTarget().AddComponent<FastFinish>();
			sector.fastFinish.YOffset = 10f;
			sector.fastFinish.Setup("FastFinish_TreasureHuntingBody", (string)PelneVexDatabase.GetSetting("HardCostCurrency"), num, null, null, text);
			sector.fastFinish.SetupPick(sector.GetTarget().transform, "currency_quicksand.psd");
			// The delegates read the sector's live fields, so the prompt follows later changes
			// such as a rush or a reset.
			sector.fastFinish.IsIdle = delegate(out bool isIdle)
			{
				isIdle = !sector.isSearching;
			};
			sector.fastFinish.GetTime = delegate(out int duration, out long endTime)
			{
				duration = sector.searchDuration;
				endTime = sector.searchTime + sector.searchDuration;
			};
			sector.fastFinish.CustomUpdate();
			sector.fastFinish.OnFastFinish = delegate(int r, int t, int f)
			{
				OnPayToRush(sector, r, t, f);
			};
		}
		else
		{
			sector.fastFinish.Setup((string)PelneVexDatabase.GetSetting("HardCostCurrency"), num);
		}
		return sector.fastFinish;
	}

	/// <summary>
	/// Only taps are handled. In play state, a tap may enter the mode. Otherwise an open reward
	/// dialog takes the tap and closes, and the remaining taps go to sector selection.
	/// </summary>
	public bool HandleGesture(SVGestureEvent gesture)
	{
		if (gesture is SVTapEvent)
		{
			if (SVGameStateManager.Instance != null && SVGameStateManager.Instance.CurrentState() == PlayState.Instance)
			{
				return HandlePlayTap(gesture as SVTapEvent);
			}
			if (_rewardDialog != null)
			{
				CloseJournalDialog();
				if (_searching.Count == 0)
				{
					HighlightSector();
				}
				return true;
			}
			return HandleTap(gesture as SVTapEvent);
		}
		return false;
	}

	/// <summary>
	/// Casts against the horizontal plane at seaLevel. When the ray does not hit it, the origin is
	/// returned, which maps to sector "0,0".
	/// </summary>
	private Vector3 MapToWorldSpace(Vector2 tapPoint)
	{
		Camera main = Camera.main;
		Ray ray = main.ScreenPointToRay(tapPoint);
		float enter = default(float);
		if (new Plane(Vector3.up, Vector3.up * seaLevel).Raycast(ray, out enter))
		{
			return ray.GetPoint(enter);
		}
		return Vector3.zero;
	}

	/// <summary>
	/// A tap outside every sector leaves the mode, except in the block x 8..10, z -8..-6, which is
	/// passed to the entity touch controller. Idle sectors open the search dialog while fewer than
	/// 3 searches exist. A placed search offers a rush while running and is collected once
	/// finished. The highlight is always redrawn and the tap consumed.
	/// </summary>
	private bool HandleTap(SVTapEvent gesture)
	{
		Vector2 position = gesture.Position;
		Vector3 worldPoint = MapToWorldSpace(position);
		int x = IsoToTileX(worldPoint.x);
		int z = IsoToTileZ(worldPoint.z);
		x = TileToSectorX(x);
		z = TileToSectorZ(z);
		Sector sector = GetSector(x, z);
		if (sector == null)
		{
			if (x >= 8 && x <= 10 && z >= -8 && z <= -6)
			{
				return EntityTouchController.Instance.HandleGesture(gesture);
			}
			StopTreasureHuntingMode();
			return true;
		}
		SVToaster.DismissAllToasters();
		_selected = null;
		switch (sector.searchState)
		{
		case SearchState.IDLE:
			if (_searching.Count >= 3)
			{
				ToasterHelper.ShowInfoToaster(ZLoc.T2("Dialogs", "Lighthouse_max_searching"), 2f);
			}
			else
			{
				OpenSearchDialog(sector);
				_selected = sector;
			}
			break;
		case SearchState.SEARCHING:
			if (!sector.waitForBoat)
			{
				if (sector.isSearching)
				{
					ShowPayToRushDialog(sector);
				}
				else
				{
					CompleteSearch(sector);
				}
			}
			break;
		}
		HighlightSector();
		return true;
	}

	/// <summary>
	/// Outside the mode, only a tap on a SEARCHING sector enters it. Every other tap is left for
	/// other handlers.
	/// </summary>
	private bool HandlePlayTap(SVTapEvent gesture)
	{
		Vector2 position = gesture.Position;
		Vector3 worldPoint = MapToWorldSpace(position);
		int x = IsoToTileX(worldPoint.x);
		int z = IsoToTileZ(worldPoint.z);
		x = TileToSectorX(x);
		z = TileToSectorZ(z);
		Sector sector = GetSector(x, z);
		if (sector == null)
		{
			return false;
		}
		if (sector.searchState == SearchState.SEARCHING)
		{
			StartTreasureHuntingMode();
			return true;
		}
		return false;
	}

	/// <summary>
	/// True when a tap lands on a defined sector whose key equals name.
	/// </summary>
	public bool IsValidSectorTap(SVGestureEvent gesture, string name)
	{
		if (gesture is SVTapEvent)
		{
			Vector2 position = gesture.Position;
			Vector3 worldPoint = MapToWorldSpace(position);
			int x = IsoToTileX(worldPoint.x);
			int z = IsoToTileZ(worldPoint.z);
			x = TileToSectorX(x);
			z = TileToSectorZ(z);
			Sector sector = GetSector(x, z);
			if (sector != null)
			{
				return name == BuildKey(sector.x, sector.y);
			}
		}
		return false;
	}

	/// <summary>
	/// Starts the search only for an IDLE sector, with waitForBoat set. The timer restarts when the
	/// "placed" event arrives. Selection is cleared and the highlight redrawn even when the start
	/// is refused.
	/// </summary>
	public void StartSearch(Sector sector, ProtoTreasureHuntTool tool)
	{
		if (CanSearch(sector))
		{
			sector.searchState = SearchState.SEARCHING;
			sector.searchTime = SVTime.CurrentUnix();
			sector.searchTool = tool.tool;
			sector.searchDuration = GetSearchToolDuration(sector.searchTool);
			sector.waitForBoat = true;
			_searching.Add(sector);
			SVGameManager.RequestSaveUserBlob();
			SVGameNotifications.RaiseStartTreasureHunting(tool.tool);
			SVGameNotifications.RaiseTreasureHuntingSearch("started", sector);
		}
		_selected = null;
		HighlightSector();
	}

	/// <summary>
	/// Handles only "placed" for a sector still waiting for its boat. Restarting the timer from now
	/// keeps boat travel out of the search time. The visual follow-up runs only in the mode, or in
	/// the forced quest during the tutorial quests. Otherwise the state still changes and the
	/// method returns early.
	/// </summary>
	private void SearchCallback(string eventId, Sector sector)
	{
		if (eventId == "placed" && sector != null && sector.waitForBoat)
		{
			sector.waitForBoat = false;
			sector.searchTime = SVTime.CurrentUnix();
			SVGameState svGameState = SVGameStateManager.Instance.CurrentState();
			if (!(svGameState is TreasureHuntingMode) && (!(svGameState is ForcedQuestZaldeLin) || !IsFtueActive()))
			{
				return;
			}
			HighlightSector();
			if (_highlighter != null)
			{
				Transform transform = _highlighter.transform.Find("SearchingTiles/" + BuildKey(sector.x, sector.y));
				if (transform != null)
				{
					AddAttachPoints("Buoy", transform.gameObject);
				}
				SurpriseAndDelight();
			}
			StatManager.Instance.TrackCount("game_actions", "search", sector.searchTool);
		}
	}

	/// <summary>
	/// Needs a known tool with a loot table. If the storage check fails, nothing changes and the
	/// sector stays collectable. The th_ach_journal flag is topped up to equal the current piece
	/// count: a count of 3 and a flag of 1 adds 2.
	/// </summary>
	private void CompleteSearch(Sector sector)
	{
		if (sector.searchState != SearchState.SEARCHING)
		{
			return;
		}
		ProtoTreasureHuntTool searchTool = GetSearchTool(sector.searchTool);
		if (searchTool != null && !string.IsNullOrEmpty(searchTool.lootTableId))
		{
			LootArgs lootArgs = new LootArgs(searchTool.lootTableId);
			if (CheckStorageOverflow(searchTool.lootTableId))
			{
				Dictionary<string, int> dictionary = LootTableManager.Instance.RollDoobers(lootArgs);
				ShowAndGiveRewards(dictionary, sector.searchTool, "Map_Piece_01");
				if (dictionary.Keys.Contains("Map_Piece_01"))
				{
					if (!IsFtueActive())
					{
						ShowJournalDialog("Map_Piece_01");
					}
					int count = InventoryHelper.Currency.GetCount("Map_Piece_01");
					int dputative = count - InventoryHelper.Flags.GetCount("th_ach_journal");
					InventoryHelper.Flags.Add("th_ach_journal", dputative, "Achievements");
				}
				foreach (KeyValuePair<string, int> item in dictionary)
				{
					InventoryHelper.Flags.Add("th_ach_" + item.Key, item.Value, "Achievements");
				}
				sector.searchState = SearchState.SEARCHED;
				sector.searchTime = 0L;
				sector.searchTool = null;
				sector.searchDuration = 0;
				sector.waitForBoat = false;
				_searching.Remove(sector);
				_selected = null;
				HighlightSector();
				SVGameManager.RequestSaveUserBlob();
			}
		}
	}

	/// <summary>
	/// True means the loot fits. During the tutorial quests, storage is not checked.
	/// </summary>
	public bool CheckStorageOverflow(string lootTableId)
	{
		if (IsFtueActive())
		{
			return true;
		}
		DooberBatch dooberBatch = new DooberBatch();
		dooberBatch.LootTables.Add(lootTableId);
		DooberBatch.Result result = dooberBatch.TestDooberAttempt(true);
		return result == DooberBatch.Result.Success;
	}

	/// <summary>
	/// Currency is granted at once, whatever happens to the queued dialog. The dialog's close
	/// callback redraws the highlight only when no searches remain.
	/// </summary>
	private void ShowAndGiveRewards(Dictionary<string, int> loot, string searchTool, string resourceName)
	{
		SVDialog sVDialog = SVAssetManager.Load<SVDialog>("UI-Prefabs-F2M/LighthouseFeature/TreasureHunting_PrizeBoxDialog");
		if (sVDialog != null)
		{
			SVUIManager.Instance.QueueDialog(sVDialog, delegate(GameObject dialog, object data)
			{
				if (dialog != null)
				{
					TreasureHuntingPrizeBoxDialog component = dialog.GetComponent<TreasureHuntingPrizeBoxDialog>();
					if (component != null)
					{
						component.Setup(1, null, searchTool, loot.ToList());
						component.callback = delegate
						{
							if (_searching.Count == 0)
							{
								HighlightSector();
							}
						};
					}
				}
			});
		}
		foreach (KeyValuePair<string, int> item in loot)
		{
			InventoryHelper.Currency.Add(item.Key, item.Value, "TreasureHuntingChest");
		}
	}

	/// <summary>
	/// The text key is built from the piece count read when the dialog opens. The HUD is hidden and
	/// the dialog stored in _rewardDialog, so that CloseJournalDialog restores the HUD.
	/// </summary>
	private void ShowJournalDialog(string journalName)
	{
		SVDialog sVDialog = SVAssetManager.Load<SVDialog>("UI-Prefabs-F2M/LighthouseFeature/Speech-bubble-parchement-left");
		if (sVDialog != null)
		{
			SVUIManager.Instance.QueueDialog(sVDialog, delegate(GameObject dialog, object data)
			{
				if (dialog != null)
				{
					int count = InventoryHelper.Currency.GetCount(journalName);
					FTUENotifDialog notifDialog = dialog.GetComponent<FTUENotifDialog>();
					notifDialog.SetText("Dialogs", "th_lost_journal_0" + count);
					if (notifDialog.HeroIcon != null)
					{
						UIHelper.SetIcon("Message_In_A_Bottle_01_icon", notifDialog.HeroIcon);
					}
					GameProtoActions.ToggleHUD(false);
					_rewardDialog = dialog;
				}
			});
		}
	}

	/// <summary>
	/// Any open reward dialog is closed first, so that only one is tracked. The hero icon is set
	/// only when the hero prototype and icon slot exist.
	/// </summary>
	private void ShowSeaCompleteDialog()
	{
		if (_rewardDialog != null)
		{
			CloseJournalDialog();
		}
		_rewardDialog = SVUIManager.Instance.OpenDialogByName("FTUE-Dialog-flex-right");
		if (!(_rewardDialog != null))
		{
			return;
		}
		FTUENotifDialog component = _rewardDialog.GetComponent<FTUENotifDialog>();
		component.SetText("Dialogs", "TreasureHunting_SeaSectorsComplete");
		string id = "Mariner_01";
		ProtoHero protoHero = HeroManager.Instance.GetProtoHero(id);
		if (protoHero != null)
		{
			if (component.HeroIcon != null)
			{
				UIHelper.SetIcon(protoHero.icon, component.HeroIcon);
			}
		}
	}

	/// <summary>
	/// Does nothing when no reward dialog is tracked.
	/// </summary>
	private void CloseJournalDialog()
	{
		if (_rewardDialog != null)
		{
			SVUIManager.Instance.CloseDialog(_rewardDialog, false);
			UnityEngine.Object.Destroy(_rewardDialog);
			_rewardDialog = null;
			GameProtoActions.ToggleHUD(true);
		}
	}

	/// <summary>
	/// Linear lookup in the current hunt's tools. It returns null for an unknown tool and needs
	/// ProtoData to be present.
	/// </summary>
	public ProtoTreasureHuntTool GetSearchTool(string tool)
	{
		ProtoTreasureHuntTool[] searchTools = ProtoData.searchTools;
		foreach (ProtoTreasureHuntTool protoTreasureHuntTool in searchTools)
		{
			if (tool == protoTreasureHuntTool.tool)
			{
				return protoTreasureHuntTool;
			}
		}
		return null;
	}

	/// <summary>
	/// A non-empty time expression takes precedence over the fixed searchTime, evaluated with 0 as
	/// default. An unknown tool gives 0.
	/// </summary>
	public int GetSearchToolDuration(string tool)
	{
		ProtoTreasureHuntTool[] searchTools = ProtoData.searchTools;
		foreach (ProtoTreasureHuntTool protoTreasureHuntTool in searchTools)
		{
			if (tool == protoTreasureHuntTool.tool)
			{
				if (protoTreasureHuntTool.searchTimeExpression.IsNullOrEmpty())
				{
					return protoTreasureHuntTool.searchTime;
				}
				return protoTreasureHuntTool.searchTimeExpression.EvaluateOrDefault(0);
			}
		}
		return 0;
	}

	public static int GetProtoSearchToolDuration(ProtoTreasureHuntTool tool)
	{
		if (tool.searchTimeExpression.IsNullOrEmpty())
		{
			return tool.searchTime;
		}
		return tool.searchTimeExpression.EvaluateOrDefault(0);
	}

	/// <summary>
	/// Hides prompts and their picks while the dialog is open. The close callback shows them again
	/// and redraws, which also clears _selected.
	/// </summary>
	private void OpenSearchDialog(Sector sector)
	{
		HideUI();
		ShowPicks(false);
		StatManager.Instance.TrackCount("game_actions", "treasure_hunting", "view_plot");
		GameObject gameObject = SVUIManager.Instance.OpenDialog(SearchPrefab);
		TreasureHuntingSearch component = gameObject.GetComponent<TreasureHuntingSearch>();
		if (component != null)
		{
			component.Setup(sector, delegate
			{
				ShowPicks(true);
				ShowUI();
			});
		}
	}

	/// <summary>
	/// Dismisses all toasts and every sector's prompt. The next HighlightSector recreates the
	/// prompts that are needed.
	/// </summary>
	private void HideUI()
	{
		SVToaster.DismissAllToasters();
		foreach (Sector value in _sectorData.Values)
		{
			if (value.fastFinish != null)
			{
				value.fastFinish.Dismiss();
			}
		}
	}

	private void ShowUI()
	{
		_selected = null;
		HighlightSector();
	}

	private void ShowPicks(bool visible)
	{
		foreach (Sector value in _sectorData.Values)
		{
			if (value.fastFinish != null)
			{
				value.fastFinish.HideGuitarPick = !visible;
			}
		}
	}

	/// <summary>
	/// Runs only when the feature is unlocked. The highlighter is instantiated once and the update
	/// loop started once, but the view stat is counted on each call.
	/// </summary>
	private void CheckAndStartTreasureHunting()
	{
		if (isUnlocked())
		{
			StatManager.Instance.TrackCount("game_actions", "treasure_hunting", "view_treasure_hunting_mode");
			if (HighlighterPrefab != null && _highlighter == null)
			{
				_highlighter = UnityEngine.Object.Instantiate(HighlighterPrefab).GetComponent<SeaSectorHighlighter>();
			}
			if (!_isUpdating)
			{
				StartCoroutine(PeriodicUpdate());
			}
		}
	}

	/// <summary>
	/// Particles are started only for IDLE sectors, and only when a highlighter exists.
	/// </summary>
	public void StartSeaSectorParticles()
	{
		if (!(_highlighter != null))
		{
			return;
		}
		List<Sector> list = new List<Sector>();
		foreach (Sector value in _sectorData.Values)
		{
			if (value.searchState == SearchState.IDLE)
			{
				list.Add(value);
			}
		}
		_highlighter.StartParticles(list);
	}

	/// <summary>
	/// Ignored during a transition, in visit mode, or without a hunt prototype. While the first
	/// tutorial quest is active, progress is wiped. The state push happens in DelayedTransition,
	/// after the HUD disperse tween. Buoy helpers are then registered again for each search that
	/// has a tile under the highlighter.
	/// </summary>
	public void StartTreasureHuntingMode()
	{
		if (transition)
		{
			return;
		}
		_checkForFinish = false;
		if (!SVGameManager.VisitMode && ProtoData != null)
		{
			_active = true;
			transition = true;
			CheckAndStartTreasureHunting();
			if (InFtueFirstPart())
			{
				ClearSearch();
			}
			foreach (Sector value in _sectorData.Values)
			{
				if (value.target != null)
				{
					value.target.SetActive(true);
				}
			}
			if (Camera.main != null)
			{
				SVRtsCameraController component = Camera.main.GetComponent<SVRtsCameraController>();
				if (component != null)
				{
					component.SetBounds(true);
					component.SetPosition(component.transform.position);
				}
			}
			ShowUI();
			HUDTween.RaiseTweenWithCallback(HUDTweenType.disperse, delegate
			{
				DelayedTransition();
			});
			PruneAttachPoints();
			foreach (Sector item in _searching)
			{
				Transform transform = _highlighter.transform.Find("SearchingTiles/" + BuildKey(item.x, item.y));
				if (transform != null)
				{
					AddAttachPoints("Buoy", transform.gameObject);
				}
			}
		}
	}

	/// <summary>
	/// When a tutorial is active and the forced quest is on top, it is popped and pushed back after
	/// the mode, so it stays the current state over treasure hunting.
	/// </summary>
	private void DelayedTransition()
	{
		bool poppedForcedQuest = false;
		if (IsFtueActive() || LighthouseMerchantBehavior.IsFtueActive())
		{
			if (SVGameStateManager.Instance.CurrentState() == ForcedQuestZaldeLin.Instance)
			{
				SVGameStateManager.Instance.PopGameState();
				poppedForcedQuest = true;
			}
		}
		SVGameStateManager.Instance.PushGameState(TreasureHuntingMode.Instance);
		if (poppedForcedQuest)
		{
			SVGameStateManager.Instance.PushGameState(ForcedQuestZaldeLin.Instance);
			ForcedQuestZaldeLin.switchHud("TreasureHuntingMode");
		}
		transition = false;
	}

	/// <summary>
	/// Clears the mode flags and UI, then pops the mode state. If no state manager exists, the UI
	/// steps are skipped, but the transition still ends after the HUD reset tween.
	/// </summary>
	public void StopTreasureHuntingMode()
	{
		if (transition)
		{
			return;
		}
		_checkForFinish = false;
		_active = false;
		transition = true;
		SVGameStateManager instance = SVGameStateManager.Instance;
		if (instance != null)
		{
			HideUI();
			CloseJournalDialog();
			if (_highlighter != null)
			{
				_highlighter.Clear();
			}
			foreach (Sector value in _sectorData.Values)
			{
				if (value.target != null)
				{
					value.target.SetActive(false);
				}
			}
			StatManager.Instance.TrackCount("game_actions", "treasure_hunting", "exit_treasure_hunting_mode");
			instance.PopGameState(TreasureHuntingMode.Instance);
		}
		HUDTween.RaiseResetWithCallback(HUDTweenType.disperse, delegate
		{
			EndTransition();
		});
	}

	private void EndTransition()
	{
		transition = false;
	}

	/// <summary>
	/// Looks for the helper among the object's children and ignores unknown types. A buoy is added
	/// to the list once and becomes the active buoy.
	/// </summary>
	public void AddAttachPoints(string type, GameObject go)
	{
		if (!(go != null))
		{
			return;
		}
		TreasureHuntingAnimHelper treasureHuntingAnimHelper = go.GetComponentInChildren<TreasureHuntingAnimHelper>();
		if (!(treasureHuntingAnimHelper != null))
		{
			return;
		}
		switch (type)
		{
		case "Boat":
			BoatAnims = treasureHuntingAnimHelper;
			break;
		case "Buoy":
			if (!BuoyAnims.Any((TreasureHuntingAnimHelper x) => x == treasureHuntingAnimHelper))
			{
				BuoyAnims.Add(treasureHuntingAnimHelper);
			}
			ActiveBuoyAnim = treasureHuntingAnimHelper;
			break;
		case "Lighthouse":
			LighthouseAnims = treasureHuntingAnimHelper;
			break;
		}
	}

	/// <summary>
	/// Destroyed Unity objects compare equal to null. They are removed back to front so the
	/// remaining indices stay valid.
	/// </summary>
	private void PruneAttachPoints()
	{
		if (BuoyAnims != null)
		{
			for (int i = BuoyAnims.Count - 1; i >= 0; i--)
			{
				if (BuoyAnims[i] == null)
				{
					BuoyAnims.RemoveAt(i);
				}
			}
		}
	}

	/// <summary>
	/// Chooses one idle animation by weighted random. A parent is skipped when it is busy, and an
	/// animation is skipped when its multiGroup is already playing anywhere. Example: priorities 2,
	/// 3 and 5 give a total of 10. A roll of 4 passes cumulative 2 and stops at 5, which picks the
	/// second.
	/// </summary>
	private void SurpriseAndDelight()
	{
		PruneAttachPoints();
		if (ProtoData == null)
		{
			return;
		}
		HashSet<string> hashSet = new HashSet<string>();
		// Each *Free flag stays true only when its helper exists and is idle. A busy helper is treated as
		// unavailable, and its groups are added to the blocked set.
		bool lighthouseFree = LighthouseAnims != null;
		if (lighthouseFree && LighthouseAnims.HasAnimation())
		{
			lighthouseFree = false;
			hashSet.UnionWith(LighthouseAnims.GetGroups());
		}
		bool boatFree = BoatAnims != null;
		if (boatFree && BoatAnims.HasAnimation())
		{
			boatFree = false;
			hashSet.UnionWith(BoatAnims.GetGroups());
		}
		foreach (TreasureHuntingAnimHelper BuoyAnim in BuoyAnims)
		{
			if (BuoyAnim != null && BuoyAnim.HasAnimation())
			{
				hashSet.UnionWith(BuoyAnim.GetGroups());
			}
		}
		// Buoy tiles are named by BuildKey, so the name leads back to the sector. Fewer than 60
		// seconds left, or no such sector, makes the buoy unavailable.
		bool buoyFree = ActiveBuoyAnim != null;
		if (buoyFree)
		{
			string name = ActiveBuoyAnim.gameObject.name;
			Sector sector = GetSector(name);
			if (sector == null || SVTime.SecondsUntil(sector.searchTime + sector.searchDuration) < 60f)
			{
				buoyFree = false;
			}
		}
		List<ProtoTreasureHuntAnim> list = new List<ProtoTreasureHuntAnim>(0);
		int totalPriority = 0;
		ProtoTreasureHuntAnim[] searchAnims = ProtoData.searchAnims;
		foreach (ProtoTreasureHuntAnim protoTreasureHuntAnim in searchAnims)
		{
			if ((!lighthouseFree && protoTreasureHuntAnim.parent == "Lighthouse") || (!boatFree && protoTreasureHuntAnim.parent == "Boat") || (!buoyFree && protoTreasureHuntAnim.parent == "Buoy") || (!string.IsNullOrEmpty(protoTreasureHuntAnim.multiGroup) && hashSet.Contains(protoTreasureHuntAnim.multiGroup)))
			{
				continue;
			}
			list.Add(protoTreasureHuntAnim);
			totalPriority += protoTreasureHuntAnim.priority;
		}
		if (totalPriority >= 1)
		{
			int roll = UnityEngine.Random.Range(1, totalPriority + 1);
			int cumulativePriority = 0;
			ProtoTreasureHuntAnim chosenAnim = null;
			foreach (ProtoTreasureHuntAnim item in list)
			{
				cumulativePriority += item.priority;
				if (roll <= cumulativePriority)
				{
					chosenAnim = item;
					break;
				}
			}
			if (chosenAnim == null)
			{
				return;
			}
			TreasureHuntingAnimHelper treasureHuntingAnimHelper = null;
			switch (chosenAnim.parent)
			{
			case "Lighthouse":
				treasureHuntingAnimHelper = LighthouseAnims;
				break;
			case "Boat":
				treasureHuntingAnimHelper = BoatAnims;
				break;
			case "Buoy":
				treasureHuntingAnimHelper = ActiveBuoyAnim;
				break;
			}
			if (treasureHuntingAnimHelper != null)
			{
				treasureHuntingAnimHelper.AttachObject(chosenAnim);
			}
		}
	}

	/// <summary>
	/// True only while quest FTUE_TreasureHunting_02 exists and is active.
	/// </summary>
	private bool InFtueFirstPart()
	{
		if (FTUEManager.IsFTUEActive() && SVQuestManager.Instance != null && SVQuestManager.Instance.GetQuest("FTUE_TreasureHunting_02") != null && SVQuestManager.Instance.GetState("FTUE_TreasureHunting_02") == ProtoQuestState.Active)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// True while any of FTUE_TreasureHunting_02 to _04 is active.
	/// </summary>
	public static bool IsFtueActive()
	{
		if (FTUEManager.IsFTUEActive() && SVQuestManager.Instance != null)
		{
			for (int i = 2; i <= 4; i++)
			{
				string questId = "FTUE_TreasureHunting_0" + i;
				if (SVQuestManager.Instance.GetQuest(questId) != null && SVQuestManager.Instance.GetState(questId) == ProtoQuestState.Active)
				{
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// False for unknown sectors. Both IDLE and SEARCHING count as active.
	/// </summary>
	public bool isSectorActive(int x, int y)
	{
		Sector sector = GetSector(x, y);
		return sector != null && sector.searchState != SearchState.SEARCHED;
	}

	/// <summary>
	/// Takes two arguments, cast directly to int. It returns false while no manager exists.
	/// </summary>
	public static object isSeaSectorActive(ProtoExpressionEvalContext evalContext, object[] args)
	{
		ProtoExpression.CheckArgCount("isSeaSectorActive", args, "x", "y");
		int x = (int)args[0];
		int y = (int)args[1];
		if (Instance != null)
		{
			return Instance.isSectorActive(x, y);
		}
		return false;
	}

	/// <summary>
	/// Returns baseCost unchanged, whatever the item name and cost type.
	/// </summary>
	public static int getNetCost(string itemName, int baseCost, string costType)
	{
		return baseCost;
	}
}
