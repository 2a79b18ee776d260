using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Groups renderers that share one set of materials. Add, Remove and Reenable only queue changes;
/// UpdateBatch applies removals before additions, so a renderer queued both ways never ends up in
/// both lists.
/// </summary>
public class SkinnedBakeBatch : MonoBehaviour
{
    private const string COMBINED_MESH_NAME_PREFIX = "skinned_batch_";

    private SkinnedMeshRenderer _combinedRenderer;
    private List<SkinnedMeshRenderer> _allRenderers = new List<SkinnedMeshRenderer>();
    private List<SkinnedMeshRenderer> _renderersToRemove = new List<SkinnedMeshRenderer>();
    private List<SkinnedMeshRenderer> _renderersToAdd = new List<SkinnedMeshRenderer>();
    private HashSet<SkinnedMeshRenderer> _disabledRenderers = new HashSet<SkinnedMeshRenderer>();
    
    private bool _isDestroyed = false;

    /// <summary>
    /// Splitting every renderer out on disable lets them draw on their own while the batch is
    /// inactive; OnEnable joins them back.
    /// </summary>
    private void OnDisable()
    {
        if (_combinedRenderer != null && _allRenderers != null && _allRenderers.Count > 0)
        {
            UncombineSkinnedMeshRenderers(_allRenderers.ToArray());
        }
    }

    private void OnDestroy()
    {
        // Once set, every public method returns at once, so calls arriving during teardown change
        // nothing.
        _isDestroyed = true;
    }

    private void OnEnable()
    {
        // Re-merges only if a combined renderer was built before; a batch that never combined
        // waits for UpdateBatch.
        if (_combinedRenderer != null && _allRenderers != null && _allRenderers.Count > 0)
        {
            Combine();
        }
    }

    public int GetNumRenderers() { return _allRenderers.Count; }

    /// <summary>
    /// Update the rendered sprites based on any additions, removals, disables or re-enables
    /// that need to happen. This modifies _combinedRenderer.
    /// </summary>
    public void UpdateBatch()
    {
        if (_isDestroyed) { return; }
        
        // Counts are read before processing, so queue sizes stay fixed while the loops run.
        int numToAdd = _renderersToAdd.Count;
        int numToRemove = _renderersToRemove.Count;

        if (numToRemove > 0)
        {
            // Uncombining runs while the renderers are still in _allRenderers, before
            // RemoveInternal drops them.
            UncombineSkinnedMeshRenderers(_renderersToRemove.ToArray());
            
            for (int i = 0; i < numToRemove; ++i)
            {
                RemoveInternal(_renderersToRemove[i]);
            }
            _renderersToRemove.Clear();
        }
        
        if (numToAdd > 0)
        {
            for (int i = 0; i < numToAdd; ++i)
            {
                AddInternal(_renderersToAdd[i]);
            }
            _renderersToAdd.Clear();

            // Combine runs only when something was added; removals alone only uncombine the
            // removed renderers.
            Combine();
        }
    }

    /// <summary>
    /// Add the skinned mesh renderer to the rendered sprites to the list of batched renderers.
    /// </summary>
    /// <remarks>Changes will take effect on the next call to UpdateBatch().</remarks>
    public void Add(SkinnedMeshRenderer renderer)
    {
        if (_isDestroyed) { return; }
        
        // A queued removal is cancelled rather than re-added, so the renderer stays in
        // _allRenderers untouched.
        if (_renderersToRemove.Contains(renderer))
        {
            // If it's already marked for removal, we just need to undo that. We don't need to add it.
            _renderersToRemove.Remove(renderer);
            return;
        }
        
        // If the renderer is already in the batch or marked for being added, there's nothing for us to do.
        if (_allRenderers.Contains(renderer) || _renderersToAdd.Contains(renderer)) { return; }
        
        _renderersToAdd.Add(renderer);
    }

    /// <summary>
    /// Add the skinned mesh renderer to the rendered sprites to the internal list of rendered renderers.
    /// </summary>
    private void AddInternal(SkinnedMeshRenderer renderer)
    {
        if (_isDestroyed) { return; }
        
        _allRenderers.Add(renderer);
    }

