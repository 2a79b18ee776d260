using System;
using System.Collections;
using System.Collections.Generic;
using Legacy.Wellezo.Dravalin.ZMiniJSON;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Loads and saves the player's game (the user blob). Scripts register for the blob in Awake; once
/// the start-up initializers it depends on are done, the blob is read from local storage, the
/// game-will-load notification goes out, each registered script gets its part back, the world
/// entities are created, the game-did-load notification goes out and the default game state is
/// pushed. Changes are saved at the end of a frame after a save is requested, unless a pause handle
/// is held or a neighbour's farm is being visited.
/// </summary>
public sealed class SVGameManager : MonoBehaviour
{
	const string kLogGroup = "SVGameManager";
	const string kBlobFileName = "UserBlob";
	const string kBlobType = "v2";
	const string kPlayerIdPref = "SVGameManager.PlayerID";
	const string kCloudSyncCASPref = "SVGameManager.CloudSyncCAS";
	const string kMetaDataKey = "MetaData";
	const string kDetailsKey = "Details";
	const string kCloudSyncInfoKey = "CloudSyncInfo";
	const string kEntitiesKey = "Entities";
	const string kNewGameBlobPath = "NewGame/NewFarm";
	const string kUnloadedEntitiesKey = "UnloadedEntities";
	const string kSummaryKey = "Summary";
	const string kMiscVisitDataKey = "MiscVisitDataManager";
	const string kLandExpansionKey = "LandExpansionManager";
	const float kPeriodicUpdate3 = 3f;
	const float kPeriodicUpdate9 = 9f;

	public delegate void VisitModeHandler(bool visitMode);

	/// <summary>
	/// A blob restore of one part of a neighbour's game while visiting.
	/// </summary>
	public delegate void VisitBlobRestoreHandler(Dictionary<string, object> membersAndValues);

	/// <summary>
	/// Keeps the blob from being saved until disposed.
	/// </summary>
	sealed class BlobSavePauseHandle : IDisposable
	{
		bool _disposed;

		public BlobSavePauseHandle()
		{
			_blobSavePauseCount++;
		}

		public void Dispose()
		{
			if (!_disposed)
			{
				_disposed = true;
				_blobSavePauseCount--;
			}
		}
	}

	/// <summary>
	/// A script registered for the blob, with the key its part is kept under.
	/// </summary>
	sealed class Registration
	{
		public IUserBlobCallbacksSimple component;
		public object priority;
		public bool optional;
	}

	public static SVGameManager Instance { get; private set; }

	#region Static state

	/// <summary>
	/// True while a neighbour's farm is shown instead of the player's.
	/// </summary>
	public static bool VisitMode { get; private set; }

	/// <summary>
	/// True while a neighbour's farm is being fetched for a visit.
	/// </summary>
	public static bool VisitModeLoading { get; set; }

	/// <summary>
	/// Raised before visit mode changes, with the new value.
	/// </summary>
	public static event VisitModeHandler VisitModeChanging;

	/// <summary>
	/// Raised after visit mode changed, with the new value.
	/// </summary>
	public static event VisitModeHandler VisitModeChanged;

	/// <summary>
	/// Raised with the visited neighbour's misc visit data.
	/// </summary>
	public static event VisitBlobRestoreHandler MiscVisitDataBlobRestore;

	/// <summary>
	/// Raised with the visited neighbour's land expansions.
	/// </summary>
	public static event VisitBlobRestoreHandler LandExpansionVisitBlobRestore;

	/// <summary>
	/// Set when the stored blob could not be read; nothing is written or deleted while it is set.
	/// </summary>
	public static bool CorruptBlobDetected { get; private set; }

	static long _playerId;

	/// <summary>
	/// The player's id; 0 until a session gives one.
	/// </summary>
	public static long PlayerID
	{
		get { return _playerId; }
	}

	public static string PlayerIDString
	{
		get { return _playerId.ToStringInvariant(); }
	}

	/// <summary>
	/// How long it was from the last save of the previous session to this load.
	/// </summary>
	public static TimeSpan TimeSinceLastPlayed { get; private set; }

