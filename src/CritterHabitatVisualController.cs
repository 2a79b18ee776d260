/*
 * Drives the on-screen critter for a habitat. It turns CritterHabitat state changes into a
 * VisualState and, while that state is not Inactive, spawns controller, critter and optional
 * path-override instances. A habitat's properties are exposed to the view by raising change
 * notifications when its events fire. If the habitat does not exist yet, the component waits for
 * the construction site's Started event before it subscribes. A timestamp timer shows a tease
 * critter after a cooldown; it is armed while the state is Inactive and stopped otherwise. Stage
 * controllers report back through OnAnimSetState, which moves Enter to Active, and Exit or Tease
 * to Inactive.
 */
using UnityEngine;

using System;
using System.Collections.Generic;

/// <summary>
/// Connects a critter with the habitat used to house them.
/// </summary>
public class CritterHabitatVisualController : ViewModelBase
{
	public enum VisualState
	{
		Enter,
		Active,
		Done,
		Exit,
		Tease,
		Inactive,
	}

	/// <summary>
	/// Each string matches a property name below and is what NotifyPropertyChanged reports, so
	/// renaming either side breaks the binding.
	/// </summary>
	private const string CURRENT_HABITAT_STATE_PROPERTY = "CurrentState";
	private const string FEED_USED_PROPERTY = "FeedUsed";
	private const string HAS_ENOUGH_RESOURCES_PROPERTY = "hasEnoughResources";
	private const string CURRENT_CRITTER_STATE_PROPERTY = "CurrentCritterState";

	private CritterVisualController _controllerPrefab;
	private AnimationPlayer _critterPrefab;
	private WaypointOverrideController _overridePrefab;
	private CritterHabitat _parentHabitat;
	private MultiStageConstructionSite _constructionSite;
	/// <summary>
	/// Added to SVTime.CurrentUnix() to set when the tease timer fires.
	/// </summary>
	public long critterTeaserCooldown;
	private ProtoCritter _targetCritter;
	private CritterVisualController _currentController;
	private AnimationPlayer _currentCritter;
	private WaypointOverrideController _currentOverrideController;
	/// <summary>
	/// Never initialised, so it starts as Enter (the first member) rather than Inactive; an early
	/// SetCritter therefore spawns visuals at once.
	/// </summary>
	private VisualState _currentState;
	private TimestampTimer _critterTeaserTimer = new TimestampTimer();

	#region ViewModel_properties

	// View Data
	public CritterHabitatState CurrentState { get { return _parentHabitat.CurrentState; } }

	// View Data
	// name of the resource used to feed this critter.  empty if can use any resource
	public string FeedUsed { get { return _parentHabitat.FeedUsed; } }

	// View Data
	public bool hasEnoughResources { get { return _parentHabitat.hasEnoughResources; } }
	
	// View Data
	// for fast finish button
	public FastFinishParams GetFastFinishParams
	{
		get
		{
			// Reading this property records a stat every time, so each access counts as a view.
			StatManager.Instance.TrackCount("game_actions", "habitat", _parentHabitat.Data.id, "view_speedup", 1);
			
			Dictionary<string, object> replacements1 = new Dictionary<string, object>();
			replacements1["count"] = 1;
			if (_parentHabitat.CurrentCritter != null)
			{
				// itemName is only filled in when the habitat has a current critter.
				replacements1["itemName"] = _parentHabitat.CurrentCritter.GetItemNameToken();
			}
			
			return new FastFinishParams { BodyTextLocKey = "FastFinish_Critter_Habitat_Body", BodyTextReplacements = replacements1, TitleKeyOverride = "FastFinish_Critter_Habitat_Title" };
		}
	}
	
	
	public string GetFastFinishPrefabPath
	{
		get
		{
			string prefab = "UI-Prefabs-F2M/SpeedSeed/PickWindowNoSpeedSeed";			
			
			return prefab;
		}
	}
	
	
	public VisualState CurrentCritterState { get { return _currentState; } }

