/*
 * Runs a building's construction stages one after another and reports when they are all done.
 * StartConstruction stores the building and the stage list, adds the site to a static set, and
 * after 1.5 seconds calls OnStageComplete. OnStageComplete raises the static per-stage event and
 * activates the next stage, whose callback is OnStageComplete again, so the chain runs until the
 * list is exhausted or a stage asks to skip the rest. OnAllStagesComplete then leaves the set and
 * calls the building's FinishConstruction. Taps go to the current stage.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public class MultiStageConstructionSite : SVConstructionSite
{
	public delegate void StartedHandler(MultiStageConstructionSite construction);
	
	public UnityEngine.GameObject TransitionParticlePrefabStart;
	public string StartSoundName; // Not animation event names
	public float StartSoundDelay;
	public UnityEngine.GameObject TransitionParticlePrefab;
	public UnityEngine.Animation TransitionAnimationTarget;
	public UnityEngine.AnimationClip TransitionAnimationClip;
	public string TransitionSoundName;
	public float TransitionSoundDelay;
	/// <summary>
	/// Sites between StartConstruction and completion or destruction; the static lookups search
	/// only these.
	/// </summary>
	static HashSet<MultiStageConstructionSite> _instances = new HashSet<MultiStageConstructionSite>();

	List<ConstructionStage> _stages;
	UnityEngine.GameObject _gameObject;
	/// <summary>
	/// The index of the next stage to activate, so after an activation it is one past the current
	/// stage.
	/// </summary>
	int _currentStageIndex;
	ConstructionStage _currentStage;
	
	public static event ConstructionStageHandler ConstructionStageComplete;
	
	public event StartedHandler Started;
	
	public UnityEngine.GameObject Building
	{
		get { return _gameObject; }
	}

	public ConstructionStage CurrentStage
	{
		get { return _currentStage; }
	}
	
	public void RaiseStarted()
	{
		if (Started != null) {
			Started(this);
		}
	}

    void OnDestroy()
	{
		_instances.Remove( this );
	}

    public void StartConstruction( UnityEngine.GameObject gameObject, List<ConstructionStage> stages)
	{
		_gameObject = gameObject;
		
		_stages = stages;
		_instances.Add( this );
		
		RaiseStarted();
		
		// The first OnStageComplete call has no current stage and only starts stage 0.
		StartCoroutine(ActivateNextStageAfterDelay(1.5f));
	}

    IEnumerator ActivateNextStageAfterDelay(float delay)
    {
        yield return new UnityEngine.WaitForSeconds(delay);

        OnStageComplete();
    }
	ConstructionStage ActivateNextStage()
	{
		ConstructionStage stage = null;
		
		//Builds occur in the order they were pushed
		if (_stages.Count > _currentStageIndex) {			
			stage = _stages [_currentStageIndex];	
            
			// Advancing before ActivateStage means that if the stage calls OnStageComplete
			// straight away, the nested call moves on to the next stage instead of repeating this
			// one.
			++_currentStageIndex;
            
			//Complete occurs outside the call so as to not O(n2) time
			stage.ActivateStage( OnStageComplete );
		}
		
		return stage;
	}
	
	void OnStageComplete()
	{
        if (ConstructionStageComplete != null) {
            SVDataScript dataScript = _gameObject.GetComponent<SVDataScript>();
            if (dataScript != null) {
                // For example, three stages report 0/3 on the first call, then 1/3, 2/3 and 3/3 as
                // each stage finishes; an empty list reports 0/0 and completes at once.
                ConstructionStageComplete (dataScript, _currentStageIndex, _stages.Count);
            }
        }
        // A stage flagged to skip the rest ends construction at once; its flag is read before
        // _currentStage is replaced.
        bool skipSubsequent = _currentStage != null && _currentStage.SkipSubsequentStages;
        
		// When the list runs out the assignment leaves _currentStage null, so later taps reach no
		// stage.
		if (skipSubsequent || (_currentStage = ActivateNextStage()) == null) {
            OnAllStagesComplete ();
        }
	}
	
    public override bool OnTouch(SVGestureEvent gesture)
    {
        if (gesture is SVTapEvent)
        {
            OnInteract();

            return true;
        }

        return false;
    }

    public void OnInteract()
    {
        // Uses the Unity object bool check, so a destroyed stage is treated as absent.
        if (_currentStage)
        {
            _currentStage.OnInteract();
        }
    }
	
	public void OnAllStagesComplete()
	{
		EventComponent eventComp = GetComponent<EventComponent>();
		
		if (eventComp != null)
		{
		  FVAnimationEvent e = FVAnimationEvent.CreateEvent("FVAnimationEvent_AnimationBegin", 2.0f);
		  eventComp.FireEvent(e);
		}
		
		// Remove ourselves from instances so getNextToolTarget won't return our expired stages
		_instances.Remove( this );
		// The building object must carry an SVConstructableBuilding; for MultiStageBuilding this
		// plays the finish transition and destroys this site.
		_gameObject.GetComponent<SVConstructableBuilding>().FinishConstruction();
	}
	
	public static MultiStageConstructionSite GetInstanceById(string id)
    {
        return GetInstanceByIdHashSet(new HashSet<string> { id });
    }

    /// <summary>
    /// Gets sites with a related ids from the hashset. Different than old version that used a progress rule
    /// Gets the oldest one with a matching id.
    /// </summary>
    /// <param name="ids"></param>
    /// <returns></returns>
    public static MultiStageConstructionSite GetInstanceByIdHashSet(HashSet<string> ids)
    {
        int oldestProgressTime = 0;
        MultiStageConstructionSite site = null;

        foreach (MultiStageConstructionSite instance in _instances)
        {
            if (instance == null)
            {
                continue;
            }

            // Sites whose own object lacks a MultiStageBuilding or an SVDataScript are skipped.
            MultiStageBuilding msb = instance.gameObject.GetComponent<MultiStageBuilding>();
            if (msb == null)
            {
                continue;
            }

            SVDataScript ds = instance.gameObject.GetComponent<SVDataScript>();
            if (ds == null)
            {
                continue;
            }

            string currentId = ds.ProtoInstanceName;
            if (ids.Contains(currentId))
            {
                // Every match gets the same value, and the strict less-than never replaces a site
                // once one is set, so the first matching site in the set's enumeration is
                // returned.
                int currentProgressTime = 1;

                if (currentProgressTime < oldestProgressTime || site == null)
                {
                    oldestProgressTime = currentProgressTime;
                    site = instance;
                }
            }
        }

        return site;
    }
}
