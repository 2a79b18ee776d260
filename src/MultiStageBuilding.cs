/*
 * Turns a placed building into a construction site made of stages, and back into the building once
 * they are done. Saved state comes in through RestoreFromBlobData, and the end of entity loading
 * comes in through OnEntitiesLoaded, in either order. OnEntitiesLoaded always calls
 * SetupConstruction, and a later restore calls it again, which removes any old site and, for an
 * incomplete building or a new ruin, calls StartConstruction. StartConstruction creates the site,
 * collects the unfinished stages through Setup, hides the building after the start transition and
 * hands the stage list to MultiStageConstructionSite. When that site reports every stage done it
 * calls FinishConstruction, which plays the finish transition, grants rewards and, in
 * ChangeToCompletedStage, restores the building and requests a save.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MultiStageBuilding : SVConstructableBuilding, IUserBlobCallbacks2
{
    /// <summary>
    /// Copied from the proto's constructionLoot when construction starts; FinishConstruction spawns
    /// it only when it is non-empty and construction time was not skipped.
    /// </summary>
    private string lootTableId;
    [HideInInspector]
    public bool SkipConstructionTime = false;
    /// <summary>
    /// A ruin starts construction even with no saved incomplete state, as long as nothing was
    /// restored from the blob; it starts without the start particles and uses the swipe stage
    /// instead of the tap stage when the site has one.
    /// </summary>
    public bool Ruin = false;
    /// <summary>
    /// Puts an ExpansionConstructionStage first in Setup and bypasses the ruin or workshop rule
    /// that forces a manual stage.
    /// </summary>
    public bool ExpansionLocked = false;
    /// <summary>
    /// Lets a RestoreFromBlobData that arrives after entity loading know that it must call
    /// SetupConstruction itself.
    /// </summary>
    bool _entitiesAlreadyLoaded = false;
    public GameObject WorkshopDressingAnchor = null; //For custom dressing when there is a single site
    /// <summary>
    /// Defaults to true, so a building with no saved record counts as built; StartConstruction
    /// clears it and ChangeToCompletedStage sets it again, and while it is false the stage progress
    /// is saved as well.
    /// </summary>
    public bool Complete = true;
    /// <summary>
    /// The stages still to run, in run order; Setup rebuilds it and ChangeToConstructionStage hands
    /// it to the site.
    /// </summary>
    List<ConstructionStage> _constructionStages = new List<ConstructionStage>(0);
    /// <summary>
    /// Progress shared by all stages: filled from the "stages" blob entry, read by each stage's
    /// Load and written back by each stage's Save.
    /// </summary>
    Dictionary<string, object> _stageData = new Dictionary<string, object>();
    /// <summary>
    /// Stops a ruin from restarting construction once saved state exists, so a ruin saved as
    /// complete stays built.
    /// </summary>
    bool _restoredFromBlob = false;
    /// <summary>
    /// Set by FinishConstruction so that a ChangeToConstructionStage still waiting does not hide
    /// the building after it has been restored.
    /// </summary>
    bool _finishing = false;
    /// <summary>
    /// The proto last passed to Setup; FinishConstruction uses its id for the pet-house dialog and
    /// for removing the notification.
    /// </summary>
    IProtoMultiStageBuilding _item;
    public void Awake()
	{
        bool visitItem = false;
        // In visit mode the entity-load callback is never subscribed, so neither OnEntitiesLoaded
        // nor the restore path reaches SetupConstruction.
        if (!SVGameManager.VisitMode)
        {
            SVDataScript sv = this.GetComponent<SVDataScript>();
            if (sv.VisitData)
            {
                visitItem = true;
            }

            SVEntityChunkManager.LoadAddedEntitiesComplete += OnEntitiesLoaded;
        }

        // Register ourselves for data saving/restoration
        SVGameManager.Instance.RegisterComponentForUserBlob(this, null, visitItem);
    }

    public BlobSaveDictionary GetBlobDataToSave()
    {
        BlobSaveDictionary d = new BlobSaveDictionary();
        d.Add("complete", Complete);

        // Each stage writes its current progress into _stageData first, so the entry added below
        // is up to date; a finished building saves only "complete", and a later restore then gets
        // an empty stage dictionary.
        foreach(ConstructionStage cs in _constructionStages)
        {
            cs.Save(_stageData);
        }

        //If not complete save the stage data
        if (!Complete)
        {
            d.Add("stages", new BlobSaveDictionary(_stageData.GetEnumerator(), true));
        }

        return d;
    }

    public void RestoreFromBlobData(Dictionary<string, object> dict)
    {
        // A missing "complete" entry means complete.
        Complete = dict.GetOrDefault("complete", true);
        // Keeps _stageData non-null for the stages' Load calls when nothing was saved.
        _stageData = dict.GetDictionary("stages") ?? new Dictionary<string, object>();
        _restoredFromBlob = true;

        //OnEntitiesComplete happens before this restore happens
        if (_entitiesAlreadyLoaded)
        {
            // SetupConstruction already ran from OnEntitiesLoaded without saved state; running it
            // again drops that site and starts over from the restored values.
            SetupConstruction();
        }
    }

    private void OnEntitiesLoaded()
    {
        _entitiesAlreadyLoaded = true;

        //Only visit pals seed callbacks. So if in visit mode don't look for construction.
        if (SVGameManager.VisitMode)
        {
            return;
        }

        // Unsubscribed so that a later load batch does not set up again; the hold, edit and
        // placement handlers added below stay in place until OnDestroy.
        SVEntityChunkManager.LoadAddedEntitiesComplete -= OnEntitiesLoaded;


        HoldToEdit.OnStartHold += OnStartHold;
        HoldToEdit.OnCancelHold += OnCancelHold;
        HoldToEdit.OnStartEdit += OnStartEdit;
        TormeVexNotifications.PlacementDone += OnPlacementDone;

        SetupConstruction();
    }

    public void SetupConstruction()
    {
        SVDataScript sv = this.GetComponent<SVDataScript>();
        if (sv == null)
        {
            return;
        }

        IProtoMultiStageBuilding item = PelneVexDatabase.GetDataByTypeAndId<IProtoMultiStageBuilding>(sv.ProtoInstanceName);

        // Tearing down a site left by an earlier call and showing the building again means that
        // the entity-load call followed by the restore call never leaves two sites.
        if (_constructionSite != null)
        {
            Destroy(_constructionSite);
            _constructionSite = null;

            // Enable the completed state
            this.gameObject.SetActive(true);
            SVComponentUtil.EnableAllComponents(this.gameObject);
        }
        
        // Build when saved state says incomplete, or for a ruin with no saved state. For example,
        // a ruin restored with complete=true gives !true || (!true && true) = false, so it stays
        // built; with item null nothing starts.
        if (item != null && (!Complete || (!_restoredFromBlob && Ruin)))
        {
            // Ruins start without the start particle effect.
            StartConstruction(item, !Ruin);
        }
    }

    void OnDestroy()
    {
        HoldToEdit.OnStartHold -= OnStartHold;
        HoldToEdit.OnCancelHold -= OnCancelHold;
        HoldToEdit.OnStartEdit -= OnStartEdit;
        TormeVexNotifications.PlacementDone -= OnPlacementDone;
        SVEntityChunkManager.LoadAddedEntitiesComplete -= OnEntitiesLoaded;
    }

    void ShowGuitarPick(bool show)
    {
        // Acts only on the fast-finish control of the current site's timed stage; show=false hides
        // the guitar pick.
        if (_constructionSite != null)
        {
            TimeConstructionStage timeCS = _constructionSite.GetComponent<TimeConstructionStage>();
            if (timeCS != null && timeCS.FastFinish != null)
            {
                timeCS.FastFinish.HideGuitarPick = !show;
            }
        }
    }

    void OnStartHold(HoldToEdit holdToEdit)
    {
        // These events fire for every HoldToEdit, so only the one on this building's site is
        // handled; starting a hold or an edit hides the pick, and cancelling or finishing
        // placement shows it again.
        if (holdToEdit.gameObject == _constructionSite)
        {
            ShowGuitarPick(false);
        }
    }

    void OnCancelHold(HoldToEdit holdToEdit)
    {
        if (holdToEdit.gameObject == _constructionSite)
        {
            ShowGuitarPick(true);
        }
    }

    void OnStartEdit(HoldToEdit holdToEdit)
    {
        if (holdToEdit.gameObject == _constructionSite)
        {
            ShowGuitarPick(false);
        }
    }

    void OnPlacementDone(GameObject item, bool result)
    {
        if (item == _constructionSite)
        {
            ShowGuitarPick(true);
        }
    }

    /// <summary>
    /// Rebuilds the stage list in run order: expansion (for an expansion pad), then timed, then tap
    /// or swipe. Stages already complete after Load are left out.
    /// </summary>
    void Setup(IProtoMultiStageBuilding item, GameObject constructionSite)
    {
        if (item != null)
        {
            _item = item;
            // A fresh list each time, so a repeated setup never keeps stages from an earlier site.
            _constructionStages = new List<ConstructionStage>(0);

            bool needsTimedOrSwipe = false;
            if (ExpansionLocked)
            {
                //There can be subsequent stages for an expansion pad. Ruin should never
                //combined with this.
                ExpansionConstructionStage expansionStage = constructionSite.GetComponent<ExpansionConstructionStage>();
                // Only the expansion stage is added when missing; the timed, tap and swipe stages
                // are used only if the site already carries them.
                if (expansionStage == null)
                {
                    expansionStage = constructionSite.AddComponent<ExpansionConstructionStage>();
                }

                expansionStage.Setup(item);
                expansionStage.Load(_stageData); //load may skip the expansion stage if already fulfilled

                if (!expansionStage.IsComplete)
                {
                    _constructionStages.Add(expansionStage);
                }
            }
            else
            {
                // Outside an expansion pad, a ruin, or a workshop whose site has no timed stage,
                // still needs a manual stage even with no build time.
                if (Ruin || (item is ProtoWorkshop && constructionSite.GetComponent<TimeConstructionStage>() == null))
                {
                    needsTimedOrSwipe = true;
                }
            }

            //Handle timed stage
            if (item.constructionTimeSeconds > 0 && !SkipConstructionTime)
            {
                // For example, constructionTimeSeconds = 60 with SkipConstructionTime false adds
                // the timed stage if it exists and also forces a manual stage after it.
                needsTimedOrSwipe = true;
                TimeConstructionStage timedStage = constructionSite.GetComponent<TimeConstructionStage>();
                if (timedStage != null)
                {
                    timedStage.Setup(item);
                    timedStage.Load(_stageData);

                    // A stage whose Load shows it already finished is left out, so resuming starts
                    // at the first unfinished stage.
                    if (!timedStage.IsComplete)
                    {
                        _constructionStages.Add(timedStage);
                    }
                }
            }

            if (needsTimedOrSwipe) //manual (swipe)
            {
                //If we are a ruin use swipe stage
                if (this.Ruin)
                {
                    SwipeConstructionStage swipeStage = constructionSite.GetComponent<SwipeConstructionStage>();
                    if (swipeStage != null)
                    {
                        swipeStage.Setup(item);
                        swipeStage.Load(_stageData);

                        if (!swipeStage.IsComplete)
                        {
                            _constructionStages.Add(swipeStage);
                        }

                        // A ruin that has a swipe stage stops here and never also gets a tap
                        // stage; a ruin without one falls through to the tap stage.
                        return;
                    }
                }

                //Otherwise use the tap stage
                TapConstructionStage tapStage = constructionSite.GetComponent<TapConstructionStage>();
                if (tapStage != null)
                {
                    tapStage.Setup(item);
                    tapStage.Load(_stageData);

                    if (!tapStage.IsComplete)
                    {
                        _constructionStages.Add(tapStage);
                    }
                }
            }
        }
    }

    public override void StartConstruction(IProtoMultiStageBuilding item)
    {
        // The base entry point always plays the start transition.
        StartConstruction(item, true);
    }

    public void StartConstruction(IProtoMultiStageBuilding item, bool animated)
    {
        // The building's components stay off until ChangeToCompletedStage enables them again.
        SVComponentUtil.DisableAllComponents(this.gameObject);
        // Clears the flag left by any earlier finish, so the new ChangeToConstructionStage is not
        // cut short.
        _finishing = false;

        IProtoMultiStageBuilding constructed = item;
        
        if (_constructionSite == null)
        {
            // The returned component is discarded; the lines below read the site back from
            // _constructionSite.
            CreateConstructionSite().GetComponent<MultiStageConstructionSite>();
        }

        // The site is named "Construction_" plus the proto id, which needs the proto to also be a
        // ProtoData.
        _constructionSite.gameObject.name = "Construction_" + (item as ProtoData).id;
        MultiStageConstructionSite constructionSite = _constructionSite.GetComponent<MultiStageConstructionSite>();
        // Without this component the method stops before any stage is set up and before Complete
        // is cleared.
        if (constructionSite == null)
        {
            return;
        }

        GameObject constructionGameObject = constructionSite.gameObject;
        this.Setup(constructed, constructionGameObject);
        if(constructed != null)
        {
            lootTableId = constructed.constructionLoot;
        }


        // The site stays invisible until ChangeToConstructionStage turns its renderers on after
        // the delay.
        ToggleRenderers(constructionGameObject, false);

        // The time before the building is swapped for the site; it stays 0 unless the start
        // particles played and carry a TransitionParticles time.
        float finishedTipTransitionTime = 0.0f;

        if (animated)
        {
            SVParticleEffectManager sVParticleEffectManager = SVParticleEffectManager.Instance;
            if (sVParticleEffectManager != null)
            {
                Vector3 particlePosition = constructionSite.transform.position - sVParticleEffectManager.transform.position;
                GameObject go = sVParticleEffectManager.Play(sVParticleEffectManager.transform, constructionSite.TransitionParticlePrefabStart, particlePosition);
                if (go != null)
                {
                    TransitionParticles particles = go.GetComponent<TransitionParticles>();
                    if (particles != null)
                    {
                        finishedTipTransitionTime = particles.TransitionTime;
                    }
                }
            }
        }

        PlaySound(constructionSite.StartSoundName, constructionSite.StartSoundDelay);
        // For example, particles with a TransitionTime of 1.2 keep the building visible for 1.2
        // seconds before the site takes over.
        StartCoroutine(ChangeToConstructionStage(finishedTipTransitionTime, constructionSite));

        Complete = false;
        // With skipped time the site finishes at once; FinishConstruction then sets _finishing, so
        // a pending ChangeToConstructionStage returns without hiding the building.
        if (this.SkipConstructionTime)
        {
            constructionSite.OnAllStagesComplete();
        }
    }

    public override void FinishConstruction()
    {
        _finishing = true;
        MultiStageConstructionSite constructionSite = _constructionSite.GetComponent<MultiStageConstructionSite>();
        if (constructionSite != null)
        {
            float finishedTipTransitionTime = 0.0f;

            SVParticleEffectManager sVParticleEffectManager = SVParticleEffectManager.Instance;
            if (sVParticleEffectManager != null)
            {
                Vector3 particlePosition = constructionSite.transform.position - sVParticleEffectManager.transform.position;
                GameObject go = sVParticleEffectManager.Play(sVParticleEffectManager.transform, constructionSite.TransitionParticlePrefab, particlePosition);
                if (go != null)
                {
                    TransitionParticles particles = go.GetComponent<TransitionParticles>();
                    if (particles != null)
                    {
                        finishedTipTransitionTime = particles.TransitionTime;
                    }
                }
            }

            // With a transition animation, the wait is the longer of the particle time and the
            // clip length, for example 1.0 and 2.5 give 2.5; without one, the building's renderers
            // outside the site are turned off until ChangeToCompletedStage turns them on.
            if (constructionSite.TransitionAnimationTarget != null && constructionSite.TransitionAnimationClip != null)
            {
                constructionSite.TransitionAnimationTarget.CrossFade(constructionSite.TransitionAnimationClip.name);
                finishedTipTransitionTime = Mathf.Max(finishedTipTransitionTime, constructionSite.TransitionAnimationClip.length);
            }
            else
            {
                // It will be completed instantly
                ToggleRenderers(gameObject, false, _constructionSite);
            }

            // Enable the completed state
            this.gameObject.SetActive(true);
            PlaySound(constructionSite.TransitionSoundName, constructionSite.TransitionSoundDelay);
            StartCoroutine(ChangeToCompletedStage(finishedTipTransitionTime, constructionSite));

            // Destroy the construction site
            Destroy(constructionSite.gameObject, finishedTipTransitionTime);

            // Skipped build time gives neither the build doober nor the loot.
            if (SkipConstructionTime == false)
            {
                DooberBatch.SpawnBuildDoober(this.gameObject);
                if (string.IsNullOrEmpty(lootTableId) == false)
                {
                    LootArgs loot = new LootArgs(lootTableId);
                    LootTableManager.Instance.SpawnDoobersAt(loot, this.transform.position);
                }
            }
        }

        // Runs even when no site component was found; only a proto that is a pet house opens the
        // intro dialog.
        string protoId = (_item as ProtoData).id;        
        ProtoHeroHouse heroHouse = PelneVexDatabase.GetDataByTypeAndId<ProtoHeroHouse>(protoId);
        if (heroHouse != null && heroHouse.IsPetHouse)
        {
            HeroHouseIntroDialog heroHouseIntroDialog = SVUIManager.Instance.OpenCustomDialog<HeroHouseIntroDialog>();
            if (heroHouseIntroDialog != null)
            {
                heroHouseIntroDialog.Setup(protoId);
            }
        }

        // Clears the pending ready notification for this proto id, since the building is now
        // built.
        LocalNotificationManager.Instance.RemoveBatchedNotification(LocalNotifBatch.NotifBatchId.building_ready, 0, "building_ready_" + protoId);

        ItemManager.Instance.CheckForAndNotifyOfMarketUnlocks();
    }

    private void PlaySound(string soundName, float delay)
    {
        if (!string.IsNullOrEmpty(soundName))
        {
            SVSoundManager.Instance.QueueSoundEvent(soundName, delay, gameObject);
        }
    }

    IEnumerator ChangeToConstructionStage(float delay, MultiStageConstructionSite constructionSite)
    {
        if (delay > 0.0f)
        {
            yield return new WaitForSeconds(delay);
        }

        // Returns if finishing started during the delay, so the building is not hidden after it
        // has been restored.
        if (_finishing)
        {
            yield break;
        }

        this.gameObject.SetActive(false);

        if (constructionSite == null)
        {
            yield break;
        }

        ToggleRenderers(constructionSite.gameObject, true);
        
        // Passes the list exactly as Setup built it, so the stages run in the order Setup added
        // them.
        constructionSite.StartConstruction(this.gameObject, _constructionStages);
    }

    IEnumerator ChangeToCompletedStage(float delay, MultiStageConstructionSite constructionSite)
    {
        yield return new WaitForSeconds(delay);

        if (this.gameObject != null) 
        {
            EventComponent eventComp = this.gameObject.GetComponent<EventComponent>();

            if (eventComp != null)
            {
                FVAnimationEvent e = FVAnimationEvent.CreateEvent("FVAnimationEvent_AnimationBegin", 2.0f);
                eventComp.FireEvent(e);
            }
            
            // Set before the save request below, so the blob records the building as finished.
            Complete = true;
            
            SVDataScript sv = this.GetComponent<SVDataScript>();
            if(sv != null)
            {
                // Listeners such as TriggerQuestOnBuildingComplete see Complete already true at
                // this point.
                SVGameNotifications.RaiseBuildingConstructionComplete(sv.ProtoInstanceName);
            }

            ToggleRenderers(gameObject, true, _constructionSite);
            // Enable the completed state
            this.gameObject.SetActive(true);

            SVGameManager.RequestSaveUserBlob();

            if (constructionSite != null && constructionSite.gameObject != null)
            {
                Destroy(constructionSite.gameObject);
            }
            // Re-enables the components that StartConstruction disabled.
            SVComponentUtil.EnableAllComponents(this.gameObject);
        }
    }

    void ToggleRenderers(GameObject target, bool on, GameObject excluded = null)
    {
        // Toggle the object itself
        Renderer renderer = target.GetComponent<Renderer>();
        if (renderer != null)
        {
            renderer.enabled = on;
        }

        // Toggle the children
        Renderer[] renderers = target.GetComponentsInChildren<Renderer>(true);
        foreach (Renderer r in renderers)
        {
            // Renderers under excluded are skipped, so toggling the building leaves the site's own
            // renderers as they are; IsChildOf is also true for the excluded transform itself.
            if ((excluded == null) || (r.transform.IsChildOf(excluded.transform) == false))
            {
                r.enabled = on;
            }
        }
    }
}
