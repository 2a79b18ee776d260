using System;
using System.Collections.Generic;
using System.Linq;
using Legacy.Wellezo.Dravalin.ZLocalization;
using UnityEngine;

/// <summary>
/// A critter habitat on the farm. Idle, it takes one treat (a feed of its data, dragged on with
/// the feed tool); the treat attracts a critter, picked by the feed's weights among the critters
/// the habitat's level allows, which arrives after the feed's wait time. Collecting the critter
/// rolls its loot table, counts it as rescued (new critters are marked until seen), and the
/// habitat is idle again. The habitat's level follows its XP item. State and rescues are kept in
/// the user blob.
/// </summary>
public class CritterHabitat : MonoBehaviour, IToolInteractDelegate, IUserBlobCallbacks2
{
	public delegate void HabitatCritterHandler(CritterHabitat habitat, string critterId);
	public static event HabitatCritterHandler Started;
	public static event HabitatCritterHandler Done;
	public static event HabitatCritterHandler Collected;

	public delegate void StateChangedHandler(CritterHabitat habitat, CritterHabitatState oldState, CritterHabitatState newState, bool fromBlobLoad);
	public event StateChangedHandler StateChanged;

	public delegate void FeedUsedChangedHandler(CritterHabitat habitat, string oldFeedUsed, string newFeedUsed);
	public event FeedUsedChangedHandler FeedUsedChanged;

	public delegate void HasEnoughResourcesChangedHandler(CritterHabitat habitat, bool hasEnoughResources);
	public event HasEnoughResourcesChangedHandler HasEnoughResourcesChanged;

	public delegate void NewCrittersChangedHandler(CritterHabitat habitat, bool added);
	public event NewCrittersChangedHandler NewCrittersChanged;

	/// <summary>
	/// Where the camera looks when it pans to the habitat (the habitat itself when not set), and
	/// from how far.
	/// </summary>
	public Transform panTarget;
	public float cameraDistance = 20f;

	/// <summary>
	/// The dialog that shows a collected critter's rewards.
	/// </summary>
	public CritterHabitatCollectDialog CollectDialogPrefab;

	/// <summary>
	/// Set by a scripted step: the critter the next treat attracts.
	/// </summary>
	[NonSerialized]
	public string forcedNextCritter;

	/// <summary>
	/// While set, the visuals keep their state (a scripted sequence drives them).
	/// </summary>
	[NonSerialized]
	public bool PauseUpdateState;

	/// <summary>
	/// Critter id to times rescued here.
	/// </summary>
	public Dictionary<string, int> crittersRescued = new Dictionary<string, int>();

	/// <summary>
	/// Critters rescued for the first time and not yet seen in the album.
	/// </summary>
	public List<string> newCritters = new List<string>();

	private ProtoCritterHabitat _data;
	private CritterHabitatState _state = CritterHabitatState.Idle;
	private string _feedUsed;
	private string _lastFeedUsed;
	private string _critterId;
	private long _startTime;
	private bool _hasEnoughResources;

	public static CritterHabitat GetById(string id)
	{
		return CritterCenter.Instance != null ? CritterCenter.Instance.GetById(id) : null;
	}

	public static List<CritterHabitat> GetAll()
	{
		return CritterCenter.Instance != null ? CritterCenter.Instance.GetAll() : null;
	}

	/// <summary>
	/// Orders habitats by the level that unlocks them.
	/// </summary>
	public static int CompareByLevel(CritterHabitat a, CritterHabitat b)
	{
		return a.Data.levelUnlock.CompareTo(b.Data.levelUnlock);
	}

	/// <summary>
	/// Expression function: the last treat given at the habitat ('critterHabitatId'); "" when
	/// none.
	/// </summary>
	public static object LastFeedUsedAtCritterHabitat(ProtoExpressionEvalContext evalContext, object[] args)
	{
		ProtoExpression.CheckArgCount("LastFeedUsedAtCritterHabitat", args, "critterHabitatId");
		CritterHabitat habitat = GetById((string)args[0]);
		return habitat != null && habitat._lastFeedUsed != null ? habitat._lastFeedUsed : string.Empty;
	}

	/// <summary>
	/// Expression function: how many times the critter ('critterId') was rescued, in all habitats.
	/// </summary>
	public static object RescuedCritterCount(ProtoExpressionEvalContext evalContext, object[] args)
	{
		ProtoExpression.CheckArgCount("rescuedCritterCount", args, "critterId");
		string critterId = (string)args[0];
		int count = 0;
		List<CritterHabitat> all = GetAll();
		if (all != null)
		{
			foreach (CritterHabitat habitat in all)
			{
				int rescued;
				if (habitat.crittersRescued.TryGetValue(critterId, out rescued))
				{
					count += rescued;
				}
			}
		}
		return count;
	}

