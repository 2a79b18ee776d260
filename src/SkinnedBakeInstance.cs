/*
 * Registers a skinned mesh renderer with the shared bake manager once the renderer first becomes
 * visible. It unregisters the renderer on disable. Enabling starts a coroutine that checks
 * visibility every frame. Disabling either removes a registered renderer or cancels a wait that is
 * still pending.
 */
using UnityEngine;
using System.Collections;

public class SkinnedBakeInstance : MonoBehaviour
{
    private SkinnedMeshRenderer _renderer;

    private bool _hasBeenBaked = false;

    private bool CanPerformBakingUpdates
    {
        get
        {
            return _hasBeenBaked && SkinnedBakeManager.Instance != null;
        }
    }

    private void Awake()
    {
        _renderer = GetComponent<SkinnedMeshRenderer>();
        if (_renderer == null)
        {
            enabled = false;
            // Without a SkinnedMeshRenderer there is nothing to register, so the component removes
            // itself.
            Destroy(this);
            return;
        }
    }

    private void TryStartBaking()
    {
        StartCoroutine(BakeWhenVisible());
    }

    private IEnumerator BakeWhenVisible()
    {
        if (_renderer != null)
        {
            while (_renderer.isVisible == false)
            {
                yield return null;
            }

            SkinnedBakeManager.Instance.AddRenderer(_renderer);
            _hasBeenBaked = true;
        }
    }

    private void OnEnable()
    {
        if (_hasBeenBaked == false)
        {
            StopAllCoroutines();
            TryStartBaking();
        }
    }

    private void OnDisable()
    {
        // Only a renderer that finished registering, while a manager still exists, is removed;
        // otherwise a coroutine that is still waiting is cancelled.
        if (CanPerformBakingUpdates == true)
        {
            SkinnedBakeManager.Instance.RemoveRenderer(_renderer);
            _hasBeenBaked = false;
        }
        else
        {
            StopAllCoroutines();
        }
    }
}