	static int _blobSavePauseCount;
	static bool _saveRequested;

	#endregion

	#region Instance state

	/// <summary>
	/// True once the player's game has loaded.
	/// </summary>
	public bool GameDidLoad { get; private set; }

	/// <summary>
	/// Raised when the cloud sync uploaded the blob.
	/// </summary>
	public event Action CloudSyncUploadedSuccessfully;

	/// <summary>
	/// The cloud sync of the player's blob.
	/// </summary>
	public SVCloudSyncV2 CloudSyncInstance { get; private set; }

	/// <summary>
	/// What the loaded blob says about itself (progress and the admin modification counter).
	/// </summary>
	public SVCloudSyncV2.CloudSyncInfo LocalCloudSyncInfo { get; private set; }

	/// <summary>
	/// Entities to place once the blob is upgraded to the given version: prefab path and position.
	/// </summary>
	public Dictionary<int, List<KeyValuePair<string, Vector3>>> BlobUpgradeEntities { get; private set; }

	/// <summary>
	/// The prefab paths that entities were loaded with in place of their data's (saved with them).
	/// </summary>
	static readonly System.Runtime.CompilerServices.ConditionalWeakTable<GameObject, string> s_savedPrefabs = new System.Runtime.CompilerServices.ConditionalWeakTable<GameObject, string>();

	/// <summary>
	/// Entity lists of the blob whose chunk has not been loaded yet, by chunk.
	/// </summary>
	public Dictionary<string, object> UnloadedEntities { get; private set; }

	readonly List<Registration> _registrations = new List<Registration>();
	IUserBlobSummaryCallbacks _summaryObject;
	SVBlobIO _blobIO;
	SVCloudSyncV2.UniqueIDTracker _cloudSyncIds;
	Dictionary<string, object> _loadedBlob;
	float _nextPeriodic3;
	float _nextPeriodic9;

	#endregion

	public SVGameManager()
	{
		BlobUpgradeEntities = new Dictionary<int, List<KeyValuePair<string, Vector3>>>();
		UnloadedEntities = new Dictionary<string, object>();
		LocalCloudSyncInfo = new SVCloudSyncV2.CloudSyncInfo();
	}

	void Awake()
	{
		Instance = this;
		_playerId = long.Parse(PlayerPrefs.GetString(kPlayerIdPref, "0"), System.Globalization.CultureInfo.InvariantCulture);
		_blobIO = new SVBlobIO(kBlobFileName, true);
		// The version of the server's copy last seen is kept across runs, so a later run's sync goes on
		// from it rather than meeting its own earlier upload as a conflict.
		_cloudSyncIds = new SVCloudSyncV2.UniqueIDTracker { LastCAS = PlayerPrefs.GetString(kCloudSyncCASPref, null) };
		CloudSyncInstance = new Farm2CloudSync(() => PlayerIDString, kBlobType, _blobIO, _cloudSyncIds);
		// The player's game loads once the session (player id) and the runtime settings are there.
		SVStartupManager.AddInitializer(LoadUserInitializer, typeof(SVWellezoAuthInitializer), typeof(SVZRuntime));
	}

	void OnDestroy()
	{
		if (Instance == this)
		{
			Instance = null;
			VisitMode = false;
			VisitModeLoading = false;
			_saveRequested = false;
			_blobSavePauseCount = 0;
		}
	}

	void Update()
	{
		if (!GameDidLoad)
		{
			return;
		}
		float now = Time.time;
		if (now >= _nextPeriodic3)
		{
			_nextPeriodic3 = now + kPeriodicUpdate3;
			SVGameNotifications.RaisePeriodicUpdate3Sec();
			TormeVexNotifications.RaisePeriodicUpdate3Sec();
		}
		if (now >= _nextPeriodic9)
		{
			_nextPeriodic9 = now + kPeriodicUpdate9;
			SVGameNotifications.RaisePeriodicUpdate9Sec();
		}
	}

	void LateUpdate()
	{
		if (_saveRequested && _blobSavePauseCount <= 0 && GameDidLoad && !VisitMode)
		{
			SaveUserBlob();
			SyncSavedBlob(CloudSyncInstance);
		}
	}

