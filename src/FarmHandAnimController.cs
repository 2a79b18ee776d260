/*
 * Places and animates a farm hand's character model according to the hero's state. Awake builds
 * the character, reusing an introduction character if one exists and otherwise instantiating the
 * prefab. UpdateLocation reparents it to a ruin slot, a hero house position or a hay bale, tweens
 * its scale to match the render flag, and calls SelectTend to start a tend chain through
 * FarmTendController. Ruin events re-run UpdateLocation for this hero's location, and a
 * once-per-second Update handles visibility for expired and dispatched heroes.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public class FarmHandAnimController : MonoBehaviour
{
    /// <summary>
    /// Duration in seconds of the scale tween used when showing or hiding the character.
    /// </summary>
    const float RENDER_TOGGLE_TIME = 0.3f;

    /// <summary>
    /// If reparenting moves the character farther than this in world units, its running particle
    /// effects are stopped at once.
    /// </summary>
    public const float MOVE_KILL_PARTICLE_DIST = 0.1f;

    // Hero Behavior
    HeroBehavior _farmHand;

    // Pos
    GameObject _farmHandPos;

    // Animation Controller
    FarmTendController _tendController;

    // Character
    GameObject _characterObject;
    /// <summary>
    /// Prefab local scale, restored after each tween; _characterScale0 is the near-zero scale that
    /// show tweens start from and hide tweens end at.
    /// </summary>
    AnimationPlayer _characterAnimation;
    Vector3 _characterScale;
    Vector3 _characterScale0 = new Vector3(0.01f, 0.01f, 0.01f);

    // Tween
    ZTween.Sequence _scaleTweener = ZTween.CreateSequence(true);

    /// <summary>
    /// When set, and the chosen position's HeroHouse contains an introduce script, SelectTend picks
    /// the Introduce tend type.
    /// </summary>
    public bool IntroductionFlag { get; set; }

    public GameObject GetCharacter() { return _characterObject; }

    /// <summary>
    /// A dispatched hero stays hidden even when visible is true.
    /// </summary>
    public void SetVisibility(bool visible)
    {
        if(_characterObject != null) {
            HeroState state = _farmHand.CurrentState;
            _characterObject.SetActive(visible && !(state == HeroState.DISPATCHED));
        }
    }

    void Awake()
    {
        _farmHand = GetComponent<HeroBehavior>();
        _tendController = GetComponent<FarmTendController>();
        if(_tendController == null) {
            // Adding the component when it is missing keeps _tendController non-null for the
            // StopAll and Setup calls below.
            _tendController = gameObject.AddComponent<FarmTendController>();
        }

        if(_characterObject != null)
        {
            Destroy(_characterObject);
            _characterObject = null;
        }

        string heroHouseName = _farmHand.ProtoData.GetVisual();
        GameObject prefab = SVAssetManager.Load<GameObject>(heroHouseName);

        // The scale comes from the prefab even when the introduction character is reused, so both
        // sources end up at the same scale.
        _characterScale = prefab.transform.localScale;

        _characterObject = IntroduceFarmHand.GetCharacterObjectForGame(_farmHand.ProtoData.id);
        if (_characterObject == null) {
            _characterObject = Instantiate(prefab);
        }

        // With no character, setup stops here and UpdateLocation later returns early.
        if(_characterObject == null) return;
        _characterObject.transform.parent = gameObject.transform;
        _characterObject.transform.localPosition = Vector3.zero;
        _characterObject.transform.localScale = _characterScale;

        _characterAnimation = _characterObject.GetComponent<AnimationPlayer>();
        if(_characterAnimation == null) return;
    }

    /// <summary>
    /// Both events are static, so OnDestroy removes these handlers again; otherwise they would keep
    /// calling into a destroyed component.
    /// </summary>
    void Start()
    {
        RuinBehavior.AdventureDoobered += AdventureDooberedCallback;
        RuinBehavior.RuinBehaviorRegistered += HandleRuinBehaviorRegistered;
    }

    void OnDestroy()
    {
        if (_characterObject != null) Destroy(_characterObject);
        _characterObject = null;
        
        RuinBehavior.AdventureDoobered -= AdventureDooberedCallback;
        RuinBehavior.RuinBehaviorRegistered -= HandleRuinBehaviorRegistered;
    }

    void AdventureDooberedCallback(string protoId) {
        // Re-places the character only when the event concerns the location this hero is at.
        if(_farmHand.LocationId == protoId) UpdateLocation();
    }

    void HandleRuinBehaviorRegistered(string locationId) {
        if (_farmHand != null && _farmHand.LocationId == locationId) UpdateLocation();
    }

    void StopAll()
    {
        _tendController.StopAll();
    }

    /// <summary>
    /// Deactivates the character and parks it at this object's origin with no rotation.
    /// </summary>
    public void HideCharacter()
    {
        GameObject character = GetCharacter();
        if(character != null) {
            character.SetActive(false);
            character.transform.parent = gameObject.transform;
            character.transform.localPosition = Vector3.zero;
            character.transform.localRotation = Quaternion.identity;
        }
    }

    public void UpdateLocation()
    {
        // Any running tend chain is stopped first; SelectTend starts a new one once a position is
        // found.
        StopAll();
        HeroManager hm = HeroManager.Instance;
        if(hm == null || _farmHand == null || _characterObject == null) return;

        string id = _farmHand.LocationId;

        // Cleared so that a position from an earlier state is never reused; if it stays null, the
        // final branch hides the character.
        _farmHandPos = null;
        HeroState state = _farmHand.CurrentState;

        GameObject character = GetCharacter();

        // FarmHand Dispatched -> Hide
        if(state == HeroState.DISPATCHED)
        {
            character.SetActive(false);
        }
        else
        {
            // FarmHand Busy
            if(state == HeroState.BUSY)
            {
                RuinBehavior ruin = hm.GetRuin(id);

                if(ruin != null)
                {
                    HeroType heroType = _farmHand.ProtoData.heroType;
                    // While the ruin is ready to collect or doobering, non-collectible heroes take
                    // a Hero slot instead of their own type.
                    if (ReadyToCollect() && heroType != HeroType.Collectible)
                    {
                        heroType = HeroType.Hero;
                    }
                    List<string> heroes = hm.GetHeroesAtLocation(_farmHand.LocationId);
                    // Slot index is this hero's place in the location's hero list, e.g. 2 for the
                    // third hero. Collectible heroes instead use their proto id's place among the
                    // heroes collected for this POI.
                    int pos = heroes.IndexOf(_farmHand.UniqueId);
                    if(_farmHand.ProtoData.heroType == HeroType.Collectible)
                        pos = hm.GetCollectedHeroesForPOI(_farmHand.LocationId).IndexOf(_farmHand.ProtoData.id);
                    _farmHandPos = ruin.GetPositionForType(heroType,pos,_farmHand.ProtoData);
                }
            }
            // FarmHand Idle
            else
            {
                if(_farmHand.IsPlayers)
                {
                    HeroHouse heroHouse = HeroManager.Instance.GetHouse(_farmHand.ProtoData.heroHouse);
                    if(heroHouse != null && heroHouse.FarmHand_Positions != null)
                    {
                        // An idle player hero uses LocationIndex to pick a slot in its house's
                        // FarmHand_Positions.
                        int pos = _farmHand.LocationIndex;
                        if(pos >= 0 && pos < heroHouse.FarmHand_Positions.Count)
                        {
                            _farmHandPos = heroHouse.FarmHand_Positions[pos];
                            SVAttachUI attachComp = _farmHandPos.GetComponent<SVAttachUI>();
                            if(attachComp != null) {
                                // The attached UI at the slot is shown only while the hero's
                                // render flag is on.
                                attachComp.SetShow(_farmHand.RenderFlag);
                            }
                        }
                        else if(heroHouse != null && heroHouse.FarmHand_Positions.Count > 0)
                        {
                            // When the index is out of range, the character is snapped to the
                            // first position. _farmHandPos stays null here, so the final branch
                            // below still hides it.
                            Vector3 oldCharacterPosition = character.transform.position;
                            character.transform.parent = heroHouse.FarmHand_Positions[0].transform;
                            character.transform.localPosition = Vector3.zero;
                            character.transform.localRotation = Quaternion.identity;

                            float dist = Vector3.Distance(character.transform.position, oldCharacterPosition);
                            if(dist > MOVE_KILL_PARTICLE_DIST) {
                                ParticleSystemAnimationEvent particleSystemAnimationEvent = character.GetComponent<ParticleSystemAnimationEvent>();
                                if (particleSystemAnimationEvent != null) particleSystemAnimationEvent.StopAllNow();
                            }
                        }
                    }
                }
                else 
                {
                    // Non-player hands take their slot from the static HayBales array, using the
                    // same bounds check.
                    if(HeroHouse.HayBales != null)
                    {
                        int pos = _farmHand.LocationIndex;
                        if(pos >= 0 && pos < HeroHouse.HayBales.Length) {
                            _farmHandPos = HeroHouse.HayBales[pos].FarmHand_Position;
                        }
                    }
                }
            }
             
            if(_farmHandPos != null)
            {
                Vector3 oldCharacterPosition = character.transform.position;
                character.transform.parent = _farmHandPos.transform;
                character.transform.localPosition = Vector3.zero;
                character.transform.localRotation = Quaternion.identity;

                // Distance is measured in world space after reparenting, e.g. a slot 0.5 units
                // away exceeds 0.1, so particles are stopped.
                float dist = Vector3.Distance(character.transform.position, oldCharacterPosition);
                if(dist > MOVE_KILL_PARTICLE_DIST) {
                    ParticleSystemAnimationEvent particleSystemAnimationEvent = character.GetComponent<ParticleSystemAnimationEvent>();
                    if (particleSystemAnimationEvent != null) particleSystemAnimationEvent.StopAllNow();
                }

                if (character.activeSelf != _farmHand.RenderFlag)
                {
                    // Reset cancels any earlier tween so two tweens never drive the scale at once.
                    _scaleTweener.Reset();
                    if(_farmHand.RenderFlag)
                    {
                        // Showing starts from 0.01 scale and grows to the prefab scale over 0.3 s.
                        // Hiding shrinks the character, and only deactivates it in onComplete once
                        // the tween ends.
                        character.transform.localScale = _characterScale0;
                        character.SetActive(true);
                        _scaleTweener.ScaleTo(character, _characterScale, RENDER_TOGGLE_TIME, ZTween.Ease.EaseOutExpo, startTime: 0.0f, onComplete: ((data) =>
                        {
                            character.transform.localScale = _characterScale;
                        }));

                    }
                    else
                    {
                        character.transform.localScale = _characterScale;
                        _scaleTweener.ScaleTo(character, _characterScale0, RENDER_TOGGLE_TIME, ZTween.Ease.EaseOutExpo, startTime: 0.0f, onComplete: ((data) =>
                        {
                            character.SetActive(false);
                        }));
                    }
                }
                else
                {
                    // Active state already matches the render flag, so the scale is snapped back
                    // with no tween.
                    _scaleTweener.Reset();
                    character.transform.localScale = _characterScale;
                    character.SetActive(_farmHand.RenderFlag);
                }
                SelectTend();

                if(ReadyToCollect())
                {
                    // Characters at a ruin that is ready to collect face a fixed 220 degrees about
                    // the vertical axis.
                    character.transform.rotation = Quaternion.AngleAxis(220.0f, Vector3.up);

                    if(_tendController.IsRunning())
                    {
                        List<string> heroes = hm.GetHeroesAtLocation(_farmHand.LocationId);
                        int heroIndex = heroes.IndexOf(_farmHand.UniqueId);
                        // Staggers the tend animation by the hero's share of the location's list,
                        // e.g. index 1 of 4 heroes gives an offset of 0.25.
                        float timeOffset = (float)heroIndex / (float)heroes.Count;
                        _tendController.SetOffset(timeOffset);
                    }
                }
            }
            else
            {
                _scaleTweener.Reset();
                character.SetActive(false);
            }
        }
    }

    /// <summary>
    /// True only for a busy hero whose ruin exists and is either ready to collect or currently
    /// doobering.
    /// </summary>
    private bool ReadyToCollect()
    {
        bool readyToCollect = false;
        if (_farmHand.CurrentState == HeroState.BUSY)
        {
            RuinBehavior ruin = HeroManager.Instance.GetRuin(_farmHand.LocationId);
            if (ruin != null)
            {
                if (ruin.ReadyToCollect() || ruin.IsDoobering)
                {
                    readyToCollect  = true;
                }
            }
        }
        return readyToCollect;
    }

    private void SelectTend()
    {
        // Captured before StopAll, because Setup receives whether a chain was already running.
        bool wasRunning = _tendController.IsRunning();
        StopAll();

        // Select Start Position
        HeroHouse heroHouse = null;
        if (_farmHandPos != null)
        {
            heroHouse = _farmHandPos.GetComponent<HeroHouse>();
        }

        TendType tendType;
        if(ReadyToCollect())
        {
            RuinBehavior ruin = HeroManager.Instance.GetRuin(_farmHand.LocationId);
            // The ruin is non-null here, because ReadyToCollect returns true only after finding a
            // ruin for this location.
            if(ruin.IsDoobering)
            {
                tendType = TendType.Doober;
            }
            else
            {
                tendType = TendType.Done;
            }
        }
        else
        {
            if (IntroductionFlag && heroHouse != null && heroHouse.ContainsIntroduceScript)
            {
                tendType = TendType.Introduce;
            }
            else
            {
                tendType = TendType.Default;
            }	
        }

        FarmTendStart farmTendStart = null;
        if (_farmHandPos != null)
        {
            farmTendStart = FarmTendStart.Find(_farmHandPos, _farmHand.ProtoData, tendType);
        }

        // If no Start Position, do special checks and provide.
        if(farmTendStart == null)
        {
            if(_farmHand.CurrentState == HeroState.BUSY)
            {
                RuinBehavior ruin = HeroManager.Instance.GetRuin(_farmHand.LocationId);
                if(ruin != null)
                {
                    GameObject animationSet = ruin.DefaultTends;
                    if (tendType == TendType.Done) animationSet = ruin.DoneTends;
                    else if (tendType == TendType.Doober) animationSet = ruin.DooberTends;
                    
                    if(animationSet != null)
                    {
                        // Every FarmTendStart in the Done or Doober set is stamped with the
                        // requested type before Find searches that set for the same type.
                        if (tendType == TendType.Done || tendType == TendType.Doober)
                        {
                            var tends = animationSet.GetComponents<FarmTendStart>();
                            foreach(FarmTendStart tend in tends)
                            {
                                tend.tendType = tendType;
                            }
                        }
                        farmTendStart = FarmTendStart.Find(animationSet, _farmHand.ProtoData, tendType);
                    }
                }
            }
            else if(_farmHand.IsPlayers)
            {
                HeroHouse heroHouse_ = HeroManager.Instance.GetHouse(_farmHand.ProtoData.heroHouse);
                if(heroHouse_ != null)
                {
                    farmTendStart = FarmTendStart.Find(heroHouse_.gameObject, _farmHand.ProtoData, tendType);
                }
            }
        }

        // If Found Start, Tween to Start and Start Chain
        if(farmTendStart != null)
        {		
            // Without a start, no chain is set up and the tend controller stays stopped.
            _tendController.Setup(_characterAnimation, farmTendStart, !wasRunning);
        }
    }

    /// <summary>
    /// Starts at the DateTime default, so the first Update runs the check at once.
    /// </summary>
    DateTime nextNonTendingAnimUpdate;
    void Update()
    {
        if(SVDateTime.Now >= nextNonTendingAnimUpdate)
        {
            // Throttles the state check to once per second of SVDateTime.
            nextNonTendingAnimUpdate = SVDateTime.Now.AddSeconds(1.0f);

            UpdateNonTendingAnimation();
        }
    }

    void UpdateNonTendingAnimation()
    {
        // Only expired and dispatched heroes change visibility here; other states are left to
        // UpdateLocation.
        switch(_farmHand.CurrentState)
        {
            case HeroState.EXPIRED: _farmHand.SetVisibility(true); break;
            case HeroState.DISPATCHED: _farmHand.SetVisibility(false); break;
            case HeroState.IDLE: break;
            case HeroState.BUSY: break;
            case HeroState.SAD: break;
        }
    }
}
