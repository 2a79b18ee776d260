/*
 * Plays a squash-and-bulge vertex animation on the renderers under this object when the
 * tap-delight event arrives. Start subscribes to each EventComponent on this transform and its
 * ancestors, then measures the renderers' bounds. A tap swaps each renderer's shared materials for
 * animated copies from VertexAnimatorManager.Instance. A coroutine then pushes curve-driven
 * parameters into those materials every frame and notifies the listeners, and when it ends the
 * original materials are swapped back. The measured size, elapsed time and last parameter vector
 * are shared with OnAnimationRefresh, so it can re-enable materials and reapply current values
 * mid-animation.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class VertexAnimatorComponent : MonoBehaviour {

    public enum AnimationSize {
        Small,
        Medium,
        Large
    };

    /// <summary>
    /// Chooses which of the manager's Small, Medium or Large sets GetAnimationData returns; any
    /// other value yields null.
    /// </summary>
    public AnimationSize animationSize = AnimationSize.Medium;

    /// <summary>
    /// Starts empty so loops over it do nothing before SetupRenderers fills it.
    /// </summary>
    Renderer[] _renderers = new Renderer[0];

    List<EventComponent> _eventComponents = new List<EventComponent>();

    /// <summary>
    /// Floor for the highest world-space top found by SetupRenderers. Only bounds reaching above
    /// 0.1 raise it, and rescans never lower it.
    /// </summary>
    float _maxHeight = 0.1f;
    /// <summary>
    /// Duration of the last tap animation; OnAnimationRefresh passes a value of -1 through
    /// unchanged instead of computing a remaining time.
    /// </summary>
    float _animationDuration;

    /// <summary>
    /// Seconds elapsed in the running animation, clamped to its length by UpdateTime.
    /// </summary>
    float _currentAnimationTime;

    /// <summary>
    /// Last values sent to the shader: x height, y bottom offset, z height plus top offset, w bulge
    /// multiplier. OnAnimationRefresh reapplies them.
    /// </summary>
    Vector4 _squishParams = Vector4.zero;

    /// <summary>
    /// Largest horizontal extent, the greater of the x and z bounds sizes over all renderers; it
    /// sets the bulge strength.
    /// </summary>
    float _maxWidth;

    /// <summary>
    /// True while the renderers carry animated materials.
    /// </summary>
    bool _enabledAnimations;

    static string FV3_SHADER_SQUISH_PARAMS = "_FVSquishParams";

    void Start()
    {
        // Walks up to the root, so an EventComponent on any ancestor gets the listener. Each one
        // is kept for firing events and for removal in OnDestroy.
        for (var curTransform = transform; curTransform != null; curTransform = curTransform.parent) {
            var eventComponent = curTransform.GetComponent<EventComponent>();
            if (null != eventComponent) {
                eventComponent.AddListener("TapReactionEvent_TapDelight", OnTouchDelight);
                _eventComponents.Add(eventComponent);
            }
        }

        SetupRenderers();
    }

    public void OnDestroy()
    {
        for (int i = 0, eventCount = _eventComponents.Count; i < eventCount; ++i) {
            _eventComponents[i].RemoveListener("TapReactionEvent_TapDelight", OnTouchDelight);
        }
    }

    /// <summary>
    /// Collects renderers on this object and its children and grows the height and width maxima.
    /// The maxima never shrink, so rescans after renderers disappear keep the older, larger values.
    /// </summary>
    void SetupRenderers() {
        _renderers = GetComponentsInChildren<Renderer>();

        foreach (var renderer in _renderers) {
            // bounds.max.y is a world-space top, not the object's own height.
            float height = renderer.bounds.max.y;
            if (height > _maxHeight) {
                _maxHeight = height;
            }

            float width = Mathf.Max(renderer.bounds.size.x, renderer.bounds.size.z);
            if (width > _maxWidth) {
                _maxWidth = width;
            }
        }
    }

    /// <summary>
    /// Rescans renderers, and if animations are on, re-announces the animation and pushes the
    /// current parameters to the materials.
    /// </summary>
    void OnAnimationRefresh(EntityEvent e) {
        SetupRenderers();

        if (_enabledAnimations) {
            // With a duration of 1.75 and 0.5 seconds elapsed, the event carries -1.25.
            float eventTime = (_animationDuration != -1.0f) ? _currentAnimationTime - _animationDuration : _animationDuration;
            var animationEvent = FVAnimationEvent.CreateEvent("FVAnimationEvent_VertexAnimationBegin", eventTime);
            for (int i = 0, eventCount = _eventComponents.Count; i < eventCount; ++i) {
                _eventComponents[i].FireEvent(animationEvent);
            }

            // Gives any renderers found by the rescan animated materials before the parameters are
            // set.
            EnableAnimations();

            foreach (var r in _renderers) {
                if (r != null) {
                    var materials = r.sharedMaterials;
                    for (int i = 0, matCount = materials.Length; i < matCount; ++i) {
                        if (materials[i] != null) {
                            materials[i].SetVector(FV3_SHADER_SQUISH_PARAMS, _squishParams);
                        }
                    }
                }
            }
        }
    }

    public void OnTouchDelight(EntityEvent evt)
    {
        VertexAnimatorManager.VertexAnimations animData = GetAnimationData();
        VertexAnimatorManager.SquishAnimation anim = animData.touchDelight;

        _animationDuration = anim.duration;
        var animationEvent = FVAnimationEvent.CreateEvent("FVAnimationEvent_VertexAnimationBegin", _animationDuration);
        for (int i = 0, eventCount = _eventComponents.Count; i < eventCount; ++i) {
            _eventComponents[i].FireEvent(animationEvent);
        }

        // DisableAnimations runs when the animation completes, restoring the original materials.
        PlaySquishAnimation(anim, new Action(DisableAnimations));
    }

    void PlaySquishAnimation(VertexAnimatorManager.SquishAnimation anim, Action onAnimationFinished) {
        // Cancels a running animation, so a repeated tap restarts from zero; the cancelled run
        // never calls its callback.
        StopAllCoroutines();
        // squishStrength scales both the bottom and top offsets; bulge strength comes from the
        // measured width.
        StartCoroutine(UpdateSquishAnimation(anim.duration, anim.squishStrength, anim.bottomOffsetCurve, anim.squishStrength, anim.topOffsetCurve, anim.GetBulgeStrength(_maxWidth), anim.bulgeCurve, onAnimationFinished));
    }

    /// <summary>
    /// Advances by the frame delta, clamps, and returns progress from 0 to 1. With a length of 1.75
    /// and 0.875 seconds elapsed, it returns 0.5.
    /// </summary>
    float UpdateTime(float animationLength)
    {
        _currentAnimationTime += Time.deltaTime;
        if (_currentAnimationTime >= animationLength) {
            _currentAnimationTime = animationLength;
        }

        return _currentAnimationTime / animationLength;
    }

    IEnumerator UpdateSquishAnimation(float animationLength, float bottomOffset, AnimationCurve bottomCurve, float topOffset, AnimationCurve topCurve, float bulgeStrength, AnimationCurve bulgeCurve, Action onAnimationFinished)
    {
        _currentAnimationTime = 0;

        EnableAnimations();

        var updateEvent = FVAnimationEvent.CreateEvent("FVAnimationEvent_VertexUpdate", -1f);
        // The clamp makes the last pass evaluate the curves at exactly 1 before the loop ends.
        do {
            var time = UpdateTime(animationLength);

            var tBottomOffset = bottomOffset * bottomCurve.Evaluate(time);
            var tTopOffset = topOffset * topCurve.Evaluate(time);
            var tBulgeMult = bulgeStrength * bulgeCurve.Evaluate(time);

            for (int i = 0, eventCount = _eventComponents.Count; i < eventCount; ++i) {
                // One event object is reused for every listener and every frame, carrying the
                // bottom offset.
                updateEvent.payload = tBottomOffset;
                _eventComponents[i].FireEvent(updateEvent);
            }

            // With height 2, bottom 0.6, top 1 and bulge 0.4, the vector is (2, 0.6, 3, 0.4).
            _squishParams = new Vector4(_maxHeight, tBottomOffset, _maxHeight + tTopOffset, tBulgeMult);

            foreach (var r in _renderers) {
                if (r != null) {
                    var materials = r.sharedMaterials;
                    for (int i = 0, matCount = materials.Length; i < matCount; ++i) {
                        if (materials[i] != null) {
                            materials[i].SetVector(FV3_SHADER_SQUISH_PARAMS, _squishParams);
                        }
                    }
                } else if (null != onAnimationFinished) {
                    onAnimationFinished();
                    yield break;
                }
            }

            yield return null;

            // After the frame, rescans if any renderer was destroyed, so the next pass skips it.
            SanitizeRenderers();
        } while (_currentAnimationTime < animationLength);

        if (null != onAnimationFinished) {
            onAnimationFinished();
        }
    }

    /// <summary>
    /// Returns true only when a destroyed renderer was found and the list was rebuilt.
    /// </summary>
    bool SanitizeRenderers()
    {
        bool shouldReset = false;
        foreach (var renderer in _renderers) {
            if (renderer == null) {
                shouldReset = true;
                break;
            }
        }

        if (shouldReset) {
            SetupRenderers();
        }

        return shouldReset;
    }

    /// <summary>
    /// Animated copies are cached by material name, so renderers sharing a material also share one
    /// animated copy.
    /// </summary>
    void EnableAnimations()
    {
        SanitizeRenderers();

        foreach (var renderer in _renderers) {
            var newMats = new Material[renderer.sharedMaterials.Length];
            for (int i = 0; i < renderer.sharedMaterials.Length; ++i) {
                newMats[i] = VertexAnimatorManager.Instance.getAnimatedMaterial(renderer.sharedMaterials[i]);
            }
            renderer.sharedMaterials = newMats;
        }

        _enabledAnimations = true;
    }

    /// <summary>
    /// If SanitizeRenderers had to rescan, this call swaps no materials back but still clears the
    /// flag.
    /// </summary>
    void DisableAnimations()
    {
        if (!SanitizeRenderers()) {
            foreach (var renderer in _renderers) {
                var orig = new Material[renderer.sharedMaterials.Length];
                for (int i = 0; i < renderer.sharedMaterials.Length; ++i) {
                    orig[i] = VertexAnimatorManager.Instance.getOriginalMaterial(renderer.sharedMaterials[i]);
                }
                renderer.sharedMaterials = orig;
            }
        }

        _enabledAnimations = false;
    }

    VertexAnimatorManager.VertexAnimations GetAnimationData()
    {
        VertexAnimatorManager.VertexAnimations animData = null;
        switch (animationSize) {
            case AnimationSize.Large:
                animData = VertexAnimatorManager.Instance.LargeAnimations;
                break;
            case AnimationSize.Medium:
                animData = VertexAnimatorManager.Instance.MediumAnimations;
                break;
            case AnimationSize.Small:
                animData = VertexAnimatorManager.Instance.SmallAnimations;
                break;
            default:
                break;
        }

        return animData;
    }
}