	void OnApplicationPause(bool paused)
	{
		if (paused && GameDidLoad && !VisitMode)
		{
			SaveUserBlob(true);
			SyncSavedBlob(CloudSyncInstance);
		}
	}

	void OnApplicationQuit()
	{
		if (GameDidLoad && !VisitMode)
		{
			SaveUserBlob(true);
		}
	}

	#region Registration

	/// <summary>
	/// Registers a script for the blob: its part is restored when the game loads and saved with the
	/// blob. A script registered after the load gets its part at once.
	/// </summary>
	public void RegisterComponentForUserBlob(IUserBlobCallbacksSimple component, object priority = null, bool optional = true)
	{
		if (component == null)
		{
			return;
		}
		foreach (Registration registered in _registrations)
		{
			if (registered.component == component)
			{
				return;
			}
		}
		_registrations.Add(new Registration { component = component, priority = priority, optional = optional });
		if (GameDidLoad && _loadedBlob != null && !IsEntity(component))
		{
			Restore(component, _loadedBlob, optional);
		}
	}

	/// <summary>
	/// The script that gives the blob's summary (what friends see of this player).
	/// </summary>
	public void SetSingleUserBlobSummaryObject(IUserBlobSummaryCallbacks summaryObject)
	{
		_summaryObject = summaryObject;
	}

	static string KeyOf(IUserBlobCallbacksSimple component)
	{
		string key = component.GetType().Name;
		IUserBlobCallbacksUniqueIdentifier unique = component as IUserBlobCallbacksUniqueIdentifier;
		if (unique != null && !string.IsNullOrEmpty(unique.UniqueIdentifier))
		{
			key += "." + unique.UniqueIdentifier;
		}
		return key;
	}

	/// <summary>
	/// World entities are saved and restored with their entity, not on their own.
	/// </summary>
	static bool IsEntity(IUserBlobCallbacksSimple component)
	{
		Component behaviour = component as Component;
		return behaviour != null && behaviour.GetComponentInParent<SVDataScript>() != null && SVEntitiesManager.Instance != null
			&& behaviour.transform.IsChildOf(SVEntitiesManager.Instance.transform);
	}

	/// <summary>
	/// Gives a script its part of the blob. A script registered as not optional is restored with an
	/// empty part when the blob has none (a new game); an optional one is left alone.
	/// </summary>
	static void Restore(IUserBlobCallbacksSimple component, Dictionary<string, object> blob, bool optional = true)
	{
		object part;
		string key = KeyOf(component);
		if (!blob.TryGetValue(key, out part))
		{
			IUserBlobCallbackWithLegacyData legacy = component as IUserBlobCallbackWithLegacyData;
			if (legacy == null || !blob.TryGetValue(legacy.GetLegacyKey(), out part))
			{
				if (!optional)
				{
					component.RestoreFromBlobData(new Dictionary<string, object>());
				}
				return;
			}
		}
		Dictionary<string, object> membersAndValues = part as Dictionary<string, object>;
		if (membersAndValues != null)
		{
			component.RestoreFromBlobData(membersAndValues);
		}
	}

	#endregion

	#region Loading

	IEnumerator LoadUserInitializer()
	{
		SVTimers.SetMilestone("LoadUser", "Startup", string.Empty);
		Dictionary<string, object> blob = ReadLocalBlob();
		Debug.Log(kLogGroup + ": loading " + (blob.Count == 0 ? "a new game" : "the saved game") + " of player " + PlayerIDString);
		if (blob.Count == 0 && !CorruptBlobDetected)
		{
			blob = NewGameBlob();
		}
		yield return null;

		TormeVexNotifications.RaiseGameWillLoad();
		foreach (IEnumerator step in LoadBlob(blob))
		{
			yield return step;
		}

		GameDidLoad = true;
		SVTimers.SetMilestone("GameDidLoad", "Startup", string.Empty);
		TormeVexNotifications.RaiseGameDidLoad();
		if (SVGameStateManager.Instance != null)
		{
			SVGameStateManager.Instance.PushDefaultGameState();
		}
		RequestSaveUserBlob();
	}

