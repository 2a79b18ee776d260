/*
 * Instantiates a prefab from an asset path and records it in FTUEManager.objectThatSpawned so
 * DespawnTemporaryPrefab can destroy it later. The instance can be offset and rotated by an anchor
 * prefab or one of its descendants, or parented under a scene object found by name. Each spawn
 * names its object "__STP::" plus the previous objectThatSpawned value and stores that name back,
 * building a stack that despawn steps remove one prefix at a time.
 */
using UnityEngine;

[PreserveAttribute(AllMembers = true)]
public class SpawnTemporaryPrefab : PelneVexActionController
{
    private const string prefix = "__STP::";
    public string prefabPath;
    public GameObject newObject = null;

    public string anchorParentName;
    public string anchorPrefabPath;

    public SpawnTemporaryPrefab(PelneVexAction data) : base(data)
    {
        prefabPath = data.param1;
        anchorParentName = data.param2;
        anchorPrefabPath = data.param3;
    }

    public override void Start()
    {
        if (string.IsNullOrEmpty(prefabPath))
        {
            _isComplete = true;
            return;
        }

        GameObject prefab = SVAssetManager.Load<GameObject>(prefabPath);

        if (prefab == null)
        {
            GameProtoActions.LogError("Couldn't load object: " + prefabPath);
            _isComplete = true;
            return;
        }

        newObject = Object.Instantiate(prefab) as GameObject;

        if (newObject == null)
        {
            GameProtoActions.LogError("Couldn't instantiate object: " + prefabPath);
            _isComplete = true;
            return;
        }

        if (!string.IsNullOrEmpty(anchorPrefabPath))
        {
            GameObject anchorPrefab = SVAssetManager.Load<GameObject>(anchorPrefabPath);
            // A missing anchor prefab ends the step before the rename, so the instance is not
            // recorded in objectThatSpawned.
            if (null == anchorPrefab)
            {
                _isComplete = true;
                return;
            }
            // Allow an arbitrary descendant of the prefab to be the actual anchor.
            if (!string.IsNullOrEmpty(anchorParentName))
            {
                // Transform.Find takes a child name or path under the anchor prefab. If nothing
                // matches, the prefab root stays the anchor.
                var existingChild = anchorPrefab.transform.Find(anchorParentName);
                if (null != existingChild)
                {
                    anchorPrefab = existingChild.gameObject; // Everything else uses this anchorPrefab var
                }
            }
            // With an anchor prefab the new object is offset by the anchor's world position,
            // and takes the anchor's rotation.
            if (anchorPrefab != null)
            {
                newObject.transform.position += anchorPrefab.transform.position;
                newObject.transform.rotation = anchorPrefab.transform.rotation;
            }
        }
        else if (!string.IsNullOrEmpty(anchorParentName))
        {
            // Without an anchor prefab, param2 names a scene object to parent under. Local
            // position and scale are reset before parenting.
            newObject.transform.localPosition = Vector3.zero;
            newObject.transform.localScale = Vector3.one;
            GameObject anchorGO = GameActionUtils.FindObjectByName(anchorParentName);
            if(anchorGO != null)
            {
                newObject.transform.parent = anchorGO.transform;
            }
        }
        // Example: a previous value of "" gives "__STP::", and a second spawn then gives
        // "__STP::__STP::".
        newObject.name = prefix + FTUEManager.objectThatSpawned;
        FTUEManager.objectThatSpawned = newObject.name;
        _isComplete = true;
    }
}
