using UnityEngine;


/// <summary>
/// Performs the actions to activate/deactivate the prefab related to the search tool used in this sector.
/// ie: if the sector was dug with a fishing pole, we activate the fishing pole prefab object
/// </summary>
public class SeaSectorPrefabSelector : MonoBehaviour
{
	private TreasureHuntingManager.Sector _sector = null;
	public StateObjectPair[] ToolPrefabRelations;

	private void Start ()
	{	
		// The object's name is used as the sector id.
		_sector = TreasureHuntingManager.Instance.GetSector(name);
		if (_sector != null) {
			SelectPrefab ();
		}
	}

	private string SearchTool {
		get
		{
			if (_sector != null) {
				return _sector.searchTool;
			}
			return string.Empty;	
		}
	}

	private void SelectPrefab ()
	{
		foreach (StateObjectPair prefab in ToolPrefabRelations) {
			if (prefab.gameObject != null) {
				// Exactly the entries whose state equals the sector's search tool are active; with
				// no sector every entry whose state is not empty is hidden.
				prefab.gameObject.SetActive(prefab.state == SearchTool);
			}
		}
	}

	/// <summary>
	/// Reads the sector again for a tile reused under a new name.
	/// </summary>
	public void Restart ()
	{
		_sector = TreasureHuntingManager.Instance.GetSector(name);
		if (_sector != null) {
			SelectPrefab ();
		}
	}
}
