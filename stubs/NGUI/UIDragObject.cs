// Stands in for the NGUI interface kit's UIDragObject: drags of its object move a target.
using UnityEngine;

/// <summary>
/// Moves target by each drag of its object.
/// </summary>
public class UIDragObject : MonoBehaviour
{
	public Transform target;

	private void OnDrag(Vector2 delta)
	{
		if (enabled && target != null)
		{
			target.localPosition += new Vector3(delta.x, delta.y, 0f);
		}
	}
}
