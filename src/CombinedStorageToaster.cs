/*
 * Wraps a barn toaster and a silo toaster so that only the one for the given storage type is
 * shown. Setup and tween updates are forwarded to it.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(SVToaster))]
public class CombinedStorageToaster : MonoBehaviour
{
    public StorageToaster BarnToaster;
    public StorageToaster SiloToaster;

    private Dictionary<FarmStorageType, StorageToaster> _toasters = new Dictionary<FarmStorageType, StorageToaster>();

    private void Awake()
    {
        // Setup relies on this map. A type missing from it makes the dictionary indexer throw
        // KeyNotFoundException.
        _toasters[FarmStorageType.Barn] = BarnToaster;
        _toasters[FarmStorageType.Silo] = SiloToaster;
    }

    public void Setup(FarmStorageType type, int start, int end)
    {
        // Both toasters are toggled, so switching type hides the one shown before.
        _toasters[FarmStorageType.Barn].gameObject.SetActive(type == FarmStorageType.Barn);
        _toasters[FarmStorageType.Silo].gameObject.SetActive(type == FarmStorageType.Silo);
        _toasters[type].Setup(start, end);
    }

    public void UpdateTweenValue(FarmStorageType type, int start, int end)
    {
        _toasters[type].UpdateTweenValue(start, end);
    }
}
