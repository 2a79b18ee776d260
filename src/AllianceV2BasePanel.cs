using UnityEngine;

/// <summary>
/// A panel of the alliance dialog, which it knows as its manager.
/// </summary>
public class AllianceV2BasePanel : MonoBehaviour
{
	public AllianceV2ManagerDialog Manager;
}