	/// <summary>
	/// The blob a new game starts from: the farm's fixed buildings (Resources/NewGame/NewFarm).
	/// </summary>
	static Dictionary<string, object> NewGameBlob()
	{
		TextAsset newFarm = Resources.Load<TextAsset>(kNewGameBlobPath);
		Dictionary<string, object> blob = newFarm != null ? Json.Deserialize(newFarm.text) as Dictionary<string, object> : null;
		return blob ?? new Dictionary<string, object>();
	}

	Dictionary<string, object> ReadLocalBlob()
	{
		CorruptBlobDetected = false;
		// A lost or empty main file comes back from its backups (the one with more progress).
		if (!_blobIO.IsValid() && (_blobIO.IsNew() || !_blobIO.Restore()))
		{
			return new Dictionary<string, object>();
		}
		try
		{
			_blobIO.ReadContentsFromLocalStorageImmediate(true);
			Dictionary<string, object> blob = Json.Deserialize(_blobIO.Contents) as Dictionary<string, object>;
			if (blob != null)
			{
				return blob;
			}
		}
		catch (Exception e)
		{
			Debug.LogError(kLogGroup + ": the stored blob could not be read: " + e.Message);
		}
		CorruptBlobDetected = true;
		return new Dictionary<string, object>();
	}

	IEnumerable<IEnumerator> LoadBlob(Dictionary<string, object> blob)
	{
		_loadedBlob = blob;
		LocalCloudSyncInfo = SVCloudSyncV2.CloudSyncInfo.FromBlob(blob);
		TimeSinceLastPlayed = LocalCloudSyncInfo.LastPlayed.HasValue
			? TimeSpan.FromSeconds(Math.Max(0L, SVTime.CurrentUnix() - LocalCloudSyncInfo.LastPlayed.Value))
			: TimeSpan.Zero;

		// Registered scripts without a priority are restored after those with one, each group in
		// the order the scripts registered.
		List<Registration> ordered = new List<Registration>(_registrations);
		ordered.Sort((a, b) => (a.priority == null).CompareTo(b.priority == null));
		foreach (Registration registration in ordered)
		{
			if (!IsEntity(registration.component))
			{
				Restore(registration.component, blob, registration.optional);
			}
		}
		yield return null;

		UnloadedEntities.Clear();
		Dictionary<string, object> unloaded = blob.GetOrDefault(kUnloadedEntitiesKey, null as Dictionary<string, object>);
		if (unloaded != null)
		{
			foreach (KeyValuePair<string, object> pair in unloaded)
			{
				UnloadedEntities[pair.Key] = pair.Value;
			}
		}
		// The chunk manager adds the static entities now and the others once the game did load,
		// then tells the listeners that all entities are loaded.
		StartCoroutine(SVEntityChunkManager.Initialize(null, EntitiesByChunk(blob)));
	}

	/// <summary>
	/// The blob's saved entity lists, by chunk.
	/// </summary>
	static Dictionary<string, List<object>> EntitiesByChunk(Dictionary<string, object> blob)
	{
		Dictionary<string, List<object>> entitiesByChunk = new Dictionary<string, List<object>>();
		Dictionary<string, object> entities = blob.GetOrDefault(kEntitiesKey, null as Dictionary<string, object>);
		if (entities != null)
		{
			foreach (KeyValuePair<string, object> chunk in entities)
			{
				List<object> list = chunk.Value as List<object>;
				if (list != null)
				{
					entitiesByChunk[chunk.Key] = list;
				}
			}
		}
		return entitiesByChunk;
	}

	/// <summary>
	/// Shows the farm of the blob instead of the one shown: the world entities go at once (so no
	/// save sees them), and the chunk manager adds the blob's, then tells its listeners again.
	/// </summary>
	void ReplaceEntities(Dictionary<string, object> blob)
	{
		RemoveWorldEntities();
		StartCoroutine(SVEntityChunkManager.Initialize(null, EntitiesByChunk(blob)));
	}