    /// <summary>
    /// Remove the skinnedmesh renderer to the rendered sprites from the list of batched renderers.
    /// </summary>
    /// <remarks>Changes will take effect on the next call to UpdateBatch().</remarks>
    public void Remove(SkinnedMeshRenderer renderer)
    {
        if (_isDestroyed) { return; }
        
        if (_renderersToAdd.Contains(renderer))
        {
            // If it's already marked for addition, we just need to undo that.
            _renderersToAdd.Remove(renderer);
            return;
        }
        
        // If the renderer isn't in our list, we can't remove it, so just keep pushing along.
        if (!_allRenderers.Contains(renderer)) { return; }
        
        // If it's already marked for removal still, leave it in that loop.
        if (_renderersToRemove.Contains(renderer)) { return; }
        
        _renderersToRemove.Add(renderer);
    }

    /// <summary>
    /// Remove the skinnedmesh renderer to the rendered sprites from the internal list of rendered renderers.
    /// </summary>
    private void RemoveInternal(SkinnedMeshRenderer renderer)
    {
        if (_isDestroyed) { return; }
        
        bool wasRemoved = _allRenderers.Remove(renderer);
    }

    /// <summary>
    /// This is explicit disabling the renderer from being actively rendered.
    /// </summary>
    /// <remarks>Changes will take effect on the next call to UpdateBatch().</remarks>
    public void Disable(SkinnedMeshRenderer renderer)
    {
        if (_isDestroyed) { return; }
        
        // Duplicate disables are ignored, so one Reenable undoes any number of Disable calls.
        if (_disabledRenderers.Contains(renderer))
        {
            return;
        }
        // A renderer still waiting to be added is dropped from the queue, not marked disabled; it
        // is neither batched nor tracked afterwards.
        if (_renderersToAdd.Contains(renderer))
        {
            _renderersToAdd.Remove(renderer);
            return;
        }

        _disabledRenderers.Add(renderer);

        TemporarilyUnbatchSkinnedMeshRenderer(renderer);
    }

    /// <summary>
    /// The renderer has been re-enabled, re-add it to the batch.
    /// </summary>
    /// <remarks>Changes will take effect on the next call to UpdateBatch().</remarks>
    public void Reenable(SkinnedMeshRenderer renderer)
    {
        if (_isDestroyed) { return; }
        
        // If for some reason, we didn't know about this renderer at all, we should add it.
        if (_allRenderers.Contains(renderer) == false && _renderersToAdd.Contains(renderer) == false)
        {
            _disabledRenderers.Remove(renderer);
            Add(renderer);
            return;
        }

        _disabledRenderers.Remove(renderer);
        
        RebatchSkinnedMeshRenderer(renderer);
    }

    /// <summary>
    /// Re-assemble the _combinedRenderer from our singular mesh and materials from our renderers.
    /// </summary>
    public void Combine()
    {
        if (_isDestroyed) { return; }
        
        if (_allRenderers.Count > 0)
        {
            // The first renderer names this object and gives the combined renderer its materials;
            // later renderers have the same materials because the manager groups them by material
            // key.
            if (_combinedRenderer == null)
            {
                gameObject.name = COMBINED_MESH_NAME_PREFIX + _allRenderers[0].sharedMaterial.name;
                _combinedRenderer = gameObject.AddComponent<SkinnedMeshRenderer>();
                _combinedRenderer.sharedMaterials = _allRenderers[0].sharedMaterials;
            }

            CombineSkinnedMeshRenderers(_allRenderers.ToArray());
            
            // Now, we have to re-disable all the renderers that should be disabled.
            foreach (SkinnedMeshRenderer renderer in _disabledRenderers)
            {
                TemporarilyUnbatchSkinnedMeshRenderer(renderer);
            }
        }
    }

    private bool CombineSkinnedMeshRenderers(SkinnedMeshRenderer[] meshRenderers) {
        return true;
    }

    private void UncombineSkinnedMeshRenderers(SkinnedMeshRenderer[] meshRenderers) {
    }

    private void TemporarilyUnbatchSkinnedMeshRenderer(SkinnedMeshRenderer renderer)
    {}

    private void RebatchSkinnedMeshRenderer(SkinnedMeshRenderer renderer)
    {}
}
