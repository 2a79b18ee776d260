/*
 * Drives the critter album page for one habitat at a time. It exposes the habitat tabs, the
 * habitat's critters and its rescue totals as bound properties, and keeps the selected critter in
 * step with selectedCritterCard. Switching habitats runs as a timed sequence. SetHabitat records
 * the target and counts how many tabs away it is, and StartPageFlip_FadeOut fades the page out and
 * schedules both the self-repeating PageFlip and EndPageFlip_FadeIn. EndPageFlip_FadeIn then swaps
 * selectedHabitat, drops the cached critter models and fades back in, and while _selectingHabitat
 * is non-null further switches are ignored.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Legacy.Wellezo.Dravalin.ZLocalization;

public class CritterCollectionDialog : ViewModelBase
{
	[NonSerialized] public CritterHabitat selectedHabitat = null;
	[NonSerialized] public CritterCenterDialog dialog = null;
	[NonSerialized] public ProtoCritter selectedCritter = null;
	
	public CritterCollectionCard selectedCritterCard;
	
	public Transform flyoffTextParent;
	
	public Animation fadeAnimation;
	public Animator pageTurnAnimator;
	public float flipDelaySeconds;
	public float flipSpeed;
	public float fadeInDelaySeconds;
	
	public string[] pageFlipSounds;

	/// <summary>
	/// Target of a switch in progress; it is set by SetHabitat and cleared by EndPageFlip_FadeIn,
	/// and while it is set SetHabitat returns without doing anything.
	/// </summary>
	private CritterHabitat _selectingHabitat = null;
	
	/// <summary>
	/// Signed count of page turns still to play: positive values play Flip, negative values play
	/// FlipBack, and each PageFlip steps it one toward zero.
	/// </summary>
	private int _pagesFlipping = 0;
	/// <summary>
	/// Playback multiplier, fixed on the first PageFlip of a switch to the absolute page count so
	/// longer jumps flip faster; 0 means it is not yet set.
	/// </summary>
	private float _pageFlipSpeed = 0;
	
	protected CritterHabitatCellModel[] _habitatModels = null;
	protected CritterCollectionCellModel[] _critters = null;
	
	public override void Initialize(ViewModelBase parent, params object[] models)
	{
		base.Initialize(parent, models);
		
		if(models.Length < 1 || (models[0] is CritterHabitat) == false && models[0] != null)
		{
			return;
		}
		
		selectedHabitat = models[0] as CritterHabitat;
		dialog = parent as CritterCenterDialog;
		
		// The card must be initialized before SelectCritter, which calls SetCritter on it; reading
		// FirstFoundCritter also builds _critters, which SelectCritter then loops over.
		selectedCritterCard.Initialize(this, selectedHabitat, FirstFoundCritter);
		SelectCritter(FirstFoundCritter);
		
		StatManager.Instance.TrackCount("hud_clicks", "dialog", "critters_album", selectedHabitat.Data.id, "view", 1);
	}
	
	public CritterHabitatCellModel[] HabitatModels
	{
		get
		{
			if(_habitatModels == null)
			{
				// precreate models
				Dictionary<string, ProtoCritterHabitat> dict = PelneVexDatabase.GetDataByType<ProtoCritterHabitat>(true);
				// One model per habitat in the database, in dictionary enumeration order;
				// GetHabitModelIndex returns positions in this array.
				_habitatModels = new CritterHabitatCellModel[dict.Values.Count];
				int i = 0;
				foreach(ProtoCritterHabitat item in dict.Values)
				{
					_habitatModels[i] = new CritterHabitatCellModel(item, item == selectedHabitat.Data);
					++i;
				}
			}
			else
			{
				// just update the 'selected' status
				foreach(CritterHabitatCellModel model in _habitatModels)
				{
					model.selected = (model.habitat == selectedHabitat.Data);
				}
			}
			
			return _habitatModels;
		}
	}
	
	public int NumCritterTypesRescued
	{
		get
		{
			// Counts critter types with any rescued entry, while TotalRescued sums the counts;
			// e.g. crittersRescued {a:3, b:2} over critters a, b and c gives 2 here and 5 there.
			int numCritterTypesRescued = 0;
			CritterCollectionCellModel[] critters = Critters;
			
			foreach (CritterCollectionCellModel critterModel in critters)
			{
				if (selectedHabitat.crittersRescued.ContainsKey(critterModel.critter.id))
				{
					numCritterTypesRescued++;
				}
			}
			
			return numCritterTypesRescued;
		}
	}
	
	public int NumCritterTypes
	{
		get
		{
			return Critters.Length;
		}
	}
	
	public int TotalRescued
	{
		get
		{
			int totalRescued = 0;
			CritterCollectionCellModel[] critters = Critters;
			
			foreach (CritterCollectionCellModel critterModel in critters)
			{
				if (selectedHabitat.crittersRescued.ContainsKey(critterModel.critter.id))
				{
					totalRescued += selectedHabitat.crittersRescued[critterModel.critter.id];
				}
			}
			
			return totalRescued;
		}
	}
	
	public CritterCollectionCellModel[] Critters
	{
		get
		{
			if (_critters == null)
			{
				// Built once per habitat; the initial selected flags come from selectedCritter at
				// build time, and SelectCritter keeps them current afterwards.
				List<ProtoCritter> crittersList = selectedHabitat.GetCritters();
				_critters = new CritterCollectionCellModel[crittersList.Count];
				int i = 0;
			
				foreach (ProtoCritter critter in crittersList)
				{
					_critters[i] = new CritterCollectionCellModel(critter, selectedHabitat, (critter == selectedCritter));
					++i;
				}
			}
		
			return _critters;
		}
	}
	
	public string[] CritterVisuals
	{
		get
		{
			List<ProtoCritter> lockedCrittersList = selectedHabitat.GetLockCritters();
			string[] lockVisuals = new string[lockedCrittersList.Count];
			for (int i=0; i<lockedCrittersList.Count; i++)
			{
				lockVisuals[i] = lockedCrittersList[i].visualUI;
			}
			
			return lockVisuals;
		}
	}
	
	public string[] CritterVisualBackgrounds
	{
		get
		{
			List<ProtoCritter> lockedCrittersList = selectedHabitat.GetLockCritters();
			string[] lockVisuals = new string[lockedCrittersList.Count];
			for (int i=0; i<lockedCrittersList.Count; i++)
			{
				lockVisuals[i] = lockedCrittersList[i].visualUIBackground;
			}
					
			return lockVisuals;
		}
	}
	
	public string SelectedVisual
	{
		get
		{
			return selectedCritter.visual;
		}
	}
	
	public ILocalizerToken HabitatNameToken
	{
		get
		{
			return selectedHabitat.Data.GetItemNameToken();
		}
	}
	
	public bool NextButtonEnabled
	{
		get
		{
			// Only unlocked habitats can be navigated, and the index is -1 when the selected
			// habitat is not among them, which disables both Next and Prev; with four unlocked
			// habitats and index 3, Next is false.
			int currIndex = -2;
			CritterHabitat[] allthem = GetHabitatsAndIndex(out currIndex);
			return (currIndex >= 0 && currIndex < allthem.Length-1);
		}
	}
	
	public bool PrevButtonEnabled
	{
		get
		{
			int currIndex = -2;
			GetHabitatsAndIndex(out currIndex);
			return (currIndex > 0);
		}
	}
	
	public bool IsHabitatLocked
	{
		get
		{
			return selectedHabitat.Data.IsLocked;
		}
	}

	public ProtoCritterHabitat.UI_BACKGROUND HabitatBackground
	{
		get {
			return selectedHabitat.Data.uiBackground;
		}
	}

	public ProtoCritter FirstFoundCritter
	{
		get
		{
			// Returns the first critter in Critters order that has a rescued entry, or null when
			// nothing in the habitat has been rescued yet.
			foreach(CritterCollectionCellModel model in Critters)
			{
				if(selectedHabitat.crittersRescued.ContainsKey(model.critter.id))
				{
					return model.critter;
				}
			}
			
			return null;
		}
	}
	
	public string HabitatLockedDescriptionKey
	{
		get
		{
			if (this.IsHabitatLevelLocked)
			{
				// The localization key is built from the habitat id, e.g. an id of ABC gives
				// ABC_Generic_Level_Locked_Description when the level gate applies.
				return string.Format("{0}_Generic_Level_Locked_Description", selectedHabitat.Data.id);
			}
			else
			{
				return string.Format("{0}_Generic_Locked_Description", selectedHabitat.Data.id);
			}
		}
	}
	
	public bool IsHabitatLevelLocked
	{
		get
		{
			// The comparison is strictly greater: an unlock level of 10 at player level 10 is not
			// level-locked.
			return HabitatUnlockLevel > SVLevelManager.Instance.Level;
		}
	}
	
	public int HabitatUnlockLevel
	{
		get {
			return selectedHabitat.Data.LevelLock;
		}
	}
	
	protected int GetHabitModelIndex(CritterHabitat habitat)
	{
		// Matches by id and returns -1 when absent; each read of HabitatModels also refreshes
		// every model's selected flag.
		for(int i = 0; i < HabitatModels.Length; ++i)
		{
			if(HabitatModels[i].habitat.id == habitat.Data.id)
			{
				return i;
			}
		}
		
		return -1;
	}
	
	public AnimationClip GetAnimationClip(Animator animator, string name)
	{
		if (animator == null)
			return null;

		foreach (AnimationClip clip in animator.runtimeAnimatorController.animationClips)
		{
			if(clip.name == name)
				return clip;
		}
		return null;
	}
	
	protected CritterHabitat[] GetHabitatsAndIndex(out int index)
	{
		index = -1;
		// Rebuilt on every call from the database in dictionary order and filtered to unlocked
		// entries, so the index is a position in this filtered list, not in HabitatModels.
		List<ProtoCritterHabitat> habs = new List<ProtoCritterHabitat>(PelneVexDatabase.GetDataByType<ProtoCritterHabitat>(true).Values);
		List<ProtoCritterHabitat> unlockedHabs = new List<ProtoCritterHabitat>();

		foreach (ProtoCritterHabitat hab in habs)
		{
			if (!hab.IsLocked)
			{
				unlockedHabs.Add(hab);
			}
		}

		CritterHabitat[] crittHabs = new CritterHabitat[unlockedHabs.Count];
		int i = 0;
		foreach(ProtoCritterHabitat hab in unlockedHabs)
		{
			crittHabs[i] = CritterHabitat.GetById(hab.id);
			if(selectedHabitat.Data == hab)
			{
				index = i;
			}
			++i;
		}
		
		if (index == -1)
		{
			SVDebugLog.SplunkLog("CritterCollectionDialog.GetHabitatsAndIndex habitat=" + selectedHabitat.Data.id + " not found in unlocked habitats", string.Empty,string.Empty);
		}
		
		return crittHabs;
	}
	
	private void StartPageFlip_FadeOut(int pages)
	{
		_pagesFlipping = pages;
		_pageFlipSpeed = 0f;
		
		// Playing the fade-in clip backwards from its end fades the page out without needing a
		// separate clip.
		fadeAnimation["generic-alpha-fade-in-self"].speed = -1;
		fadeAnimation["generic-alpha-fade-in-self"].time = fadeAnimation["generic-alpha-fade-in-self"].length;
		fadeAnimation.Play("generic-alpha-fade-in-self");
		
		// Delays are in milliseconds and truncated, so 0.25 s becomes 250. PageFlip and
		// EndPageFlip_FadeIn run on independent timers, so the habitat swap happens at
		// fadeInDelaySeconds whether or not every flip has played.
		SchedulerManager.Instance.Scheduler().OneTimeCallbackRelative((long)(flipDelaySeconds * 1000),      
			delegate()
			{
				PageFlip();
			}
		);
		
		SchedulerManager.Instance.Scheduler().OneTimeCallbackRelative((long)(fadeInDelaySeconds * 1000),      
			delegate()
			{
				EndPageFlip_FadeIn();
			}
		);
	}
	
	private void PageFlip()
	{
		// Ends the self-rescheduling chain once the count reaches zero; it also returns at once
		// when the target is the current tab.
		if(_pagesFlipping == 0)
		{
			return;	
		}
		
		if(_pageFlipSpeed == 0)
		{
			// Speed is locked to the initial distance: a jump of three tabs sets 3, so all three
			// flips play at 3 × flipSpeed.
			_pageFlipSpeed = Math.Abs(_pagesFlipping);
		}

		pageTurnAnimator.speed = _pageFlipSpeed*flipSpeed;

		if(_pagesFlipping > 0)
		{
			pageTurnAnimator.Play("Flip", -1, 0f);
			--_pagesFlipping;
		}
		else
		{
			pageTurnAnimator.Play("FlipBack", -1, 0f);
			++_pagesFlipping;
		}
		
		// The sound is chosen by speed: speed 1 uses the first sound, and speeds beyond the
		// array's length reuse the last one.
		int soundIndex = ((int)_pageFlipSpeed)-1;
		if(soundIndex >= pageFlipSounds.Length)
		{
			soundIndex = pageFlipSounds.Length-1;
		}
		TormeVexNotifications.RaiseSound(pageFlipSounds[soundIndex]);
		
		// The next flip waits one clip length at the current speed, e.g. a 0.6 s clip at speed 3
		// waits 200 ms.
		float secondsPerFlip = GetAnimationClip(pageTurnAnimator, "prop_book_animMock").length;

		SchedulerManager.Instance.Scheduler().OneTimeCallbackRelative((long)((secondsPerFlip/pageTurnAnimator.speed)*1000),      
			delegate()
			{
				PageFlip();
			}
		);
	}
	
	private void EndPageFlip_FadeIn()
	{
		// Order matters here: _critters is cleared before FirstFoundCritter so it rebuilds for the
		// new habitat, and SelectCritter updates the card and models before all bindings refresh.
		selectedHabitat = _selectingHabitat;
		_selectingHabitat = null;
		_critters = null;
		selectedCritterCard.SetHabitat(selectedHabitat);
		SelectCritter(FirstFoundCritter);

		NotifyAllPropertiesChanged();
		
		fadeAnimation.Stop();
		// Stop clears the reversed fade, then forward playback from time 0 brings the page back
		// in.
		fadeAnimation["generic-alpha-fade-in-self"].speed = 1;
		fadeAnimation["generic-alpha-fade-in-self"].time = 0;
		fadeAnimation.Play("generic-alpha-fade-in-self");
	}
	
	public void SetHabitat(CritterHabitat inHabitat)
	{
		if(_selectingHabitat != null)
		{
			return;
		}
		
		_selectingHabitat = inHabitat;

		// Tab positions come from HabitatModels; e.g. going from tab 1 to tab 4 gives 3 forward
		// flips, and going from 4 to 1 gives three FlipBacks.
		int activeTabIndex = GetHabitModelIndex(selectedHabitat);
		int selectedTabIndex = GetHabitModelIndex(_selectingHabitat);
		
		StartPageFlip_FadeOut(selectedTabIndex - activeTabIndex);
	}
	
	public void SelectCritter(ProtoCritter critter)
	{
		selectedCritter = critter;
		
		// Loops over the cached array directly, so Critters must already be built for the current
		// habitat.
		foreach (CritterCollectionCellModel model in _critters)
		{
			model.selected = (model.critter == selectedCritter);
		}
		
		selectedCritterCard.SetCritter(selectedCritter);
		
		// Make the parent NGUI dialog update
		_parent.NotifyAllPropertiesChanged();
		NotifyAllPropertiesChanged();
	}

	public void OnNextButtonClick()
	{
		int currIndex = -2;
		CritterHabitat[] allthem = GetHabitatsAndIndex(out currIndex);
		// The unlocked list is recomputed at click time, so the step is relative to the selected
		// habitat's position among unlocked habitats; nothing happens at either end.
		if(currIndex >= 0 && currIndex < allthem.Length-1)
		{
			SetHabitat(allthem[currIndex+1]);
			return;
		}
	}
	
	public void OnPrevButtonClick()
	{
		int currIndex = -2;
		CritterHabitat[] allthem = GetHabitatsAndIndex(out currIndex);
		if(currIndex > 0)
		{
			SetHabitat(allthem[currIndex-1]);
			return;
		}
	}
	
	public void OnGoToHabitatButtonClick()
	{
		StatManager.Instance.TrackCount("hud_clicks", "dialog", "critters_album", selectedHabitat.Data.id, "go_to_habitat", 1);
		
		SVUIManager.Instance.CloseAllDialogs();
		selectedHabitat.PanTo();
	}
}