	/// <summary>
	/// Removes the world entities shown and their construction sites, at once, so no save sees them.
	/// </summary>
	static void RemoveWorldEntities()
	{
		if (SVEntitiesManager.Instance != null)
		{
			foreach (SVDataScript dataScript in SVEntitiesManager.Instance.GetComponentsInChildren<SVDataScript>(true))
			{
				if (dataScript != null && IsWorldEntity(dataScript))
				{
					DestroyImmediate(dataScript.gameObject);
				}
			}
			// A building's construction site stands beside it, and goes with it.
			foreach (MultiStageConstructionSite site in SVEntitiesManager.Instance.GetComponentsInChildren<MultiStageConstructionSite>(true))
			{
				DestroyImmediate(site.gameObject);
			}
		}
	}

	/// <summary>
	/// Creates the entities of a chunk from their saved data (proto id, position and the parts of
	/// their scripts), one a step. An entity whose prefab is missing is reported and skipped.
	/// </summary>
	public IEnumerable<object> AddEntities(string chunk, List<object> entities)
	{
		foreach (object entry in entities)
		{
			Dictionary<string, object> saved = entry as Dictionary<string, object>;
			if (saved == null)
			{
				continue;
			}
			TormeVexNotifications.RaiseEntityBeforeLoad(saved);
			string protoId = saved.GetOrDefault("id", null as string);
			ProtoData proto = protoId == null ? null : PelneVexDatabase.GetDataByID(protoId);
			IProtoPrefab prefabData = proto as IProtoPrefab;
			string prefabPath = saved.GetOrDefault("prefab", prefabData != null ? prefabData.prefab : null);
			GameObject prefab = SVAssetManager.Load<GameObject>(prefabPath);
			if (prefab == null)
			{
				TormeVexNotifications.RaiseMissingEntityDuringLoad(prefabPath ?? protoId);
				continue;
			}
			Vector3 position = new Vector3(saved.GetOrDefault("x", 0f), saved.GetOrDefault("y", 0f), saved.GetOrDefault("z", 0f));
			GameObject entity = SVEntitiesManager.CreateEntity(prefab, position, 1);
			if (saved.ContainsKey("prefab"))
			{
				s_savedPrefabs.AddOrUpdate(entity, prefabPath);
			}
			// A fixed building keeps the name the farm gives it, by which the code finds it.
			entity.name = saved.GetOrDefault("name", entity.name);
			SVDataScript dataScript = entity.GetComponent<SVDataScript>();
			if (dataScript != null && !string.IsNullOrEmpty(protoId))
			{
				dataScript.ProtoInstanceName = protoId;
			}
			TormeVexNotifications.RaiseEntityWillLoad(entity);
			Dictionary<string, object> parts = saved.GetOrDefault("data", null as Dictionary<string, object>);
			if (parts != null)
			{
				foreach (IUserBlobCallbacksSimple component in entity.GetComponentsInChildren<IUserBlobCallbacksSimple>())
				{
					Restore(component, parts);
				}
			}
			// Its cells are taken where it was saved, as for an entity placed in this run.
			SVObstruction obstruction = entity.GetComponent<SVObstruction>();
			if (obstruction != null)
			{
				obstruction.Add();
			}
			TormeVexNotifications.RaiseEntityDidLoad(entity);
			yield return entity;
		}
	}

	/// <summary>
	/// Places an entity when the blob reaches the given version.
	/// </summary>
	public void AddNewBlobVersionEntity(int version, KeyValuePair<string, Vector3> entity)
	{
		List<KeyValuePair<string, Vector3>> list;
		if (!BlobUpgradeEntities.TryGetValue(version, out list))
		{
			list = new List<KeyValuePair<string, Vector3>>();
			BlobUpgradeEntities[version] = list;
		}
		list.Add(entity);
	}

	/// <summary>
	/// The world entities whose object name is the given one.
	/// </summary>
	public List<GameObject> FindExNames(string name)
	{
		List<GameObject> found = new List<GameObject>();
		if (SVEntitiesManager.Instance == null)
		{
			return found;
		}
		foreach (SVDataScript dataScript in SVEntitiesManager.Instance.GetComponentsInChildren<SVDataScript>())
		{
			GameObject entity = dataScript.gameObject;
			if (entity.name == name || entity.name == name + "(Clone)")
			{
				found.Add(entity);
			}
		}
		return found;
	}

