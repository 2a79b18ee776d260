/*
 * Exposes the doober prefabs and touch feedback set on it through a static Instance assigned in
 * Awake. The last instance to wake replaces any earlier one.
 */
using UnityEngine;

public class DooberHelper : MonoBehaviour
{
	private static DooberHelper _instance;

	public HarvestDoober harvestPrefab;

	public PopOffDoober popOffPrefab;

	public TouchInteractionFeedback touchInteractionFeedback;

	public static DooberHelper Instance => _instance;

	private void Awake()
	{
		_instance = this;
	}
}
