/*
 * Spawns particle effect instances from prefabs, given directly or by a name registered from
 * ParticlePrefabs in Start, attaches them to a transform and pulls them toward the camera. Each
 * spawned instance is recorded with its source prefab. A coroutine started in Start repeatedly
 * checks those instances and, once none of their particle systems is playing, destroys them or,
 * with PoolingEnabled, parks them under ParticlePool in a per-prefab list that Play reuses. The
 * pruning work is spread over frames.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public sealed class SVParticleEffectManager : MonoBehaviour
{
    public static SVParticleEffectManager Instance;

    public bool PoolingEnabled;

    public Transform ParticlePool;

    public GameObject[] ParticlePrefabs;

    /// <summary>
    /// Distance moved along the camera ray after placement; the default moves the effect 64 units
    /// toward the camera without changing where it appears on screen.
    /// </summary>
    public float DepthOffset = -64f;

    private Dictionary<string, GameObject> _particlesDictionary = new Dictionary<string, GameObject>();

    /// <summary>
    /// Live instance to the prefab it came from, so a finished instance returns to that prefab's
    /// pool.
    /// </summary>
    private Dictionary<GameObject, GameObject> _effects = new Dictionary<GameObject, GameObject>();

    /// <summary>
    /// Idle instances per prefab, used as a stack: Play takes the last one added.
    /// </summary>
    private Dictionary<GameObject, List<GameObject>> _pools = new Dictionary<GameObject, List<GameObject>>();

    public SVParticleEffectManager()
    {
        if (this.GetType() == typeof(SVParticleEffectManager))
        {
            Instance = this;
        }
    }

    public GameObject GetPrefab(string prefabName)
    {
        GameObject go;
        _particlesDictionary.TryGetValue(prefabName, out go);
        return go;
    }

    // Play a particle system at the position of the given transform
    public GameObject Play(Transform t, string prefabName, Vector3 offset = new Vector3())
    {
        // Names are registered only in Start, so calls before Start return null.
        if (prefabName == null || !_particlesDictionary.ContainsKey(prefabName))
        {
            return null;
        }

        GameObject prefab = _particlesDictionary[prefabName];
        if (prefab != null)
        {
            return this.Play(t, prefab, offset);
        }

        return null;
    }

    // spawn a gameobject that is a particle system. Goes in the pool if it stops on its own.
    public GameObject Play(Transform t, GameObject prefab, Vector3 offset = new Vector3())
    {
        if (prefab == null)
        {
            return null;
        }

        if (t == null)
        {
            return null;
        }

        GameObject go = null;

        // Reuses the most recently pooled instance; if it was destroyed while pooled, Unity's null
        // check below falls through to a fresh Instantiate.
        if (_pools.ContainsKey(prefab) && _pools[prefab].Count > 0)
        {
            go = _pools[prefab][_pools[prefab].Count - 1];
            _pools[prefab].RemoveAt(_pools[prefab].Count - 1);
        }

        if (go == null)
        {
            go = (GameObject)Instantiate(prefab);
        }
        
        // Setting parent keeps the world transform, which would change localScale under a scaled
        // parent; restoring the saved value keeps the prefab's own scale.
        Vector3 oldScale = go.transform.localScale;
        go.transform.parent = t;
        go.transform.localPosition = offset;
        go.transform.localScale = oldScale;

        //calculate before we move it towards the camera, otherwise the math is wrong
        Camera cam = Camera.main;
        // The screen point of the current position yields a ray from the camera through it, so
        // moving along ray.direction changes depth but not screen position. Camera.main must exist
        // or this throws.
        Vector3 newPosition = go.transform.position;
        Vector3 screenPosition = cam.WorldToScreenPoint(newPosition);
        Ray ray = cam.ScreenPointToRay(screenPosition);
        go.transform.position = newPosition + ray.direction * DepthOffset;

        ParticleSystem particleSystem = go.GetComponent<ParticleSystem>();
        if (particleSystem != null)
        {
            particleSystem.Play();
        }

        // Indexer rather than Add, so a reused instance simply re-registers.
        _effects[go] = prefab;

        return go;
    }

    // stop and clear the effect
    public void Stop(GameObject go)
    {
        // Only the root's ParticleSystem is cleared and stopped; pruning also checks children, so
        // an effect with child systems still playing stays registered.
        ParticleSystem particleSystem = go.GetComponent<ParticleSystem>();
        if (particleSystem != null)
        {
            particleSystem.Clear();
            particleSystem.Stop();
        }
    }

    void OnDestroy()
    {
        if (Instance == this)
            Instance = null;
    }

    private void Start()
    {
        foreach (GameObject go in ParticlePrefabs)
        {
            // Add throws on two prefabs with the same name, which ends Start before the prune
            // coroutine starts.
            _particlesDictionary.Add(go.name, go);
        }

        StartCoroutine("PruneEffects");
    }

    private IEnumerator PruneEffects()
    {
        while (true)
        {
            List<GameObject> effectsToSave = new List<GameObject>(0);
            List<GameObject> effectsToRemove = new List<GameObject>(0);

            // Snapshot of keys, because Play can add entries while this coroutine is suspended at
            // a yield, and changing a dictionary while enumerating it throws.
            List<GameObject> effectsKeys = new List<GameObject>(_effects.Keys);

            yield return null;
            foreach (GameObject go in effectsKeys)
            {
                // Destroyed objects compare equal to null through Unity's overload and are dropped
                // from the map.
                if (go == null)
                {
                    effectsToRemove.Add(go);
                }
                else
                {
                    bool stillPlaying = false;

                    ParticleSystem[] pss = go.GetComponentsInChildren<ParticleSystem>();

                    foreach (ParticleSystem ps in pss)
                    {
                        if (ps.isPlaying)
                        {
                            stillPlaying = true;
                            break;
                        }
                    }

                    // An effect with no ParticleSystem at all counts as finished.
                    if (!stillPlaying)
                    {
                        if (PoolingEnabled)
                        {
                            effectsToSave.Add(go);
                        }
                        else
                        {
                            effectsToRemove.Add(go);
                        }
                    }
                }

                // One effect per frame, so a pass over N effects takes about N frames plus the
                // removals and saves.
                yield return null;
            }

            foreach (GameObject go in effectsToRemove)
            {
                _effects.Remove(go);
                Destroy(go);
                yield return null;
            }

            foreach (GameObject go in effectsToSave)
            {
                // Pool lists are created on first use per prefab; the instance is reparented, not
                // deactivated.
                GameObject prefab = _effects[go];
                _effects.Remove(go);
                if (!_pools.ContainsKey(prefab))
                {
                    _pools[prefab] = new List<GameObject>(0);
                }

                _pools[prefab].Add(go);
                go.transform.parent = ParticlePool;
                yield return null;
            }
        }
    }
}