	#endregion

	#region Saving

	/// <summary>
	/// Asks for the blob to be saved at the end of this frame.
	/// </summary>
	public static void RequestSaveUserBlob()
	{
		_saveRequested = true;
	}

	/// <summary>
	/// Holds saving back until the handle is disposed.
	/// </summary>
	public static IDisposable GetBlobSavePauseHandle()
	{
		return new BlobSavePauseHandle();
	}

	/// <summary>
	/// Saves the blob now, through any pause; false when there is nothing of the player's to save
	/// (before the load, or while visiting).
	/// </summary>
	public bool InterruptAndSaveUserBlob()
	{
		if (!GameDidLoad || VisitMode)
		{
			return false;
		}
		SaveUserBlob(true);
		return true;
	}

	/// <summary>
	/// Writes the blob to local storage: the meta data, each registered script's part and the world
	/// entities. While a pause handle is held the save waits for its release, unless forced.
	/// </summary>
	public void SaveUserBlob(bool force = false)
	{
		if (!force && _blobSavePauseCount > 0)
		{
			_saveRequested = true;
			return;
		}
		_saveRequested = false;
		if (CorruptBlobDetected || VisitMode)
		{
			return;
		}
		Dictionary<string, object> blob = BuildBlob();
		_blobIO.CompressedContents = null;
		_blobIO.Contents = Json.Serialize(blob);
		_blobIO.WriteContentsToLocalStorageImmediate();
		// Kept as it is stored, so a script restored from it later (registered late, or back home
		// from a visit) reads plain values as from a load.
		_loadedBlob = Json.Deserialize(_blobIO.Contents) as Dictionary<string, object>;
	}

	Dictionary<string, object> BuildBlob()
	{
		Dictionary<string, object> blob = new Dictionary<string, object>();
		foreach (Registration registration in _registrations)
		{
			if (registration.component is UnityEngine.Object && (UnityEngine.Object)registration.component == null)
			{
				continue;
			}
			if (IsEntity(registration.component))
			{
				continue;
			}
			BlobSaveDictionary part = registration.component.GetBlobDataToSave();
			if (part != null)
			{
				blob[KeyOf(registration.component)] = part.InternalDictionary;
			}
		}
		blob[kEntitiesKey] = SaveEntities();
		if (UnloadedEntities.Count > 0)
		{
			blob[kUnloadedEntitiesKey] = new Dictionary<string, object>(UnloadedEntities);
		}
		if (_summaryObject != null)
		{
			blob[kSummaryKey] = _summaryObject.GetBlobSummaryDataToSave();
		}
		blob[kMetaDataKey] = BuildMetaData();
		return blob;
	}

	Dictionary<string, object> BuildMetaData()
	{
		long now = SVTime.CurrentUnix();
		Dictionary<string, object> details = new Dictionary<string, object>();
		if (SVLevelManager.Instance != null)
		{
			details["xp"] = (long)SVLevelManager.Instance.XP;
			details["level"] = (long)SVLevelManager.Instance.Level;
		}
		SVInventory currency = SVPlayer.Instance != null ? SVPlayer.Instance.GetInventory("currency") : null;
		if (currency != null)
		{
			details["coins"] = (long)currency.GetCount(SVInventory.SoftCurrency);
			details["keys"] = (long)currency.GetCount(GameProtoDatabase.GetSpecialCostCurrencyName());
		}
		details["lastPlayed"] = now;
		LocalCloudSyncInfo.LastPlayed = now;
		Dictionary<string, object> cloudSyncInfo = new Dictionary<string, object>();
		cloudSyncInfo["AdminModificationCounter"] = LocalCloudSyncInfo.AdminModificationCounter;
		Dictionary<string, object> metaData = new Dictionary<string, object>();
		metaData[kDetailsKey] = details;
		metaData[kCloudSyncInfoKey] = cloudSyncInfo;
		metaData["PlayerID"] = PlayerIDString;
		return metaData;
	}