	public void Awake()
	{
		SVGameManager.Instance.RegisterComponentForUserBlob(this);
	}

	private void Start()
	{
		if (CritterCenter.Instance != null && Data != null)
		{
			CritterCenter.Instance.RegisterCritterHabitat(Data.id, this);
		}
	}

	private void OnDestroy()
	{
		if (CritterCenter.Instance != null && Data != null && CritterCenter.Instance.GetById(Data.id) == this)
		{
			CritterCenter.Instance.DeregisterCritterHabitat(Data.id);
		}
	}

	private void Update()
	{
		if (_state == CritterHabitatState.Active && SVTime.CurrentUnix() >= _startTime + GetWaitTime())
		{
			CompleteHabitat();
		}
		bool hasEnough = HasAnyFeed();
		if (hasEnough != _hasEnoughResources)
		{
			_hasEnoughResources = hasEnough;
			if (HasEnoughResourcesChanged != null)
			{
				HasEnoughResourcesChanged(this, hasEnough);
			}
		}
	}

	public ProtoCritterHabitat Data
	{
		get
		{
			if (_data == null)
			{
				SVDataScript dataScript = GetComponent<SVDataScript>();
				if (dataScript != null)
				{
					_data = PelneVexDatabase.GetDataByTypeAndId<ProtoCritterHabitat>(dataScript.ProtoInstanceName);
				}
			}
			return _data;
		}
	}

	public CritterHabitatState CurrentState
	{
		get { return _state; }
	}

	/// <summary>
	/// The treat given for the critter on its way; null while idle.
	/// </summary>
	public string FeedUsed
	{
		get { return _feedUsed; }
	}

	/// <summary>
	/// True while the player has at least one of the habitat's treats.
	/// </summary>
	public bool hasEnoughResources
	{
		get { return _hasEnoughResources; }
	}

	/// <summary>
	/// The critter on its way or waiting; null while idle.
	/// </summary>
	public ProtoCritter CurrentCritter
	{
		get { return string.IsNullOrEmpty(_critterId) ? null : PelneVexDatabase.GetDataByTypeAndId<ProtoCritter>(_critterId); }
	}

	/// <summary>
	/// True when a tap should open the treat window (the habitat is idle); a tap on a habitat
	/// whose critter has come collects it.
	/// </summary>
	public bool Interact
	{
		get
		{
			if (_state == CritterHabitatState.Done)
			{
				Complete();
				return false;
			}
			return _state == CritterHabitatState.Idle;
		}
	}

	/// <summary>
	/// The habitat's level: the levels whose XP the player's count of the XP item has reached.
	/// </summary>
	public int GetLevel()
	{
		int xp = InventoryHelper.Currency.GetCount(Data.xpItem);
		int level = 0;
		if (Data.levels != null)
		{
			foreach (ProtoCritterHabitatLevel habitatLevel in Data.levels)
			{
				if (xp >= habitatLevel.xp)
				{
					level++;
				}
			}
		}
		return level;
	}

	/// <summary>
	/// The critters of the habitat's treats, in treat order, each once.
	/// </summary>
	private List<ProtoCritter> GetAllCritters()
	{
		List<ProtoCritter> critters = new List<ProtoCritter>();
		if (Data.feeds == null)
		{
			return critters;
		}
		foreach (ProtoCritterHabitatFeed feed in Data.feeds.Values)
		{
			if (feed.critterWeightExpressions == null)
			{
				continue;
			}
			foreach (string id in feed.critterWeightExpressions.Keys)
			{
				ProtoCritter critter = PelneVexDatabase.GetDataByTypeAndId<ProtoCritter>(id);
				if (critter != null && !critters.Contains(critter))
				{
					critters.Add(critter);
				}
			}
		}
		return critters;
	}

	/// <summary>
	/// The critters the habitat's level lets come.
	/// </summary>
	public List<ProtoCritter> GetCritters()
	{
		int level = GetLevel();
		return GetAllCritters().Where(c => c.habitatLevelRequired <= level).ToList();
	}

	/// <summary>
	/// The critters that need a higher habitat level.
	/// </summary>
	public List<ProtoCritter> GetLockCritters()
	{
		int level = GetLevel();
		return GetAllCritters().Where(c => c.habitatLevelRequired > level).ToList();
	}

	/// <summary>
	/// A critter to peek out of the idle habitat: one of those the level lets come.
	/// </summary>
	public ProtoCritter GetTeaseCritter()
	{
		List<ProtoCritter> critters = GetCritters();
		return critters.Count > 0 ? critters[UnityEngine.Random.Range(0, critters.Count)] : null;
	}

