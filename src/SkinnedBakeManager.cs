/*
 * Groups skinned mesh renderers into batches keyed by their shared materials, and applies queued
 * batch changes once per frame. Each add, disable, enable or remove call finds or creates the
 * batch for the renderer's materials, forwards the call to it, and marks it dirty. LateUpdate then
 * runs UpdateBatch on every dirty batch and clears the set. Until the entity-load event fires,
 * nothing is marked dirty, so changes stay queued inside the batches. The event handler flushes
 * every batch and then turns on the per-frame updates.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class SkinnedBakeManager : MonoBehaviour
{
    private HashSet<SkinnedBakeBatch> _dirtyBatches = new HashSet<SkinnedBakeBatch>();
    private bool _hasDirtyBatches = false;
    private Dictionary<string, SkinnedBakeBatch> _batchDictionary = new Dictionary<string, SkinnedBakeBatch>();
    private bool _isInitialized = false;

    private const string SHARED_PARENT_NAME = "skinned_renderer_batches";
    private GameObject _sharedParent;

    private static SkinnedBakeManager _instance = null;

    public static SkinnedBakeManager Instance
    {
        get {
            return _instance;
        }
    }

    /// <summary>
    /// The static instance is taken in the constructor, and only for this exact type, not for
    /// subclasses; OnDestroy clears it.
    /// </summary>
    public SkinnedBakeManager()
    {
        if (this.GetType() == typeof(SkinnedBakeManager))
        {
            _instance = this;
        }
    }
    
    GameObject SharedParent
    {
        get
        {
            // Created on first use as a child of the manager, so every batch object sits under
            // this one object.
            if (_sharedParent == null)
            {
                _sharedParent = new GameObject();
                _sharedParent.transform.parent = gameObject.transform;
                _sharedParent.name = SHARED_PARENT_NAME;
            }

            return _sharedParent;
        }
    }

    void OnDestroy()
    {
        SVEntityChunkManager.LoadAddedEntitiesComplete -= OnEntitiesLoaded;
        _instance = null;
    }

    void Awake()
    {
        SVEntityChunkManager.LoadAddedEntitiesComplete += OnEntitiesLoaded;
    }

    void LateUpdate()
    {
        if (_hasDirtyBatches)
        {
            foreach (SkinnedBakeBatch batch in _dirtyBatches)
            {
                batch.UpdateBatch();
            }
            _dirtyBatches.Clear();
        
            _hasDirtyBatches = false;
        }
    }

    private String GetHashKeyForRenderer(SkinnedMeshRenderer renderer)
    {
        // Builds a key from the hash codes of the renderer's shared materials.
        Material[] materials = renderer.sharedMaterials;
        
        System.Text.StringBuilder name = new System.Text.StringBuilder();
        for (int i = 0; i < materials.Length; ++i)
        {
            Material material = materials[i];
            name.Append(material.GetHashCode());
            
            // Separators go only between entries, so materials with hash codes 12 and 34 give the
            // key "12_34". Renderers with the same materials in the same order share one batch.
            if (i + 1 < materials.Length)
            {
                name.Append("_");
            }
        }

        return name.ToString();
    }

    private SkinnedBakeBatch GetBakeBatchForRenderer(SkinnedMeshRenderer renderer)
    {
        string materialsKey = GetHashKeyForRenderer(renderer);

        SkinnedBakeBatch batch = null;
        if (_batchDictionary.TryGetValue(materialsKey, out batch) == false)
        {
            // Each new key gets its own GameObject holding a SkinnedBakeBatch. Lookups for
            // disable, enable or remove also create one if the key is unknown.
            var empty = new GameObject();
            empty.transform.parent = SharedParent.transform;

            batch = empty.AddComponent<SkinnedBakeBatch>();
            _batchDictionary.Add(materialsKey, batch);
        }

        return batch;
    }
    
    public void AddRenderer(SkinnedMeshRenderer renderer)
    {
        SkinnedBakeBatch batch = GetBakeBatchForRenderer(renderer);
        
        batch.Add(renderer);
        
        MarkDirty(batch);
    }

    public void DisableRenderer(SkinnedMeshRenderer renderer)
    {
        SkinnedBakeBatch batch = GetBakeBatchForRenderer(renderer);
        
        batch.Disable(renderer);
        
        MarkDirty(batch);
    }

    public void EnableRenderer(SkinnedMeshRenderer renderer)
    {
        SkinnedBakeBatch batch = GetBakeBatchForRenderer(renderer);

        batch.Reenable(renderer);
        
        MarkDirty(batch);
    }

    public void RemoveRenderer(SkinnedMeshRenderer renderer)
    {
        SkinnedBakeBatch batch = GetBakeBatchForRenderer(renderer);
        
        batch.Remove(renderer);
        
        MarkDirty(batch);
    }

    private void MarkDirty(SkinnedBakeBatch batch)
    {
        // Before initialization the batch is not queued for LateUpdate; OnEntitiesLoaded applies
        // its pending lists later.
        if (_isInitialized)
        {
            _dirtyBatches.Add(batch);
            _hasDirtyBatches = true;
        }
    }

    private void OnEntitiesLoaded()
    {
        foreach (KeyValuePair<string, SkinnedBakeBatch> kvp in _batchDictionary)
        {
            kvp.Value.UpdateBatch();
        }

        _isInitialized = true;
    }
}