	#endregion
	public bool Complete()
	{
		return _parentHabitat.Complete();
	}
	
	public void StartCritterTeaseTimer()
	{
		// With a cooldown of 60, the timer is set to fire 60 seconds from now.
		_critterTeaserTimer.SetTimestamp(SVTime.CurrentUnix() + critterTeaserCooldown);
	}
	
	public void StopCritterTeaseTimer()
	{
		// Pushing the timestamp to long.MaxValue keeps the timer from firing.
		_critterTeaserTimer.SetTimestamp(long.MaxValue);
	}
	
	public void OnCritterTeaserTimer(TimestampTimer timer)
	{
		// Before the habitat exists, the timer is re-armed so the tease is tried again after
		// another cooldown.
		if (_parentHabitat == null)
		{
			StartCritterTeaseTimer();
			return;
		}
		else if (_parentHabitat.PauseUpdateState)
		{
			// While updates are paused, the method returns without re-arming the timer.
			return;
		}
		
		var tease = _parentHabitat.GetTeaseCritter();
		
		SetCritter(tease);
		SetState(VisualState.Tease);
	}

	public void SetCritter(ProtoCritter critter)
	{
		// This is a reference comparison, so passing the same critter again reloads nothing. A
		// null critter is dereferenced below.
		if (_targetCritter != critter)
		{
			// Get Visual prefab
			var controlGO = SVAssetManager.Load<GameObject>(critter.visualController);
			// Any of the three prefabs stays null if its load fails or the component is missing.
			_controllerPrefab = controlGO != null ? controlGO.GetComponent<CritterVisualController>() : null;

			var critterGO = SVAssetManager.Load<GameObject>(critter.visual);
			_critterPrefab = critterGO != null ? critterGO.GetComponent<AnimationPlayer>() : null;

			// Get the override prefab
			var overridePrefabGO = SVAssetManager.Load<GameObject>(critter.overrideController);
			_overridePrefab = overridePrefabGO != null ? overridePrefabGO.GetComponent<WaypointOverrideController>() : null;

			// Cache the critter
			_targetCritter = critter;

			// Replace the visual
			if (IsActive)
				Cleanup();
			// The first SetCritter also spawns visuals, because the state starts as Enter rather
			// than Inactive.
			if (CurrentCritterState != VisualState.Inactive)
				Activate();
		}
	}

	bool IsActive
	{
		get
		{
			// The override instance is optional and is not part of this check.
			return _currentController != null && _currentCritter != null;
		}
	}

	private void Awake()
	{
		// A habitat object may start as a construction site, with the habitat appearing only when
		// building finishes.
		_parentHabitat = GetComponent<CritterHabitat>();
		if (_parentHabitat == null)
		{
			_constructionSite = GetComponent<MultiStageConstructionSite>();
			if (_constructionSite == null)
			{
				SVDebugLog.SplunkLog("CritterHabitatVisualController.Awake name=" + name + " no CritterHabitat or MultiStageConstructionSite", string.Empty, String.Empty);
			}
			else
			{
				_constructionSite.Started += OnConstructionStarted;
			}
		}
		else
		{
			SetupHabitatListeners();
		}
		
		// The callback is set before the first arming so the first expiry reaches
		// OnCritterTeaserTimer.
		_critterTeaserTimer.SetCallback(OnCritterTeaserTimer);
		StartCritterTeaseTimer();
		Initialize();
		NotifyAllPropertiesChanged();

	}
	
	private void SetupHabitatListeners()
	{
		_parentHabitat.StateChanged += OnHabitatStateChanged;
		_parentHabitat.FeedUsedChanged += OnHabitatFeedUsedChanged;
		_parentHabitat.HasEnoughResourcesChanged += OnHabitatHasEnoughResourcesChanged;
	}