	/// <summary>
	/// The feed tool gives "feedId:count": an idle habitat takes one treat of a feed it has.
	/// </summary>
	public bool OnInteract(string tool)
	{
		if (_state != CritterHabitatState.Idle || string.IsNullOrEmpty(tool) || Data == null || Data.feeds == null)
		{
			return false;
		}
		string feedId = tool.Split(':')[0];
		if (!Data.feeds.ContainsKey(feedId) || InventoryHelper.Currency.GetCount(feedId) < 1)
		{
			return false;
		}
		InventoryHelper.Currency.Remove(feedId, 1, "CritterHabitatFeed", Data.id);
		StartHabitat(feedId);
		return true;
	}

	/// <summary>
	/// Starts a critter's way here with the treat: the forced critter, else one picked by the
	/// treat's weights among those the level lets come.
	/// </summary>
	public void StartHabitat(string feedId)
	{
		ProtoCritterHabitatFeed feed;
		if (Data.feeds == null || !Data.feeds.TryGetValue(feedId, out feed))
		{
			return;
		}
		_critterId = !string.IsNullOrEmpty(forcedNextCritter) ? forcedNextCritter : PickCritter(feed);
		SetFeedUsed(feedId);
		_lastFeedUsed = feedId;
		_startTime = SVTime.CurrentUnix();
		SetState(CritterHabitatState.Active, false);
		if (Started != null)
		{
			Started(this, _critterId);
		}
		SVGameManager.RequestSaveUserBlob();
	}

	private string PickCritter(ProtoCritterHabitatFeed feed)
	{
		int level = GetLevel();
		List<KeyValuePair<string, float>> weights = new List<KeyValuePair<string, float>>();
		float total = 0f;
		foreach (KeyValuePair<string, float> weight in feed.CritterWeights)
		{
			ProtoCritter critter = PelneVexDatabase.GetDataByTypeAndId<ProtoCritter>(weight.Key);
			if (critter == null || critter.habitatLevelRequired > level || weight.Value <= 0f)
			{
				continue;
			}
			weights.Add(weight);
			total += weight.Value;
		}
		if (weights.Count == 0)
		{
			return null;
		}
		float roll = UnityEngine.Random.value * total;
		foreach (KeyValuePair<string, float> weight in weights)
		{
			roll -= weight.Value;
			if (roll <= 0f)
			{
				return weight.Key;
			}
		}
		return weights[weights.Count - 1].Key;
	}

	/// <summary>
	/// Seconds the critter takes to come: the treat's wait time.
	/// </summary>
	private int GetWaitTime()
	{
		ProtoCritterHabitatFeed feed;
		if (_feedUsed != null && Data.feeds != null && Data.feeds.TryGetValue(_feedUsed, out feed))
		{
			return feed.waitTime;
		}
		return 0;
	}

	/// <summary>
	/// The critter has come (its time is up, or it was hurried).
	/// </summary>
	public void CompleteHabitat()
	{
		if (_state != CritterHabitatState.Active)
		{
			return;
		}
		SetState(CritterHabitatState.Done, false);
		if (Done != null)
		{
			Done(this, _critterId);
		}
		SVGameManager.RequestSaveUserBlob();
	}

	/// <summary>
	/// Collects the critter that has come: its loot is given, it counts as rescued, and the
	/// habitat is idle again. False unless a critter was waiting.
	/// </summary>
	public bool Complete()
	{
		if (_state != CritterHabitatState.Done)
		{
			return false;
		}
		string critterId = _critterId;
		ProtoCritter critter = CurrentCritter;
		Dictionary<string, int> rewards = new Dictionary<string, int>();
		if (critter != null && !string.IsNullOrEmpty(critter.lootTableId) && LootTableManager.Instance != null)
		{
			rewards = LootTableManager.Instance.RollDoobers(critter.lootTableId);
			foreach (KeyValuePair<string, int> reward in rewards)
			{
				InventoryHelper.Currency.Add(reward.Key, reward.Value, "CritterHabitatCollect- " + Data.id);
			}
		}
		if (!string.IsNullOrEmpty(critterId))
		{
			int rescued;
			crittersRescued.TryGetValue(critterId, out rescued);
			crittersRescued[critterId] = rescued + 1;
			if (rescued == 0 && !newCritters.Contains(critterId))
			{
				newCritters.Add(critterId);
				if (NewCrittersChanged != null)
				{
					NewCrittersChanged(this, true);
				}
			}
		}
		_critterId = null;
		SetFeedUsed(null);
		SetState(CritterHabitatState.Idle, false);
		if (Collected != null)
		{
			Collected(this, critterId);
		}
		if (CollectDialogPrefab != null && critter != null)
		{
			GameObject dialogObject = SVUIManager.Instance.OpenDialog(CollectDialogPrefab.GetComponent<SVDialog>());
			CritterHabitatCollectDialog dialog = dialogObject != null ? dialogObject.GetComponent<CritterHabitatCollectDialog>() : null;
			if (dialog != null)
			{
				dialog.Setup(rewards, this, critter.GetItemName(), ZLoc.T("Dialogs", "Critter_Habitat_Collect_Subtitle", null), null);
			}
		}
		SVGameManager.RequestSaveUserBlob();
		return true;
	}

