/*
 * At Start only, shows buttonContainer when the current game state is treasure hunting mode, else
 * hides it.
 */
using UnityEngine;

public class TreasureHuntingButtonControl : MonoBehaviour
{
	public GameObject buttonContainer;

	void Start()
	{
		if (buttonContainer != null && SVGameStateManager.Instance != null && TreasureHuntingMode.Instance != null)
		{
			buttonContainer.SetActive(SVGameStateManager.Instance.CurrentState() == TreasureHuntingMode.Instance);
		}
	}
}
