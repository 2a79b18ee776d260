/*
 * Scripted game actions, each built from a PelneVexAction record whose string params (param1 to
 * param6) the constructor copies or parses into fields, then driven through Start, Update and
 * ForceComplete. An action reports that it is finished by setting _isComplete. Many set it at once
 * in Start. Others wait for a dialog to close, a slideshow callback, an animation to finish, an
 * expression to turn true or a named object to appear. Many ForceComplete overrides check
 * _hasStarted and repeat the world change only when Start never ran, so a skipped action still
 * leaves the same state without applying it twice. Several actions subscribe to static events, and
 * some remove that subscription in their handler or in ForceComplete.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

[Preserve(AllMembers = true)]
public class SetGenericCrop : PelneVexActionController
{
	/// <summary>
	/// Name of the scene object whose GenericCropStage component is changed, read from param1.
	/// </summary>
	public string objectName;
	/// <summary>
	/// Id of the ProtoCrop record to look up in PelneVexDatabase, read from param2.
	/// </summary>
	public string cropId;
	public int stageIndex;
	
	public SetGenericCrop(PelneVexAction data) : base(data)
	{
		this.objectName = data.param1;
		this.cropId = data.param2;
	}
	public override void Start()
	{
		// On failure the error is logged and _isComplete stays false.
		if (SetStage())
		{
			_isComplete = true;
		}
		else
		{
			GameProtoActions.LogError("can't set stage");
		}
	}
	bool SetStage()
	{
		GameObject obj = GameActionUtils.FindObjectByName(objectName);
		if (obj == null)
			return false;
		GenericCropStage stage = obj.GetComponent<GenericCropStage>();
		if (stage == null)
			return false;
		
		// If no ProtoCrop has this id, the stage is left as it is but SetStage still returns true,
		// so the action completes.
		ProtoCrop fertilizer = PelneVexDatabase.GetDataByTypeAndId<ProtoCrop>(cropId);
		if (fertilizer != null)
		{
			// The crop is assigned before CompleteMill is called on the same component.
			stage.SetProtoCrop(fertilizer, true);
			stage.CompleteMill();
		}
		
		return true;
	}
	public override void ForceComplete()
	{
		base.ForceComplete();
		// Start already ran SetStage when _hasStarted is true, so it is only run here for an
		// action skipped before starting.
		if (!_hasStarted)
		{
			SetStage();
		}
	}
}


[Preserve(AllMembers = true)]
public class SetMillStage : PelneVexActionController
{
	public string millName;
	public int stageIndex;
	public SetMillStage(PelneVexAction data) : base(data)
	{
		this.millName = data.param1;
		// GetInt parses param2; the only value given special meaning below is 2.
		this.stageIndex = GetInt(data.param2);
	}
	public override void Start()
	{
		if (SetStage())
		{
			_isComplete = true;
		}
		else
		{
			GameProtoActions.LogError("GameProtoActions->SetMillStage failed - can't set item or stage");
		}
	}
	bool SetStage()
	{
		GameObject obj = GameActionUtils.FindObjectByName(millName);
		if (obj == null)
		{
			GameProtoActions.LogError("GameProtoActions->SetMillStage: " + millName + " was not found");
			return false;
		}
		MillStage stage = obj.GetComponent<MillStage>();
		if (stage == null)
			return false;
		
		// Stage 2 completes the mill outright; any other value, such as 0 or 1, instead simulates
		// an interaction using the fixed item id "Water_01".
		if (stageIndex == 2)
		{
			stage.CompleteMill();
		}
		else
		{
			stage.OnInteract("Water_01");
		}
		
		return true;
	}
	public override void ForceComplete()
	{
		base.ForceComplete();
		if (!_hasStarted)
		{
			SetStage();
		}
	}
}

[Preserve(AllMembers = true)]
public class SetRemovableObstacleHarvestable : PelneVexActionController
{
	public string obstacleName;
	
	public SetRemovableObstacleHarvestable(PelneVexAction data) : base(data)
	{
		this.obstacleName = data.param1;
	}
	public override void Start()
	{
		if (SetStage())
		{
			_isComplete = true;
		}
		else
		{
			GameProtoActions.LogError("GameProtoActions->SetRemovableObstacleHarvestable failed - can't set item or stage");
		}
	}
	bool SetStage()
	{
		GameObject obj = GameActionUtils.FindObjectByName(obstacleName);
		if (obj == null)
		{
			GameProtoActions.LogError("GameProtoActions->SetRemovableObstacleHarvestable: " + obstacleName + " was not found");
			return false;
		}
		RemovableObstacle stage = obj.GetComponent<RemovableObstacle>();
		if (stage == null)
			return false;
		
		// ForceCompleted is called on the found RemovableObstacle; a missing component makes
		// SetStage return false, which leaves the action incomplete.
		stage.ForceCompleted();
		
		return true;
	}
	public override void ForceComplete()
	{
		base.ForceComplete();
		if (!_hasStarted)
		{
			// Runs only when Start never ran, so the obstacle is not forced twice.
			SetStage();
		}
	}
}

[Preserve(AllMembers = true)]
public class DestroyGameObjectsByName : PelneVexActionController
{
	public string obstacleName;
	
	public DestroyGameObjectsByName(PelneVexAction data) : base(data)
	{
		this.obstacleName = data.param1;
	}
	public override void Start()
	{
		if (DestroyObstacle())
		{
			_isComplete = true;
		}
		else
		{
			GameProtoActions.LogError("GameProtoActions->DestroyGameObjectsByName failed");
		}
	}
	bool DestroyObstacle()
	{
		GameObject[] list;
		
		// FindObjectsOfType returns only active objects, so inactive objects with a matching name
		// are not destroyed.
		list = UnityEngine.Object.FindObjectsOfType<GameObject>();
		
		// Matches are gathered first and destroyed afterwards, keeping the scan separate from the
		// destruction.
		List<GameObject> toDestroy = new List<GameObject>();
		
		foreach (GameObject go in list)
		{
			// The comparison is exact and case-sensitive, so for example "Rock" does not match
			// "rock" or "Rock (1)".
			if (go.name.Equals(obstacleName))
			{
				toDestroy.Add(go);
			}
		}
		
		for(int i = 0; i < toDestroy.Count; i++)
		{
			UnityEngine.Object.Destroy(toDestroy[i]);
		}
		
		// Returns true even when no object matched, so the action completes whether or not
		// anything was destroyed.
		return true;
	}
	public override void ForceComplete()
	{
		base.ForceComplete();
		if(!_hasStarted)
		{
			DestroyObstacle();
		}
	}
}

[Preserve(AllMembers = true)]
public class InstantiateGameObject : PelneVexActionController
{
	public string _gameObjectPath;
	
	public InstantiateGameObject(PelneVexAction data) : base(data)
	{
		this._gameObjectPath = data.param1;
	}
	public override void Start()
	{
		// Completion is set before loading, so a path that fails to load simply returns with the
		// action already complete.
		_isComplete = true;
		
		GameObject _object = SVAssetManager.Load<GameObject>(_gameObjectPath);
		if (_object == null)
			return;
		
		// The loaded asset is instantiated with no parent, at the position stored in the asset.
		UnityEngine.Object.Instantiate(_object);
	}
}

[Preserve(AllMembers = true)]
public class PlaySlideshow : PelneVexActionController
{
	public string[] _gameObjectPaths;

	public PlaySlideshow(PelneVexAction data)
		: base(data)
	{
		// An empty param1 marks the action complete from the constructor and leaves
		// _gameObjectPaths unset.
		if (string.IsNullOrEmpty(data.param1))
		{
			_isComplete = true;
			return;
		}

		// param1 is a comma-separated list; "a, b" becomes the trimmed paths "a" and "b".
		var paths = data.param1.Split(',');
		_gameObjectPaths = new string[paths.Length];
		for (var i = 0; i < paths.Length; ++i)
		{
			_gameObjectPaths[i] = paths[i].Trim();
		}
	}

	public override void Start()
	{
		// The loaded objects are used only to check that every path exists; the slideshow itself
		// receives the paths.
		var objects = new GameObject[_gameObjectPaths.Length];
		for (int i = 0; i < _gameObjectPaths.Length; ++i)
		{
			objects[i] = SVAssetManager.Load<GameObject>(_gameObjectPaths[i]);
			if (objects[i] == null)
			{
				// If any one path fails to load, no slideshow plays and the action completes at
				// once.
				_isComplete = true;
				return;
			}
		}
		
		// The action completes only when the UI manager invokes this callback at the end of the
		// slideshow.
		SVUIManager.Instance.PlaySlideshow(_gameObjectPaths, () =>
		{
			_isComplete = true;
		});
	}
}

[Preserve(AllMembers = true)]
public class SetHabitatState : PelneVexActionController
{
	public string habitatId;
	public CritterHabitatState habitatState;
	public string feedId;
	public string critterId;

	public SetHabitatState(PelneVexAction data) : base(data)
	{
		this.habitatId = data.param1;
		// Enum.Parse is case-sensitive and throws if param2 is not a CritterHabitatState name, so
		// a bad value fails while the action is being built.
		this.habitatState = (CritterHabitatState)Enum.Parse(typeof(CritterHabitatState), data.param2);
		this.feedId = data.param3;
		this.critterId = data.param4;
	}

	public override void Start()
	{
		if (SetState())
		{
			_isComplete = true;
		}
		else
		{
			GameProtoActions.LogError("GameProtoActions->SetHabitatState failed");
		}
	}

	bool SetState()
	{
		var habitat = CritterHabitat.GetById(habitatId);
		if (habitat == null)
		{
			GameProtoActions.LogError("GameProtoActions->SetHabitatState: " + habitatId + " was not found");
			return false;
		}

		// forcing state seems to have issues and the habitats expect the regular order to be followed for state transition
		switch (habitat.CurrentState)
		{
			case CritterHabitatState.Idle:
				if (habitatState == CritterHabitatState.Active || habitatState == CritterHabitatState.Done)
				{
					var id = feedId;
					if (string.IsNullOrEmpty(id))
					{
						// When param3 gives no feed, the first key of the habitat's feeds
						// dictionary is used.
						id = habitat.Data.feeds.Keys.First<string>(); // just pick the first available
					}
					// forcedNextCritter is set only around StartHabitat and cleared right after,
					// so the forced critter from param4 applies to this start alone.
					habitat.forcedNextCritter = critterId;
					habitat.StartHabitat(id);
					habitat.forcedNextCritter = null;
				}

				if (habitatState == CritterHabitatState.Done)
				{
					habitat.CompleteHabitat();
				}
				break;
			case CritterHabitatState.Active:
				if (habitatState == CritterHabitatState.Done || habitatState == CritterHabitatState.Idle)
				{
					// Reaching Idle from Active needs both calls in this order: CompleteHabitat
					// first, then Complete.
					habitat.CompleteHabitat();
				}

				if (habitatState == CritterHabitatState.Idle)
				{
					habitat.Complete();
				}
				break;
			case CritterHabitatState.Done:
				if (habitatState == CritterHabitatState.Idle || habitatState == CritterHabitatState.Active)
				{
					// Done must go through Complete before StartHabitat when the target is Active.
					habitat.Complete();
				}

				if (habitatState == CritterHabitatState.Active)
				{
					var id = feedId;
					if (string.IsNullOrEmpty(id))
					{
						id = habitat.Data.feeds.Keys.First<string>(); // just pick the first available
					}
					habitat.forcedNextCritter = critterId;
					habitat.StartHabitat(id);
					habitat.forcedNextCritter = null;
				}
				break;
		}


		// Returns true whenever the habitat exists, including when no transition was needed.
		return true;
	}

	public override void ForceComplete()
	{
		base.ForceComplete();
		if (!_hasStarted)
		{
			SetState();
		}
	}
}

[Preserve(AllMembers = true)]
public class OverrideMillWaitTimeAction : PelneVexActionController
{
	public string gameObjectName;
	public int newWaitTimeSeconds;
	public OverrideMillWaitTimeAction(PelneVexAction data) : base(data)
	{
		this.gameObjectName = data.param1;
		// Seconds written to WaitTimeOverride on the first matching wait stage.
		this.newWaitTimeSeconds = GetInt(data.param2);
	}
	public override void Start()
	{
		// Completes at once but stays subscribed; each handler removes itself after its first
		// matching event of that kind.
		MillStage.ObjectWaitStarted += ObjectWaitStartedHandler;
		ObjectWaitStage.ObjectWaitStarted += ObjectWaitStartedHandler;
		_isComplete = true;
	}
	public override void ForceComplete()
	{
		base.ForceComplete();

		// Removing a handler that is no longer subscribed has no effect, so this is fine after
		// either handler has already removed itself.
		MillStage.ObjectWaitStarted -= ObjectWaitStartedHandler;
		ObjectWaitStage.ObjectWaitStarted -= ObjectWaitStartedHandler;
	}
	/// <summary>
	/// Unsubscribes on the first MillStage wait within the named object, so only that first
	/// matching wait is overridden.
	/// </summary>
	void ObjectWaitStartedHandler(MillStage stage, string itemId)
	{
		var parent = GameActionUtils.FindObjectByName(gameObjectName);
		// Transform.IsChildOf also returns true when the stage sits on the named object itself,
		// not only on its descendants.
		if (parent != null && stage.transform.IsChildOf(parent.transform))
		{
			stage.WaitTimeOverride = newWaitTimeSeconds;
		}
		
		// unsubscribe from MillStage to ensure we only do this once
		if (parent != null && stage.transform.IsChildOf(parent.transform))
			MillStage.ObjectWaitStarted -= ObjectWaitStartedHandler;
	}
	/// <summary>
	/// Overload for ObjectWaitStage events; the event's delegate type selects which of the two
	/// handlers is subscribed.
	/// </summary>
	void ObjectWaitStartedHandler(ObjectWaitStage stage, string itemId)
	{
		// The named object is searched for again on every event, so an object created after Start
		// still matches.
		var parent = GameActionUtils.FindObjectByName(gameObjectName);
		if (parent != null && stage.transform.IsChildOf(parent.transform))
		{
			stage.WaitTimeOverride = newWaitTimeSeconds;
		}

		// unsubscribe from ObjectWaitStage to ensure we only do this once
		if (parent != null && stage.transform.IsChildOf(parent.transform))
			ObjectWaitStage.ObjectWaitStarted -= ObjectWaitStartedHandler;
	}
}

[Preserve(AllMembers = true)]
public class PushOnRailsAction : PelneVexActionController
{
	public PushOnRailsAction(PelneVexAction data) : base(data) {}

	public override void Start()
	{
		// Removes the arrow and activates the quest state, then completes at once.
		BouncyArrow.RemoveArrow();
		ForcedQuestZaldeLin.activateState();
		_isComplete = true;
	}
}

[Preserve(AllMembers = true)]
public class PopOnRailsAction : PelneVexActionController
{
	public PopOnRailsAction(PelneVexAction data) : base(data) {}

	public override void Start()
	{
		// Does nothing beyond completing immediately.
		_isComplete = true;
	}
}

[Preserve(AllMembers = true)]
public class ShowBasicDialogAction : PelneVexActionController
{
	public string bodyLocKey;
	public string buttonLocKey;

	public ShowBasicDialogAction(PelneVexAction data) : base(data)
	{
		this.bodyLocKey = data.param1;
		this.buttonLocKey = data.param2;
	}

	public override void Start()
	{
		// The same handler is passed for both of the dialog's callbacks, so whichever fires
		// completes the action.
		SVGenericDialog.OpenLocalized(null, bodyLocKey, buttonLocKey, onButtonClick, onButtonClick);
	}

	void onButtonClick()
	{
		_isComplete = true;
	}
}

[Preserve(AllMembers = true)]
public class DegloomRegionAction : PelneVexActionController
{
	public string heroName;
	public bool degloom;
	public bool depollute;
	
	public DegloomRegionAction(PelneVexAction data) : base(data)
	{
		this.heroName = data.param1;
		this.degloom = GetBool(data.param2);
		this.depollute = GetBool(data.param3);
	}
	public override void Start()
	{
		// Completes only when a LandExpansionManager instance exists; otherwise _isComplete stays
		// false.
		LandExpansionManager instance = LandExpansionManager.Instance;
		if (instance != null)
		{
			_isComplete = true;
		}
	}
}

[Preserve(AllMembers = true)]
public class OpenDialogAction : PelneVexActionController
{
	public string dialogName;
	public bool waitForClose;
	public string dialogData;
	
	public GameObject dialog;
	
	public OpenDialogAction(PelneVexAction data) : base(data)
	{
		this.dialogName = data.param1;
		// When true, completion waits for a dialog close event instead of happening in Start.
		this.waitForClose = GetBool(data.param2);
		this.dialogData = data.param3;
	}
	public override void Start()
	{
		dialog = SVUIManager.Instance.OpenDialogByName(dialogName);
		
		// Inject in the dynamic data (Hero Name for HeroProfile for examples)
		IDataInitializer initalizer = dialog.GetComponent<IDataInitializer>();
		if (initalizer != null)
		{
			// dialogData from param3 is passed unchanged to the dialog's IDataInitializer, if it
			// has one.
			initalizer.initializeWithData(dialogData);
		}
		
		if(waitForClose)
		{
			// DialogClosing is a static event; the handler removes itself on its first call.
			SVDialog.DialogClosing += OnDialogClose;
		}
		else
		{
			_isComplete = true;
		}
	}
	
	void OnDialogClose(GameObject target, bool slide)
	{
		SVDialog.DialogClosing -= OnDialogClose;
		_isComplete = true;
	}

	public override void ForceComplete()
	{
		base.ForceComplete();
		
		// ForceComplete closes the dialog this action opened, with the slide flag set to false.
		if(dialog != null)
		{
			SVUIManager.Instance.CloseDialog(dialog, false);
		}
	}
}

[Preserve(AllMembers = true)]
public class EnsureMinimumResource : PelneVexActionController
{
	public string inventoryName;
	public string resourceType;
	public int amount;
	
	public EnsureMinimumResource(PelneVexAction data) : base(data)
	{
		this.inventoryName = data.param1;
		this.resourceType = data.param2;
		this.amount = GetInt(data.param3);
	}
	public override void Start()
	{
		// SetItemMinimumTo sets the resource to at least amount, with the action name as the
		// reason string.
		InventoryHelper.SetItemMinimumTo(inventoryName, resourceType, amount, "EnsureMinimumResourceAction");
		
		_isComplete = true;
	}
	public override void ForceComplete()
	{
		base.ForceComplete();
		// Runs only when Start never ran, so the minimum is applied once for a skipped action.
		if (!_hasStarted)
		{
			InventoryHelper.SetItemMinimumTo(inventoryName, resourceType, amount, "EnsureMinimumResourceAction");
		}
	}
}

[Preserve(AllMembers = true)]
public class EnsureGameObjectExists : PelneVexActionController
{
	public string target;
	
	public EnsureGameObjectExists(PelneVexAction data) : base(data)
	{
		this.target = data.param1;
	}

	/// <summary>
	/// Polls by name every Update and completes on the first frame the object is found; there is no
	/// timeout.
	/// </summary>
	public override void Update()
	{
		base.Update();
		var obj = GameActionUtils.FindObjectByName(target);
		if (obj != null)
			_isComplete = true;
	}
}

[Preserve(AllMembers = true)]
public class SetNextDoinkerDurationAction : PelneVexActionController
{
	public float duration;
	public bool forceShowDoinker;
	
	public SetNextDoinkerDurationAction(PelneVexAction data) : base(data) 
	{
		this.duration = GetFloat(data.param1);
		forceShowDoinker =GetBool(data.param2);
	}
	
	public override void Start()
	{
		// The static NextDurationSeconds is set before any hide or show below.
		DoinkerOnAlert.NextDurationSeconds = duration;
		// A duration of exactly 0 also hides the alert currently shown on the QuestButton HUD
		// element.
		if(duration == 0f)
		{
			GameObject _go = HUD.getHUDElementByName("QuestButton"); 
			if (_go != null)
			{
				DoinkerOnAlert _d = _go.GetComponent<DoinkerOnAlert> ();
				if(_d != null)
				{
					_d.HideAlert();
				}
			}
		}
		// Runs after the hide, so duration 0 together with forceShowDoinker ends with the alert
		// shown.
		if(forceShowDoinker == true)
		{
			GameObject _go = HUD.getHUDElementByName("QuestButton"); 
			if (_go != null)
			{
				DoinkerOnAlert _d = _go.GetComponent<DoinkerOnAlert> ();
				if(_d != null)
				{
					_d.ShowAlert();
				}
			}
		}
		_isComplete = true;
	}
}

[Preserve(AllMembers = true)]
public class ResetGameState : PelneVexActionController
{
	public string customState;
	
	public ResetGameState(PelneVexAction data) : base(data)
	{
		this.customState = data.param1;
	}
	
	public override void Start()
	{
		if (string.IsNullOrEmpty(customState))
		{
			FTUEManager.ResetGameState();
		}
		else
		{
			SVGameState state = null;
			// Only "TreasureHuntingMode" maps to a custom state; any other non-empty value falls
			// back to the default reset.
			switch (customState)
			{
				case "TreasureHuntingMode":
					state = TreasureHuntingMode.Instance;
					break;
			}
			
			if (state != null)
			{
				FTUEManager.ResetGameStateToCustomState(state);
			}
			else
			{
				FTUEManager.ResetGameState();
			}
		}
		
		_isComplete = true;
	}
	
	public override void ForceComplete()
	{
		base.ForceComplete();
		// This reset does not check _hasStarted and always uses the default state, even if
		// customState was set.
		FTUEManager.ResetGameState();
	}
}

[Preserve(AllMembers = true)]
public class PlaySoundAction : PelneVexActionController
{
	public string soundName;
	public bool isStinger;
	public float soundFadeIn;
	
	public PlaySoundAction(PelneVexAction data) : base(data) 
	{
		this.soundName = data.param1;
		this.isStinger = GetBool(data.param2);
		this.soundFadeIn = GetFloat(data.param3);
	}
	
	public override void Start()
	{
		var sound = SVSoundManager.Instance;
		if (sound != null)
		{
			// A stinger plays through GameSounds and ignores soundFadeIn.
			if (isStinger)
			{
				GameSounds.PlayStinger(soundName);
			}
			else
			{
				sound.PlaySoundEvent(soundName, null, soundFadeIn, -1);
			}
		}
		
		// Completes even when no SVSoundManager instance exists, in which case no sound plays.
		_isComplete = true;
	}
}

[Preserve(AllMembers = true)]
public class StopLoopingSoundAction : PelneVexActionController
{
	public string soundName;
	public float soundFadeOut;
	
	public StopLoopingSoundAction(PelneVexAction data) : base(data) 
	{
		this.soundName = data.param1;
		this.soundFadeOut = GetFloat(data.param2);
	}
	
	public override void Start()
	{
		var sound = SVSoundManager.Instance;
		if (sound != null)
		{
			// Only loops in the fx sound group are stopped, fading out over soundFadeOut.
			sound.StopLoopingSound(ProtoSoundGroup.fx, soundName, soundFadeOut);
		}
		
		_isComplete = true;
	}
}

/// <summary>
/// This action will cause a daily treasure chest instance to spawn.
/// </summary>
[Preserve(AllMembers = true)]
public class SpawnTreasureChestAction : PelneVexActionController
{
	/// <summary>
	/// Needs to match DailyTreasureChest instance that is present in the scene. 
	/// </summary>
    [ProtoBuf.ProtoMemberAttribute(3, IsRequired = false)]
    public string gameObjectName;

    public SpawnTreasureChestAction(PelneVexAction data) : base(data) { this.gameObjectName = data.param1; }

    public override void Start()
    {
        // Completes only when SpawnChest succeeds; otherwise _isComplete stays false after the
        // error is logged.
        if (SpawnChest()) { _isComplete = true; }
    }

    bool SpawnChest()
    {
        GameObject obj = GameActionUtils.FindObjectByName(gameObjectName);
        if (obj == null)
        {
            GameProtoActions.LogError("SpawnTreasureChestAction could not find target game object: " + gameObjectName);
            return false;
        }

        DailyTreasureChest storageChest = obj.GetComponent<DailyTreasureChest>();
        if (storageChest != null)
        {
            storageChest.SpawnTreasureChest(true);
            return true;
        }
        else
        {
            GameProtoActions.LogError("SpawnTreasureChestAction : DailyTreasureChest missing : " + gameObjectName);
        }

        return false;
    }

    public override void ForceComplete()
    {
        base.ForceComplete();
        // Spawns the chest only for an action that never started, so it is not spawned twice.
        if (!_hasStarted)
        {
            SpawnChest();
        }
    }
}

[Preserve(AllMembers = true)]
public class ForcePOILootAction : PelneVexActionController
{
	public string poiName;
	public string heroName;
	public string lootItemName;
	public string activeQuestName;

	public ForcePOILootAction(PelneVexAction data) : base(data)
	{
		this.poiName = data.param1;
		this.heroName = data.param2;
		this.lootItemName = data.param3;
		this.activeQuestName = data.param4;
	}

	public override void Start()
	{
		// Subscribes to loot-table result changes and completes at once; the handler stays
		// registered afterwards.
		LootTableManager.OnModifyResults += OnModifyResults;

		_isComplete = true;
	}

	void OnModifyResults(ref Dictionary<string, int> results)
	{
		if (SVQuestManager.isQuestStarted(activeQuestName))
		{
			// Adds one of lootItemName only when the quest has started, the hero has explored the
			// POI and the item is not already among the results, so an existing count is never
			// changed.
			if (RuinBehavior.IsPOIExploredByHero(poiName, heroName) && !results.ContainsKey(lootItemName))
			{
				results[lootItemName] = 1;
			}
		}
	}
}

[Preserve(AllMembers = true)]
public class EnsureWorkshopIsCrafting : PelneVexActionController
{
    public string gameObjectName;
    public string itemName;
    public EnsureWorkshopIsCrafting(PelneVexAction data) : base(data)
    {
        this.gameObjectName = data.param1;
        this.itemName = data.param2;
    }
    public override void Start()
    {
        GameObject obj = GameActionUtils.FindObjectByName(gameObjectName);
        if (obj != null)
        {
            // The WorkshopCollect may sit on the named object or any of its children.
            WorkshopCollect station = obj.GetComponentInChildren<WorkshopCollect>();
            if (station != null)
            {
                CraftingManager craftManager = CraftingManager.Instance;
                if (craftManager != null)
                {
                    // Work starts only when the station is Idle or AllDone and has a free queue
                    // slot; a busy station is left unchanged.
                    if (station.QueryCurrentState == WorkshopCollectState.Idle || station.QueryCurrentState == WorkshopCollectState.AllDone)
                    {
                        if (station.GetHasAvailableQueueSlot())
                        {
                            ItemManager im = ItemManager.Instance;
                            if (im != null)
                            {
                                ProtoInventoryItem item = im.GetItem(itemName);
                                if (item != null)
                                {
                                    // Queues a single unit using the item's own creation time and
                                    // acceleration cash cost.
                                    craftManager.StartWork(station.GetId(), null, item.creationTimeSeconds, itemName, 1, item.creationAccelerationCashCost, 0);
                                }
                            }
                        }
                    }
                }
            }
            // Completes whenever the named object exists, even if no work was started.
            _isComplete = true;
        }
        else
        {
            GameProtoActions.LogError("EnsureWorkshopIsCrafting could not find target game object: " + gameObjectName);
        }
    }
}

/// <summary>
///  Grants players the given MarketItem, one unless an amount is given.
/// </summary>
[Preserve(AllMembers = true)]
public class GrantMarketItemAction : PelneVexActionController
{
    public string marketItemId;
    public int amount;

    public GrantMarketItemAction(PelneVexAction data) : base(data)
    {
        this.marketItemId = data.param1;

        string amountString = data.param2;
        // An empty param2 means 1; Convert.ToInt32 throws on text that is not a whole number.
        this.amount = string.IsNullOrEmpty(amountString) ? 1 : System.Convert.ToInt32(amountString);
    }

    public override void Start()
    {
        if (!string.IsNullOrEmpty(marketItemId))
        {
            // An empty marketItemId grants nothing, but the action still completes.
            InventoryHelper.GrantedMarketItems.Add(marketItemId, amount, "GrantMarketItemAction.Start", false, null, true);
        }

        _isComplete = true;
    }
}

[Preserve(AllMembers = true)]
public class SpeechBubbleExperimentAction : PelneVexActionController
{
	public string locKey;
	public string characterName;
	public string experiment;
	public string locKeyExperiment;

	public SpeechBubbleExperimentAction(PelneVexAction data) : base(data)
	{
		this.locKey = data.param1;
		this.characterName = data.param2;
		this.experiment = data.param3;
		this.locKeyExperiment = data.param4;
	}

	public override void Start()
	{
		int experimentVariant = EosManager.Instance.GetExperimentVariantAsInt(experiment);
		// Variant 0 shows locKey; any other variant, such as 1 or 2, shows locKeyExperiment.
		string key = (experimentVariant == 0) ? locKey : locKeyExperiment;

		if (!string.IsNullOrEmpty(characterName))
		{
			FTUENotifDialog.ShowDialog("Quest", key, characterName, false, null);
		}
		else
		{
			// A fixed default speaker is used when param2 names no character.
			FTUENotifDialog.ShowDialog("Quest", key, "magnus", false, null);
		}

		_isComplete = true;
	}
}

[Preserve(AllMembers = true)]
public class PlayAnimationAction : PelneVexActionController
{
	public string  gameObjectName;
	public string additionalInfo;

	private AnimationPlayer anim;

	/// <summary>
	/// The event is static and shared by every instance; IntroduceLocalHero listens to it to learn
	/// when an introduction animation ends.
	/// </summary>
	public delegate void AnimationActionCompleteHandler(string animationId);
	public static event AnimationActionCompleteHandler AnimationComplete;

	public PlayAnimationAction(PelneVexAction data) : base(data)
	{
		this.gameObjectName = data.param1;
		this.additionalInfo = data.param2;
	}
	public static void RaiseAnimationCompleteEvent(string animationId)
	{
		if (AnimationComplete != null)
		{
			AnimationComplete(animationId);
		}
	}

	public override void Start()
	{
		var obj = GameActionUtils.FindObjectByName(gameObjectName);
		// The AnimationPlayer may be on the named object or any of its children.
		anim = obj.GetComponentInChildren<AnimationPlayer>();

		if (anim != null)
		{
			// Cross-fades to the animation named by additionalInfo with a 0.025 fade.
			anim.CrossFade(additionalInfo, true, float.NegativeInfinity, 0.025f, null, null);
		}
	}
	
	public override void Update()
	{
		if (anim != null)
		{
			// Once the player no longer reports waiting for the animation to finish, the
			// completion event is raised with the animation name and the action completes.
			if (_hasStarted && !anim.IsWaitingForFinish(null))
			{
				RaiseAnimationCompleteEvent(additionalInfo);
				_isComplete = true;
			}
		}
	}
}


/// <summary>
/// Grants the player a certain amout of a given resource
/// 
/// Additional Info Flags:
/// EmptyString: New item is doober rained into the game from the given position
/// nodoober: New item is granted and no doober is iniitated
/// hide: New item is granted but not animated, stealth mode
/// </summary>
[Preserve(AllMembers = true)]
public class GrantItemsAction : PelneVexActionController
{
	public string resourceType;
	public int amount;
	public string gameObjectName;
	public string activeQuestName;
	public  string additionalInfo;
	public string overrideFlag;

	public GrantItemsAction(PelneVexAction data) : base (data)
	{
		this.resourceType = data.param1;
		this.amount = GetInt(data.param2);
		this.gameObjectName = data.param3;
		this.activeQuestName = data.param4;
		this.additionalInfo = data.param5;
		this.overrideFlag = data.param6;
	}
	
	private void GrantItems()
	{
		// The flag key joins quest name and resource, so quest "Q1" with "coins" gives "Q1coins";
		// once that flag is 1, later grants for the same pair are skipped unless overrideFlag is
		// "alwaysGrant".
		string flag = activeQuestName + resourceType;
		var storedFlag = InventoryHelper.GetFlag(flag);
		
		if ((storedFlag == 0) || overrideFlag == "alwaysGrant") 
		{
			var pos = new Vector3(0.0f, 0.0f, 0.0f);
		 // "hide" grants straight into the currency inventory with no position or animation,
		 // passing the flag as an extra argument.
		 if (additionalInfo == "hide")
		 {
				var coins = InventoryHelper.Currency;
				InventoryHelper.SetFlag(flag, 1);
				if (coins != null)
				{
					coins.Add(resourceType, amount, "GrantItemsAction", false, flag, true);
				}
			}
			else
			{
				// The spawn position is searched in order: a land expansion with this name, then a
				// scene object, then a fixed fallback point.
				var land = LandExpansionManager.Instance.GetLandExpansion(gameObjectName);
				
				if (land != null)
				{
					pos = land.position;
				}
				else
				{
					var obj = GameActionUtils.FindObjectByName(gameObjectName);
					if (obj != null)
					{
						pos = obj.transform.position;
					}
					else
					{
						pos = new Vector3(2205, 0, 1305);
					}
				}
				
				// The flag is set before the grant, so a repeat call during the grant finds the
				// flag already set.
				InventoryHelper.SetFlag(flag, 1);
				
				// "nodoober" grants directly without any animation, although the position has
				// already been resolved.
				if (additionalInfo == "nodoober")
				{
					InventoryHelper.Currency.Add(resourceType, amount, "GrantItemsAction", false, null, true);
				}
				
				else if (gameObjectName == "AnimController-Actor")
				{
					// This object's doober starts offset by 0.25 on x and y from its position.
					Vector3 pos2 = pos + new Vector3(.25f, .25f, 0f);
					UIHelper.DooberReward(resourceType, amount, pos2, 0, true, false, true, false, false, false, 0.5f, null);
				}
				
				else
				{
					SVUIManager.Instance.SprayDoobersForResource(resourceType, amount, 1, pos, 0.0f, 0, false, false, null);
				}
			}
        }
    }

	public override void Start()
	{
		// Completion is set first, so the action completes even when the expression blocks the
		// grant.
		_isComplete = true;
		// An empty expression allows the grant; EvaluateOrDefault(true) also allows it when
		// evaluation yields no result.
		if (Data.expression.IsNullOrEmpty() || Data.expression.EvaluateOrDefault(true))
		{
			GrantItems();
		}
	}

	public override void ForceComplete()
	{
		base.ForceComplete();
		// Grants only for an action that never started, so the stored flag is not the sole guard
		// against a second grant.
		if (!HasStarted)
		{
			if (Data.expression.IsNullOrEmpty() || Data.expression.EvaluateOrDefault(true))
			{
				GrantItems();
			}
		}
	}
}

[Preserve(AllMembers = true)]
public class WaitForExpressionAction : PelneVexActionController
{
	private ProtoExpression expressionToWaitFor;

	public WaitForExpressionAction(PelneVexAction data) : base(data)
	{
        this.expressionToWaitFor = data.expression;
    }

	public override void Update()
	{
		// Polled every Update; an empty expression completes on the first update, while
		// EvaluateOrDefault(false) keeps waiting when evaluation yields no result.
		if(expressionToWaitFor.IsNullOrEmpty() || expressionToWaitFor.EvaluateOrDefault(false))
		{
			_isComplete = true;
		}
	}
}

[Preserve(AllMembers = true)]
public class DispatchGenericEventAction : PelneVexActionController
{
	public string additionalInfo;
	public string[] eventParams;

	public DispatchGenericEventAction(PelneVexAction data) : base(data)
	{
		this.additionalInfo = data.param1;
		// param1 serves both as the event name and as the first element of eventParams.
		this.eventParams = new string[3] {data.param1, data.param2, data.param3};
	}

	public override void Start()
	{
		// An empty event name raises nothing, but the action still completes.
		if (!string.IsNullOrEmpty(additionalInfo))
		{
			QuestHooks.RaiseGenericQuestEvent (additionalInfo, eventParams);
		}

		_isComplete = true;
	}
}


[Preserve(AllMembers = true)]
public class CompleteQuestWithName : PelneVexActionController
{
	public string questName;
	public CompleteQuestWithName(PelneVexAction data) : base(data)
	{
		this.questName = data.param1;
	}

	public override void Start()
	{
		if (SVQuestManager.Instance != null)
		{
			ProtoQuest prgQuest = SVQuestManager.Instance.GetQuest(questName);
			if (prgQuest != null)
			{
				// Every task of the quest is fast-finished in turn; a missing quest or manager
				// simply completes the action.
				foreach (var tsk in prgQuest.tasks)
				{
					SVQuestManager.Instance.FastFinish(tsk);
				}
			}
		}
		_isComplete = true;
	}
}

//Quest logic for introducing a local hero as a farm hand.
[Preserve(AllMembers = true)]
public class IntroduceLocalHero : PelneVexActionController
{
	public string characterName;
	
	public IntroduceLocalHero(PelneVexAction data) : base(data)
	{
        this.characterName = data.param1;        
    }

	public override void Start()
	{
		if(!string.IsNullOrEmpty(characterName))
		{
			ProtoHero data = PelneVexDatabase.GetDataByTypeAndId<ProtoHero>(characterName);
			if (data != null)
			{
		
				// Introduction with a tend completes at once; otherwise the farm-hand introduction
				// is tried and completion waits for an animation event.
				if (IntroduceFarmHand.StartIntroduceWithTend(characterName))
				{
	                _isComplete = true;
	            }
				else if (IntroduceFarmHand.StartIntroduceFarmHand(characterName, IntroduceFarmHand.HeroSource.FTUE))
				{
					// Completion arrives through the static AnimationComplete event raised by
					// PlayAnimationAction.
					PlayAnimationAction.AnimationComplete += IntroductionComplete;
				}
				else
				{
					GameProtoActions.LogError("can't introduce hero");
				}
			}
			else
			{
				GameProtoActions.LogError("Unknown hero: " + characterName);
			}
        }
    }

	/// <summary>
	/// The animation id argument is not compared, so the first animation completion of any kind
	/// ends this action.
	/// </summary>
	void IntroductionComplete(string characterName)
	{
		PlayAnimationAction.AnimationComplete -= IntroductionComplete;
		_isComplete = true;
	}
	
	public override void ForceComplete()
	{
		base.ForceComplete();
		
		if (!_hasStarted)
		{
			if(!string.IsNullOrEmpty(characterName))
			{
				ProtoHero data = PelneVexDatabase.GetDataByTypeAndId<ProtoHero>(characterName);
				if (data != null)
				{
					// Tries the same two introductions as Start but subscribes to nothing, since
					// base.ForceComplete has already run.
					if (!IntroduceFarmHand.StartIntroduceWithTend(characterName))
					{
						IntroduceFarmHand.StartIntroduceFarmHand(characterName, IntroduceFarmHand.HeroSource.FTUE);
					}
				}
        	}
		}
		
	}
}
