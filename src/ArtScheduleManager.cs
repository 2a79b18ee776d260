using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs the art schedules: each schedule's world entities are placed while its requirements
/// hold (or while an override says so) and removed when they stop holding. Checked when the
/// game has loaded, every 9 seconds and when asked (UpdateNow).
/// </summary>
public class ArtScheduleManager : MonoBehaviour
{
	public static ArtScheduleManager Instance;

	private readonly Dictionary<string, ArtSchedule> _schedules = new Dictionary<string, ArtSchedule>();
	private readonly HashSet<string> _active = new HashSet<string>();
	private bool _gameLoaded;

	public void Awake()
	{
		Instance = this;
	}

	public void Start()
	{
		Dictionary<string, ProtoArtSchedule> protos = PelneVexDatabase.GetDataByType<ProtoArtSchedule>();
		if (protos != null)
		{
			foreach (KeyValuePair<string, ProtoArtSchedule> proto in protos)
			{
				_schedules[proto.Key] = new ArtSchedule(proto.Value);
			}
		}
		TormeVexNotifications.GameDidLoad += OnGameDidLoad;
		SVGameNotifications.PeriodicUpdate9Sec += UpdateNow;
	}

	public void OnDestroy()
	{
		TormeVexNotifications.GameDidLoad -= OnGameDidLoad;
		SVGameNotifications.PeriodicUpdate9Sec -= UpdateNow;
		if (Instance == this)
		{
			Instance = null;
		}
	}

	private void OnGameDidLoad()
	{
		_gameLoaded = true;
		UpdateNow();
	}

	public static ArtSchedule GetArtScheduleById(string id)
	{
		ArtSchedule schedule = null;
		if (Instance != null && !string.IsNullOrEmpty(id))
		{
			Instance._schedules.TryGetValue(id, out schedule);
		}
		return schedule;
	}

	private static bool ShouldBeActive(ArtSchedule schedule)
	{
		if (schedule.IsOverrideState)
		{
			return schedule.OverrideState;
		}
		return schedule.Data != null && schedule.Data.requirements.EvaluateOrDefault(false);
	}

	/// <summary>
	/// Places the entities of the schedules that became active and removes those of the ones
	/// that stopped (when their entities allow it). Not in visit mode, not before the load.
	/// </summary>
	public void UpdateNow()
	{
		if (!_gameLoaded || SVGameManager.VisitMode)
		{
			return;
		}
		foreach (ArtSchedule schedule in _schedules.Values)
		{
			if (schedule.Data == null || schedule.Data.protoDataArt == null)
			{
				continue;
			}
			bool active = ShouldBeActive(schedule);
			bool wasActive = _active.Contains(schedule.id);
			ArtScheduleProtoData art = new ArtScheduleProtoData(schedule.Data.protoDataArt);
			if (active && !wasActive)
			{
				art.Activate(schedule, false);
				_active.Add(schedule.id);
			}
			else if (!active && wasActive && art.AllowDespawn(schedule))
			{
				art.Deactivate(schedule);
				_active.Remove(schedule.id);
			}
		}
	}
}