	static Dictionary<string, object> SaveEntities()
	{
		Dictionary<string, object> chunks = new Dictionary<string, object>();
		if (SVEntitiesManager.Instance == null)
		{
			return chunks;
		}
		// Hidden entities are saved too: a building under construction is hidden behind its site.
		foreach (SVDataScript dataScript in SVEntitiesManager.Instance.GetComponentsInChildren<SVDataScript>(true))
		{
			GameObject entity = dataScript.gameObject;
			if (!IsWorldEntity(dataScript))
			{
				continue;
			}
			TormeVexNotifications.RaiseEntityWillSave(entity);
			Dictionary<string, object> saved = new Dictionary<string, object>();
			Vector3 position = entity.transform.position;
			saved["id"] = dataScript.ProtoInstanceName;
			saved["x"] = position.x;
			saved["y"] = position.y;
			saved["z"] = position.z;
			string prefabPath;
			if (s_savedPrefabs.TryGetValue(entity, out prefabPath))
			{
				saved["prefab"] = prefabPath;
			}
			if (!entity.name.EndsWith("(Clone)", StringComparison.Ordinal))
			{
				saved["name"] = entity.name;
			}
			Dictionary<string, object> parts = new Dictionary<string, object>();
			foreach (IUserBlobCallbacksSimple component in entity.GetComponentsInChildren<IUserBlobCallbacksSimple>(true))
			{
				BlobSaveDictionary part = component.GetBlobDataToSave();
				if (part != null)
				{
					parts[KeyOf(component)] = part.InternalDictionary;
				}
			}
			saved["data"] = parts;
			string chunk = "static";
			object list;
			if (!chunks.TryGetValue(chunk, out list))
			{
				list = new List<object>();
				chunks[chunk] = list;
			}
			((List<object>)list).Add(saved);
		}
		return chunks;
	}

	/// <summary>
	/// An entity of the world saved on its own: it has a game data id and is not part of another.
	/// </summary>
	static bool IsWorldEntity(SVDataScript dataScript)
	{
		Transform parent = dataScript.transform.parent;
		return !string.IsNullOrEmpty(dataScript.ProtoInstanceName) && parent != null && parent.GetComponentInParent<SVDataScript>() == null;
	}

	/// <summary>
	/// The summary part of the stored blob as text, or null when there is none.
	/// </summary>
	public static string ReadBlobSummaryContents()
	{
		if (Instance == null || Instance._summaryObject == null)
		{
			return null;
		}
		return Json.Serialize(Instance._summaryObject.GetBlobSummaryDataToSave());
	}

	/// <summary>
	/// Deletes the stored blob, so the next load starts a new game.
	/// </summary>
	public static void ResetUserBlob()
	{
		CorruptBlobDetected = false;
		_saveRequested = false;
		if (Instance != null)
		{
			Instance._loadedBlob = null;
			Instance.GameDidLoad = false;
			Instance._blobIO.DeleteBlobFromLocalStorage();
		}
		else
		{
			new SVBlobIO(kBlobFileName, true).DeleteBlobFromLocalStorage();
		}
	}

	#endregion

	#region Player and cloud

	public static void SetPlayerId(string playerId)
	{
		long id;
		if (long.TryParse(playerId, System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out id))
		{
			_playerId = id;
			PlayerPrefs.SetString(kPlayerIdPref, PlayerIDString);
			PlayerPrefs.Save();
		}
	}

	public static void ResetPlayerID()
	{
		_playerId = 0;
		PlayerPrefs.DeleteKey(kPlayerIdPref);
	}

	/// <summary>
	/// Syncs the blob with the server now, through the given sync or the player's own.
	/// </summary>
	public static void CloudSyncNow(SVCloudSyncV2 cloudSync)
	{
		SVCloudSyncV2 sync = cloudSync ?? (Instance != null ? Instance.CloudSyncInstance : null);
		if (sync == null)
		{
			return;
		}
		if (Instance != null && Instance.GameDidLoad && !VisitMode)
		{
			Instance.SaveUserBlob(true);
		}
		SyncSavedBlob(sync);
	}

