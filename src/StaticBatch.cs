/*
 * Combines the meshes under this object into static batches when it starts.
 */
using UnityEngine;

public class StaticBatch : MonoBehaviour {
    private void Start() { StaticBatchingUtility.Combine(this.gameObject); }
}
