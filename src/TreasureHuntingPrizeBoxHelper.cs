/*
 * Activates only the children whose state matches the given tool name and deactivates the rest,
 * skipping pairs with no object.
 */
using UnityEngine;

public class TreasureHuntingPrizeBoxHelper : MonoBehaviour
{
	public StateObjectPair[] ToolPrefabRelations;

	public void FilterPrefabs(string toolName)
	{
		StateObjectPair[] toolPrefabRelations = ToolPrefabRelations;
		foreach (StateObjectPair stateObjectPair in toolPrefabRelations)
		{
			if (stateObjectPair.gameObject != null)
			{
				stateObjectPair.gameObject.SetActive(stateObjectPair.state == toolName);
			}
		}
	}
}
