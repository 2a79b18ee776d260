using UnityEngine;

/// <summary>
/// One piece of geometry drawn by the baked batches; a changed mesh is marked dirty so the batch
/// takes it again.
/// </summary>
public class FVBakeInstance : MonoBehaviour
{
	private bool _isMeshDirty;

	public void MarkDirtyMesh()
	{
		_isMeshDirty = true;
	}
}