	/// <summary>
	/// The new-critter card was closed: the habitat's new critters have been seen.
	/// </summary>
	public void onCritterNewCardClosed()
	{
		if (newCritters.Count == 0)
		{
			return;
		}
		newCritters.Clear();
		if (NewCrittersChanged != null)
		{
			NewCrittersChanged(this, false);
		}
		SVGameManager.RequestSaveUserBlob();
	}

	/// <summary>
	/// The critter was seen in the album: it is no longer new.
	/// </summary>
	public void RemoveNewCritter(string critterId)
	{
		if (newCritters.Remove(critterId))
		{
			if (NewCrittersChanged != null)
			{
				NewCrittersChanged(this, false);
			}
			SVGameManager.RequestSaveUserBlob();
		}
	}

	/// <summary>
	/// Pans the farm camera to the habitat.
	/// </summary>
	public void PanTo()
	{
		Vector3 position = panTarget != null ? panTarget.position : transform.position;
		SVRtsCameraController.FocusCameraAt(position, cameraDistance, null);
	}

	private bool HasAnyFeed()
	{
		if (Data == null || Data.feeds == null || InventoryHelper.Currency == null)
		{
			return false;
		}
		foreach (string feedId in Data.feeds.Keys)
		{
			if (InventoryHelper.Currency.GetCount(feedId) > 0)
			{
				return true;
			}
		}
		return false;
	}

	private void SetState(CritterHabitatState state, bool fromBlobLoad)
	{
		CritterHabitatState oldState = _state;
		_state = state;
		if (oldState != state && StateChanged != null)
		{
			StateChanged(this, oldState, state, fromBlobLoad);
		}
	}

	private void SetFeedUsed(string feedUsed)
	{
		string oldFeedUsed = _feedUsed;
		_feedUsed = feedUsed;
		if (oldFeedUsed != feedUsed && FeedUsedChanged != null)
		{
			FeedUsedChanged(this, oldFeedUsed, feedUsed);
		}
	}

	public BlobSaveDictionary GetBlobDataToSave()
	{
		BlobSaveDictionary data = new BlobSaveDictionary();
		data["state"] = (int)_state;
		data["feed"] = _feedUsed ?? string.Empty;
		data["lastFeed"] = _lastFeedUsed ?? string.Empty;
		data["critter"] = _critterId ?? string.Empty;
		data["startTime"] = _startTime;
		Dictionary<string, object> rescued = new Dictionary<string, object>();
		foreach (KeyValuePair<string, int> pair in crittersRescued)
		{
			rescued[pair.Key] = pair.Value;
		}
		data["rescued"] = rescued;
		data["new"] = newCritters.Cast<object>().ToList();
		return data;
	}

	public void RestoreFromBlobData(Dictionary<string, object> membersAndValues)
	{
		string feed = membersAndValues.GetOrDefault("feed", string.Empty);
		SetFeedUsed(string.IsNullOrEmpty(feed) ? null : feed);
		string lastFeed = membersAndValues.GetOrDefault("lastFeed", string.Empty);
		_lastFeedUsed = string.IsNullOrEmpty(lastFeed) ? null : lastFeed;
		string critter = membersAndValues.GetOrDefault("critter", string.Empty);
		_critterId = string.IsNullOrEmpty(critter) ? null : critter;
		_startTime = membersAndValues.GetOrDefault("startTime", 0L);
		crittersRescued.Clear();
		Dictionary<string, object> rescued = membersAndValues.GetDictionary("rescued");
		if (rescued != null)
		{
			foreach (KeyValuePair<string, object> pair in rescued)
			{
				crittersRescued[pair.Key] = Convert.ToInt32(pair.Value);
			}
		}
		newCritters.Clear();
		List<object> seen = membersAndValues.GetOrDefault<List<object>>("new", null);
		if (seen != null)
		{
			newCritters.AddRange(seen.Select(o => o.ToString()));
		}
		SetState((CritterHabitatState)membersAndValues.GetOrDefault("state", 0), true);
	}
}
