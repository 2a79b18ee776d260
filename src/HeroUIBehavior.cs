/*
 * Plays idle animations on a hero through an AnimationPlayer. A Setup overload resolves a default
 * clip and optional extras, then PlayNextAnim starts one and schedules the next time. Update
 * replays a random extra once that time passes. Each extra returns to the default after a short
 * random delay. Nothing plays until Init has found a player.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HeroUIBehavior : MonoBehaviour
{
    public List<string> AnimationNames = new List<string>();
    public string DefaultAnimation;

    public AnimationPlayer _animPlayer;
    public List<AnimationClip> _animationOverrides = new List<AnimationClip>();
    public float MinRangeSeconds = 3f;
    public float MaxRangeSeconds = 6f;
    /// <summary>
    /// Cached override count, refreshed only in Awake and Init.
    /// </summary>
    private int _overrideCount = 0;
    private const string ANIM_ENUM_SUFFIX = "_01";

    public Vector3 POIUIDragRotation = Vector3.zero;

    public Vector3 POIUIAttachRotation = Vector3.zero;
    
    private void Awake()
    {
        _overrideCount = _animationOverrides.Count;
    }
    
    private DateTime _nextTime;

    private bool _inited = false;
 
    private bool Init()
    {
        this.AnimationNames.Clear();
        this.DefaultAnimation = null;

        if (_animPlayer == null)
            _animPlayer = GetComponent<AnimationPlayer>();
        
        if (_animPlayer == null)
            return false;
        _overrideCount = _animationOverrides.Count;
        _inited = true;
        return true;
    }

    /// <summary>
    /// An override at the enum's integer index wins when present and non-null; otherwise the
    /// lower-cased enum text plus "_01" is used, so "Idle" gives "idle_01".
    /// </summary>
    private string FindAnimById(FarmHandAnim animId)
    {
        string animName = null;

        if  (_overrideCount > 0 
             && (int)animId < _overrideCount 
             && _animationOverrides[(int)animId] != null) 
        {
            animName  = _animationOverrides[(int)animId].name;
        }
        
        if ( animName == null )
            animName = WellezoConvert.ToStringInvariant(animId).ToLower() + ANIM_ENUM_SUFFIX;

        return animName;
    }
    
    public void Setup(FarmHandAnim defaultAnim)
    {        
        if (!Init())
            return;

        DefaultAnimation = FindAnimById(defaultAnim);

        // If currently playing another anim, don't start a new one
        if (!_animPlayer.IsWaitingForFinish(DefaultAnimation))
            PlayNextAnim(false);
    }

    public void Setup(string defaultAnim, params string[] args)
    {
        if (!Init())
            return;

        DefaultAnimation = defaultAnim;

        // Init cleared the list, so repeated calls replace the extras rather than append to them.
        if (DefaultAnimation != null)
            foreach (var arg in args)
                AnimationNames.Add(arg);

        PlayNextAnim(false);
    }

    private void ReturnToDefault()
    {
        StartCoroutine(this.DelayAndReturnToDefault());
    }

    IEnumerator DelayAndReturnToDefault()
    {
        // Waits 0.5 to 1.5 seconds before cross-fading back to the default clip.
        yield return new WaitForSeconds(UnityEngine.Random.Range(0.5f, 1.5f));
        _animPlayer.CrossFade(DefaultAnimation, true, float.NegativeInfinity, 0.025f);
    }

    private void PlayNextAnim(bool randomize = false)
    {
        if (_animPlayer != null)
        {
            float playRandomizeTime = 0;

            // Integer Range excludes 4, so the offset is 0, 0.2, 0.4 or 0.6.
            if (randomize)
                playRandomizeTime = UnityEngine.Random.Range(0, 4) * 0.2f;

            if (AnimationNames.Count > 0)
            {
                int i = UnityEngine.Random.Range(0, AnimationNames.Count);
                _animPlayer.CrossFade(AnimationNames[i], true, playRandomizeTime, 0.1f, this.ReturnToDefault);
            }
            else if (DefaultAnimation != null)
            {
                _animPlayer.CrossFade(DefaultAnimation, true, playRandomizeTime, 0.025f);
            }
        }

        // The range plus 2 is truncated to whole seconds: with the defaults 3 and 6 it gives 5 to
        // 8 seconds, for example (int)(3.7 + 2) = 5.
        _nextTime = SVDateTime.Now.AddSeconds((int)(UnityEngine.Random.Range(MinRangeSeconds, MaxRangeSeconds) + 2f));
    }

    private void OnEnable()
    {
        if (_inited)
            PlayNextAnim(true);
    }

    private void Update()
    {
        // With no extras the timer is ignored.
        if (AnimationNames.Count == 0)
            return;

        if (SVDateTime.Now >= _nextTime)
            PlayNextAnim();
    }
}