	/// <summary>
	/// Syncs the saved blob: an upload is told; when the player's own sync keeps the server's copy,
	/// the running game plays that copy, and the server's version is kept for the next run.
	/// </summary>
	static void SyncSavedBlob(SVCloudSyncV2 sync)
	{
		if (CorruptBlobDetected)
		{
			return;
		}
		sync.NormalSync((result, extraData) =>
		{
			if (result == SVCloudSyncV2.SyncResult.Uploaded && Instance != null && Instance.CloudSyncUploadedSuccessfully != null)
			{
				Instance.CloudSyncUploadedSuccessfully();
			}
			if (Instance == null || sync != Instance.CloudSyncInstance)
			{
				return;
			}
			PlayerPrefs.SetString(kCloudSyncCASPref, Instance._cloudSyncIds.LastCAS ?? string.Empty);
			PlayerPrefs.Save();
			if (result == SVCloudSyncV2.SyncResult.Downloaded)
			{
				Instance.LoadKeptBlob();
			}
		});
	}

	/// <summary>
	/// Plays the copy a sync kept from the server in place of the one played: the game starts again
	/// from its first scene and loads it whole, as at a start; nothing of the running game is saved
	/// over it.
	/// </summary>
	void LoadKeptBlob()
	{
		Dictionary<string, object> blob = ReadLocalBlob();
		if (blob.Count == 0 || !GameDidLoad || VisitMode)
		{
			return;
		}
		Debug.Log(kLogGroup + ": loading the copy the cloud sync kept");
		GameDidLoad = false;
		Reload("CloudSyncKeptRemote");
	}

	/// <summary>
	/// Starts the game again from its first scene.
	/// </summary>
	public static void Reload(string reason)
	{
		Debug.Log(kLogGroup + ": reload (" + reason + ")");
		if (Instance != null && Instance.GameDidLoad && !VisitMode && !CorruptBlobDetected && Instance._loadedBlob != null)
		{
			Instance.SaveUserBlob(true);
		}
		SceneManager.LoadScene(0);
	}

	#endregion

	#region Visits

	/// <summary>
	/// Shows a neighbour's farm (the blob fetched for that player id), or the player's own again
	/// when the id is null.
	/// </summary>
	public static void ChangeVisitMode(string playerId)
	{
		bool visit = !string.IsNullOrEmpty(playerId);
		if (Instance == null)
		{
			return;
		}
		if (!visit && !VisitMode)
		{
			return;
		}
		if (visit && !VisitMode)
		{
			Instance.SaveUserBlob(true);
		}
		if (VisitModeChanging != null)
		{
			VisitModeChanging(visit);
		}
		VisitMode = visit;
		VisitModeLoading = false;
		Dictionary<string, object> blob = visit ? ReadFriendBlob(playerId) : Instance._loadedBlob;
		if (blob != null)
		{
			// The registered scripts keep the player's own state through a visit (those that show
			// the neighbour's keep it apart, and swap back as visit mode changes); only the
			// entities are the visited farm's.
			if (visit)
			{
				RaiseVisitRestore(MiscVisitDataBlobRestore, blob, kMiscVisitDataKey);
				RaiseVisitRestore(LandExpansionVisitBlobRestore, blob, kLandExpansionKey);
			}
			Instance.ReplaceEntities(blob);
		}
		if (VisitModeChanged != null)
		{
			VisitModeChanged(visit);
		}
		// The visit is played in the visit state; leaving that state brings the player home.
		if (visit)
		{
			NeighborVisitManager.GotoVisitState();
		}
	}

	static Dictionary<string, object> ReadFriendBlob(string playerId)
	{
		SVBlobIO friendBlob = new SVBlobIO("FriendBlob" + playerId, false);
		if (!friendBlob.IsValid())
		{
			return null;
		}
		friendBlob.ReadContentsFromLocalStorageImmediate(true);
		return Json.Deserialize(friendBlob.Contents) as Dictionary<string, object>;
	}

	static void RaiseVisitRestore(VisitBlobRestoreHandler handler, Dictionary<string, object> blob, string key)
	{
		Dictionary<string, object> part = blob.GetOrDefault(key, null as Dictionary<string, object>);
		if (handler != null && part != null)
		{
			handler(part);
		}
	}

	#endregion
}
