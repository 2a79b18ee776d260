/*
 * Shows a single HUD button when a ruin has a reward ready to collect or a critter habitat has
 * finished, and pans the camera to that target when the button is clicked. Many game events, the
 * UI freeze flag and a two-second timer in Update all lead to UpdateState. UpdateState picks the
 * best ruin and habitat, toggles and tweens the button, and stores the picks that the click
 * handler later reads. Subscriptions made in Awake are removed in OnDestroy.
 */
using UnityEngine;
using System.Collections.Generic;

public class HudPOIButton : MonoBehaviour {

	/// <summary>
	/// Starts hidden in Awake. UpdateState scales it in and out through ShowButton, and its Clicked
	/// event drives the camera pan.
	/// </summary>
	public SVButtonCallDelegate ActiveButton;
	public SVButtonCallDelegate InactiveButton;

	/// <summary>
	/// Picks stored by the last UpdateState; the click handler prefers the ruin over the habitat
	/// when both are set.
	/// </summary>
	private RuinBehavior _currentPOI;
	private CritterHabitat _currentHabitat;
	/// <summary>
	/// Mirrors the last UIFrozen notification; while true, UpdateState finds no targets, so the
	/// button hides.
	/// </summary>
	private bool _uiFrozen = false;
	private GameObject _arrowObject = null;
	private float _arrowDuration;
	private float _arrowElapsed;


	public GameObject questMark;
	public GameObject heartCritter;
	void Awake()
	{
		// Both buttons begin hidden, so the first UpdateState that finds something ready scales
		// the active one in from near zero.
		ActiveButton.gameObject.SetActive(false);
		InactiveButton.gameObject.SetActive(false);
		SVEntityChunkManager.LoadAddedEntitiesComplete += LoadAddedEntitiesCompleteCallback;
		SVGameNotifications.AdventureEvent += AdventureEventCallback;
		FarmSceneProgressBar.FarmSceneReady += AdventureReadyCallback;
		RuinBehavior.AdventureUnlock += AdventureUnlockCallback;
		TormeVexNotifications.FTUEComplete += FTUECompleteCallback;
		ActiveButton.Clicked += ActiveButtonCallback;
		TormeVexNotifications.UIFrozen += UIFrozenCallback;
		HUDWidgetPriorityHandler.HudWidgetDisabled += HudWidgetDisabledCallback;
		CritterHabitat.Done += OnCritterHabitatDone;
	}

	private void LoadAddedEntitiesCompleteCallback()
	{
		UpdateState();
	}

	private void OnDestroy()
	{
		SVEntityChunkManager.LoadAddedEntitiesComplete -= LoadAddedEntitiesCompleteCallback;
		SVGameNotifications.AdventureEvent -= AdventureEventCallback;
		FarmSceneProgressBar.FarmSceneReady -= AdventureReadyCallback;
		RuinBehavior.AdventureUnlock -= AdventureUnlockCallback;
		TormeVexNotifications.FTUEComplete -= FTUECompleteCallback;
		ActiveButton.Clicked -= ActiveButtonCallback;
		TormeVexNotifications.UIFrozen -= UIFrozenCallback;
		HUDWidgetPriorityHandler.HudWidgetDisabled -= HudWidgetDisabledCallback;
		CritterHabitat.Done -= OnCritterHabitatDone;
	}

	private void AdventureEventCallback(string itemId, string eventId, List<string> heroes, Dictionary<string, int> rewards, string soundID)
	{
		UpdateState();
	}

	private void AdventureReadyCallback(string ruinId)
	{
		UpdateState();
	}

	private void AdventureUnlockCallback(string adventureId)
	{
		UpdateState();
	}

	private void FTUECompleteCallback(string id)
	{
		UpdateState();
	}

	private void ActiveButtonCallback(SVButtonCallDelegate dispatchingComponent)
	{
		StatManager.Instance.TrackCount(
				"hud_clicks",
				"poi_button",
				"_",
				"reward",
				"_",
				"view",
				1);

		// The ruin wins when both are stored; with neither set, the click only records the stat.
		if (_currentPOI != null)
			PanToPOI(_currentPOI);
		else if (_currentHabitat != null)
			PanToHabitat(_currentHabitat);
	}

	private void HudWidgetDisabledCallback()
	{
		UpdateState();
	}

	private void OnCritterHabitatDone(CritterHabitat habitat, string critter)
	{
		UpdateState();
	}
	
	public void UpdateState()
	{
		// Without a level manager, UpdateState returns early and the button and stored picks keep
		// their previous state.
		if (SVLevelManager.Instance == null)
			return;

		RuinBehavior ready = null;
		CritterHabitat habitatReady = null;

		// Don't show if we're on FTUE...
		if (!_uiFrozen && !FTUEManager.IsFTUEActive()) 
		{
			ready = AnyPOIReady();
			habitatReady = AnyHabitatReady();
		}

		bool buttonActive = ready != null || habitatReady != null; // Whether at least one of the buttons is visible
		bool changed = false;

		// The third argument picks the icon: the quest mark when a ruin is ready, otherwise the
		// critter heart.
		changed |= ShowButton(ActiveButton, buttonActive, ready != null);

		// Store references to them so we can pan to them later.
		_currentPOI = ready;
		_currentHabitat = habitatReady;
	}