	public void Activate()
	{
		SpawnAnimalAndPath();
	}
	protected override void OnDestroy()
	{
		if (_parentHabitat != null)
		{
			_parentHabitat.StateChanged -= OnHabitatStateChanged;
			_parentHabitat.FeedUsedChanged -= OnHabitatFeedUsedChanged;
			_parentHabitat.HasEnoughResourcesChanged -= OnHabitatHasEnoughResourcesChanged;
		}

		if (_constructionSite != null)
		{
			_constructionSite.Started -= OnConstructionStarted;
		}
		
		// Stops the timer so it cannot fire on a destroyed component.
		StopCritterTeaseTimer();
		
		base.OnDestroy();
	}

	public void Deactivate()
	{
		Cleanup();
	}

	void SpawnAnimalAndPath()
	{

		// The fallback may recurse: if SetCritter loads a new tease critter while the state is not
		// Inactive, it calls Activate, which spawns everything. IsActive is then true here, and
		// the outer call returns so nothing is spawned twice. If the tease critter equals the
		// cached one, nothing reloads, the prefabs stay null, and the method returns.
		if (_controllerPrefab == null || _critterPrefab == null)
		{
			SVDebugLog.SplunkLog("CritterHabitatVisualController.SpawnAnimalAndPath no critter set!  Setting to a tease critter", string.Empty, String.Empty);
			SetCritter(_parentHabitat.GetTeaseCritter());
			if (IsActive || _controllerPrefab == null || _critterPrefab == null)
			{
				return;
			}
		}

		// Spawn
		var controllerInstance = GameObject.Instantiate(_controllerPrefab);
		_currentController = controllerInstance;
		if (_currentController == null)
		{
			return;
		}
		_currentController.transform.parent = transform;
		_currentController.transform.localPosition = Vector3.zero;
		_currentController.transform.localScale = Vector3.one;
		_currentController.Initialize(null, null);

		var critterInstance = GameObject.Instantiate(_critterPrefab);
		_currentCritter = critterInstance;
		if (_currentController == null)
		{
			return;
		}
		_currentCritter.transform.parent = transform;
		// The critter starts far from the scene at -100000 on every axis instead of at the habitat
		// origin.
		_currentCritter.transform.position = -Vector3.one * 100000.0f;
		_currentCritter.transform.localScale = Vector3.one;

		// Spawn path
		if (_overridePrefab != null)
		{
			var secondController = GameObject.Instantiate(_overridePrefab);
			_currentOverrideController = secondController;
			if (_currentOverrideController != null)
			{
				if (_currentOverrideController.transform != null)
				{
					// The override is parented to the critter, not the habitat, so it moves with
					// the critter.
					_currentOverrideController.transform.parent = _currentCritter.transform;
				}
			}
		}

		// Passing true includes inactive children, so every stage controller is wired up even if
		// it is currently disabled.
		AnimStageController[] animControllers = _currentController.GetComponentsInChildren<AnimStageController>(true);
		AnimationPlayer anim = _currentCritter.GetComponent<AnimationPlayer>();

		for (int i = 0; i < animControllers.Length; ++i)
		{
			AnimStageController c = animControllers[i];
			c.Setup(anim);
			c.OnSetState += OnAnimSetState;
		}

		// The new controller receives the state and critter that were current when it spawned.
		_currentController.State = _currentState;
		_currentController.Critter = _targetCritter;

	}
	void Cleanup()
	{
		// DeSpawn
		if (_currentController != null)
			Destroy(_currentController.gameObject);
		if (_currentCritter != null)
			Destroy(_currentCritter.gameObject);
		if (_currentOverrideController != null)
			Destroy(_currentOverrideController.gameObject);
		// Clearing the fields makes IsActive false, so a later Activate spawns fresh instances.
		_currentController = null;
		_currentCritter = null;
		_currentOverrideController = null;
	}
	public void SetState(VisualState newState)
	{
		// Setting the same state again does nothing, so no repeat notifications or respawns occur.
		if (_currentState != newState)
		{
			// Disable timer during some states as they are currently visiting
			if (newState == VisualState.Inactive)
			{
				StartCritterTeaseTimer();
				if (IsActive)
					Cleanup();
			}
			else
			{
				StopCritterTeaseTimer();
				if (!IsActive)
					Activate();
			}

			// update the state
			if (_currentController != null)
			{
				// The controller is updated before _currentState changes, and may be null if
				// spawning failed.
				_currentController.State = newState;
			}
			_currentState = newState;
			NotifyPropertyChanged(CURRENT_CRITTER_STATE_PROPERTY);
		}
	}
	public void OnAnimSetState(AnimStageController anim, FarmState oldState, FarmState newState)
	{
		// Disabled stage controllers are ignored even though they stay subscribed.
		if (!anim.isActiveAndEnabled)
		{
			return;
		}
		// If the habitat is still inactive, it's doing an enter state. It has entered.
		if (_currentState == VisualState.Enter && newState == null)
		{
			SetState(VisualState.Active);
		}
		// Ending an Exit or Tease stage both return to Inactive, which despawns the critter and
		// re-arms the tease timer.
		if (_currentState == VisualState.Exit && newState == null)
		{
			SetState(VisualState.Inactive);
		}
		if (_currentState == VisualState.Tease && newState == null)
		{
			SetState(VisualState.Inactive);
		}
	}

