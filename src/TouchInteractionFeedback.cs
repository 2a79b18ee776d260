/*
 * Plays the feedback for a tap on a game object. It pulses the object's "onTap" animation
 * parameter, triggers its randomly appearing animators and runs any child tap-reaction effects.
 * When no child reaction has an effect, it falls back to an animation-begin event plus a
 * squash-and-stretch scale. It then plays the tap sound and moves the finger particle to the touch
 * point. During the squash, `PlaySimpleDeformationEffect` records the target and its scale and
 * starts the "TouchFeedback" animation. `LateUpdate` then applies the deformed scale while the
 * animation plays, and `AnimationEnded` restores the scale.
 */
using System.Collections;
using UnityEngine;
using Wellezo.Core.Util;

public class TouchInteractionFeedback : MonoBehaviour
{
    public Vector2 DeformScale;
    public GameObject SparkleParticlePrefab_small;
    public GameObject SparkleParticlePrefab_medium;
    public GameObject SparkleParticlePrefab_large;
    public ParticleSystem FingerParticle;
    public const string IGNORE_TAP_REACT_TAG = "NoTapReaction";
    public const string CUSTOM_TAP_REACT_TAG = "CustomTapReaction";
    
    void Start ()
    {
        // Start registers this instance on `DooberHelper`.
        DooberHelper.Instance.touchInteractionFeedback = this;
        _anim = GetComponent<Animation>();
	}
    
    IEnumerator AnimParamsTapEffect(FarmStateParams animParams)
    {
        // "onTap" stays at 1 for half a second and then returns to 0.
        animParams.SetValue("onTap", 1);
        yield return new WaitForSeconds(0.5f);
        animParams.SetValue("onTap", 0);
    }
    
    public void PlayEffect(Vector2 screenPos, GameObject go)
    {
        if (go == null) 
        {
            return;
        }

        FarmStateParams animParams = go.GetComponent<FarmStateParams>();
        if (animParams != null)
        {
            StartCoroutine(AnimParamsTapEffect(animParams));
        }

        //randomly appearing animations
        RandomlyAppearingAnimator[] animsToTap = go.GetComponents<RandomlyAppearingAnimator>();
        if (animsToTap != null)
        {
            foreach (RandomlyAppearingAnimator animToTap in animsToTap)
            {
                animToTap.TapEffect();
            }
        }
        
        TapReactionBehaviour[] tapReactionBehaviours = go.GetComponentsInChildren<TapReactionBehaviour>();
        // Any child `TapReactionBehaviour` that has an effect turns off the default feedback
        // below.
        bool doPlayDefaultEffect = true;
        if (tapReactionBehaviours != null && tapReactionBehaviours.Length > 0)
        {
            for (int i=0; i<tapReactionBehaviours.Length; i++)
            {
                TapReactionBehaviour trb = tapReactionBehaviours[i];
                if (trb.existsEffect())
                {
                    trb.PlayEffect();
                    EventComponent eventComp = trb.gameObject.GetComponent<EventComponent>();
                    if (eventComp != null)
                    {
                        // The same animation-begin event as the default path, fired on the
                        // reacting child's own object.
                        FVAnimationEvent animEvent = FVAnimationEvent.CreateEvent("FVAnimationEvent_AnimationBegin", 2f);
                        eventComp.FireEvent(animEvent);
                    }
                    doPlayDefaultEffect = false;
                }
            }
        }

        // The "NoTapReaction" tag skips only the default feedback; the sound and finger particle
        // below still play.
        if (doPlayDefaultEffect && go.tag != IGNORE_TAP_REACT_TAG)
        {
            EventComponent eventComp = go.GetComponent<EventComponent>();
            if (eventComp != null)
            {
                FVAnimationEvent animEvent = FVAnimationEvent.CreateEvent("FVAnimationEvent_AnimationBegin", 2f);
                eventComp.FireEvent(animEvent);
            }
            
            PlaySimpleDeformationEffect(go);
        }
        
        // Do sounds
        TapReactionSound tapReactionSound = go.GetComponent<TapReactionSound>();
        if (tapReactionSound != null)
        {
            tapReactionSound.PlaySound();
        }

        if (FingerParticle != null && UICamera.currentCamera != null)
        {
            // The touch point arrives in screen coordinates and is placed in the world through the
            // UI camera.
            FingerParticle.transform.position =  UICamera.currentCamera.ScreenToWorldPoint(screenPos);
            FingerParticle.Play();
        }
    }

    public void PlaySimpleDeformationEffect(GameObject go)
    {
        // A running deformation is ended first. This restores the previous target's scale, so the
        // scale captured next is never an already deformed one.
        if (_effectsPlaying)
        {
            AnimationEnded();
        }

        _effectsPlaying = true;

        _targetTransform = go.transform;
        _oldScale = _targetTransform.localScale;
        _anim.Play("TouchFeedback");
    }

    void LateUpdate()
    {
        if (_targetTransform != null && _anim.isPlaying)
        {
            // The scale is set in `LateUpdate` while the animation plays, as the stored scale
            // times `DeformScale`. For example, (1, 1, 1) with `DeformScale` (1.2, 0.8) gives
            // (1.2, 0.8, 1).
            _targetTransform.localScale = Vector3.Scale(_oldScale, new Vector3(DeformScale.x, DeformScale.y, 1));
        }
    }

    public void AnimationEnded()
    {
        // Clearing the target stops `LateUpdate` from applying the deformed scale again.
        if (_targetTransform != null)
        {
            _targetTransform.localScale = _oldScale;
            _targetTransform = null;
        }
        _effectsPlaying = false;
    }

    private Transform _targetTransform;
    private Vector3 _oldScale;
    private bool _effectsPlaying;
    private Animation _anim;
}