	// Returns true if we actually changed anything
	private bool ShowButton(SVButtonCallDelegate button, bool show, bool poi)
	{
		if (button == null)
			return false;
					
		// Icons are switched on every call, even when visibility does not change.
		questMark.SetActive(poi);
		heartCritter.SetActive(!poi);

		bool changed = false;
		// Only a change in visibility starts a tween, so the periodic refresh does not replay the
		// animation.
		if (button.gameObject.activeSelf != show)
		{
			changed = true;
			if (show)
			{
				button.gameObject.SetActive(true);
				button.transform.localPosition = Vector3.zero;
				button.transform.localScale = Vector3.one * 0.01f;
				ZTween.ScaleTo(button.gameObject, Vector3.one, 0.5f, ZTween.Ease.Linear);
			}
			else
			{
				button.transform.localPosition = Vector3.zero;
				// The object stays active while it shrinks over 0.5 seconds and is deactivated in
				// the tween's completion callback.
				ZTween.ScaleTo(button.gameObject, Vector3.one * 0.01f, 0.5f, ZTween.Ease.Linear, 0,
				 (object data) => 
						{
							button.gameObject.SetActive(false);
						});
			}
		}
		
		// Enable/disable it's collider.  Ensures you can interact with the button when you are panning and this is active.
		Collider collider = button.gameObject.GetComponent<Collider>();
		// Turned off at once on hide, so the shrinking button can't be clicked during its tween.
		if (collider != null)
			collider.enabled = show;
		
		return changed;
	}

	// Returns a POI that is ready.  
	private RuinBehavior AnyPOIReady()
	{
		RuinBehavior ready = null;
		
		HeroManager heroManager = HeroManager.Instance;
		Dictionary<string, ProtoRuin> ruins = PelneVexDatabase.GetDataByType<ProtoRuin>();
		foreach (string id in ruins.Keys)
		{
			RuinBehavior ruin = heroManager.GetRuin(id);
			// Ruins whose intro hasn't been seen are skipped even if their reward is ready.
			if (ruin == null || !ruin.IntroSeen)
				continue;
				
			if(ruin.ReadyToCollect())
			{
				// Keeps the ruin with the largest reward XP, and on a tie the earlier key in the
				// data dictionary stays. Example: ready ruins worth 50 and 80 XP pick the 80 one.
				if(ready == null || ruin.GetRewardXP() > ready.GetRewardXP())
					ready = ruin;
			}
		}
	
		return ready;
	}

	// Returns a habitat that is ready.  
	private CritterHabitat AnyHabitatReady()
	{
		CritterHabitat ready = null;

		List<CritterHabitat> list = CritterHabitat.GetAll();
		if (list != null)
		{
			foreach (CritterHabitat habitat in list)
			{
				if (habitat.CurrentState == CritterHabitatState.Done)
				{
					if (ready == null)
						ready = habitat;
					else
					{
						// Keeps the finished habitat with the highest LevelLock; ties keep the
						// first one in GetAll order.
						if (ready.Data.LevelLock < habitat.Data.LevelLock) 
							ready = habitat;
					}
				}
			}
		}

		return ready;
	}
	
	private void PanToHabitat(CritterHabitat habitat)
	{
		if (habitat != null)
		{
			// Closes any open pick window before the camera moves.
			PickWindowManager.Instance.ShutdownPickWindow();
			
			// Tweened camera focus on the entity we clicked.
			SVRtsCameraController scc = Camera.main.GetComponent<SVRtsCameraController>();
			if (scc != null)
				scc.FocusAtLocation(habitat.transform.position, 0, 1, true);			
		}
	}

	private void PanToPOI(RuinBehavior poi)
	{
		if(poi != null)
		{
			PickWindowManager.Instance.ShutdownPickWindow();
			
			// Tweened camera focus on the entity we clicked.
			SVRtsCameraController scc = Camera.main.GetComponent<SVRtsCameraController>();
			if (scc != null)
				scc.FocusAtLocation(poi.transform.position, 0, 1, true);
		}
	}

	private void UIFrozenCallback(bool frozen)
	{
		// Freeze state is stored before UpdateState so the refresh already hides the button while
		// frozen.
		_uiFrozen = frozen;
		UpdateState();
		if(frozen && _arrowObject != null)
		{
			BouncyArrow.DetachArrow(_arrowObject);
			_arrowObject = null;
		}
	}

	private float _timeElapsed = 0;

	void Update()
	{
		if(_arrowObject != null)
		{
			_arrowElapsed += Time.deltaTime;
			if(_arrowElapsed > _arrowDuration)
			{
				BouncyArrow.DetachArrow(_arrowObject);
				_arrowObject = null;
			}				
		}

		// Poor man's Looping Cool Down, updating every 2 seconds
		_timeElapsed += Time.deltaTime;
		// Re-checks every two seconds, which catches ready states that none of the subscribed
		// events report.
		if (_timeElapsed > 2.0)
		{
			_timeElapsed = 0;
			UpdateState();
		}
	}
}