	public void OnHabitatStateChanged(CritterHabitat habitat, CritterHabitatState oldState, CritterHabitatState newState, bool fromBlobLoad)
	{
		NotifyPropertyChanged(CURRENT_HABITAT_STATE_PROPERTY);
		
		switch (newState)
		{
			case CritterHabitatState.Idle:
				// Idle right after Done, outside a blob load, plays the Exit visual; any other
				// Idle goes straight to Inactive.
				if (!fromBlobLoad && oldState == CritterHabitatState.Done)
				{
					// The critter went home, but is idle, its probably waiting at home waiting for more resources
					SetState(VisualState.Exit);
				}
				else
				{
					SetState(VisualState.Inactive);
				}
				break;
			case CritterHabitatState.Active:
				SetCritter(_parentHabitat.CurrentCritter);
				// On a blob load the Enter visual is skipped and the critter appears already
				// Active.
				if (fromBlobLoad)
				{
					SetState(VisualState.Active);
				}
				else
				{
					SetState(VisualState.Enter);
				}
				break;
			case CritterHabitatState.Done:
				SetCritter(_parentHabitat.CurrentCritter);
				SetState(VisualState.Done);
				break;
		}
		
		// Runs after the state switch, so it only changes the critter if the prefab still failed
		// to load.
		if (newState == CritterHabitatState.Active || newState == CritterHabitatState.Done)
		{
			if (_critterPrefab == null)
			{
				SVDebugLog.SplunkLog("CritterHabitatVisualController.OnHabitatStateChanged nextState=" + newState + " but _critterPrefab=null -- setting to tease critter", string.Empty, String.Empty);
				// setting to tease
				SetCritter(_parentHabitat.GetTeaseCritter());
			}
		}
	}

	public void OnHabitatFeedUsedChanged(CritterHabitat habitat, string oldFeedUsed, string newFeedUsed)
	{
		NotifyPropertyChanged(FEED_USED_PROPERTY);
	}

	public void OnHabitatHasEnoughResourcesChanged(CritterHabitat habitat, bool hasEnoughResources)
	{
		NotifyPropertyChanged(HAS_ENOUGH_RESOURCES_PROPERTY);
	}

	public void OnConstructionStarted(MultiStageConstructionSite construction)
	{
		// The CritterHabitat does not exist until the overall building completely builds.
		// Need to listen to the construction site complete event for this to get hooked up appropriately.
		if (_parentHabitat == null)
		{
			// The habitat is taken from the construction site's Building, and the null check keeps
			// listeners from being added twice.
			_parentHabitat = _constructionSite.Building.GetComponent<CritterHabitat>();
			SetupHabitatListeners();
		}
	}
}
