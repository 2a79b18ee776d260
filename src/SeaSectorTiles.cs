using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;


/// <summary>
/// Creates duplicate instances of the tile prefab to encompass the passed in sectors.
///Currently used to highlight sectors that are currently being searched by this player, and the ones that have been dug by this player
/// </summary>
public class SeaSectorTiles : MonoBehaviour
{
	public GameObject prefab;
	private List<GameObject> tiles = new List<GameObject>();
	private List<GameObject> unused = new List<GameObject>();
	private bool borders = true;
	private void Awake ()
	{	
		// Starts hidden until a non-empty highlight is given.
		gameObject.SetActive(false);
	}


	public void SetHighlight (TreasureHuntingManager.Sector selected)
	{
		if (selected != null) {
			RedrawSelector (new List<TreasureHuntingManager.Sector> () { selected });
		} else {
			RedrawSelector (null);
		}
	}

	public void SetHighlight (List<TreasureHuntingManager.Sector> sectors)
	{
		RedrawSelector (sectors);
	}

	private void ClearTiles ()
	{
		while (tiles.Count > 0) {
			GameObject tile = tiles [0];
			tiles.RemoveAt (0);
			tile.SetActive (false);
			unused.Add (tile);
		}
	}

	private void RedrawSelector (List<TreasureHuntingManager.Sector> sectors)
	{
		if (sectors == null || sectors.Count == 0) {
			gameObject.SetActive (false);	
			return;
		}

		gameObject.SetActive (true);
		
		Dictionary<string,GameObject> reuse = new Dictionary<string,GameObject>();
		
		//find objects that align with new sectors and add them to the reuse collection, removing them
		//these objects are not cleared allowing them to be reused
		foreach (var sector in sectors) {
			// Tiles already showing one of the new sectors are kept in place so they are not
			// reset.
			foreach (GameObject tile in tiles.ToList<GameObject>())
			{
				if (tile.name == sector.ProtoData.id)
				{
					reuse[tile.name] = tile;
					tiles.Remove (tile);
				}
			}
			
		}

		//the rest of the objects must be cleared
		ClearTiles ();

		foreach (var sector in sectors) {
			var sectorId = sector.ProtoData.id;
			bool needsRestart = false;
			GameObject tile = null;
			
			if ( reuse.ContainsKey( sectorId ) ) {				
				tile = reuse[sectorId];
				reuse.Remove( sectorId );
			} else if (unused.Count > 0) {
				tile = unused [0];
				unused.RemoveAt (0);
				// A pooled tile carries another sector's tool prefab and must reselect it.
				needsRestart = true;
			} else {
				tile = UnityEngine.Object.Instantiate (prefab) as GameObject;
				tile.transform.parent = transform;
				tile.transform.localScale = Vector3.one;
			}

			tile.SetActive (true);
			tile.name = sectorId;
			tile.transform.position = sector.position;//location;
			tiles.Add (tile);

			Transform border = tile.transform.Find( "sea_sector_border" );
			if( border != null ) border.gameObject.SetActive( borders );

			if (needsRestart) {
				SeaSectorPrefabSelector selector = tile.GetComponent<SeaSectorPrefabSelector>();
				if (selector != null) {
					selector.Restart ();
				}
			}
		}		
	}

	/// <summary>
	/// Turns whatever gameObjects tile border objects are active/inactive
	/// </summary>
	/// <param name="active">bool, whether to turn on or off.</param>
	public void ToggleBorders( bool active, bool immediate ) {
		// Without immediate, only the flag changes and tiles pick it up when next drawn.
		if ( borders != active ) {
			if ( immediate ) {
				foreach ( GameObject tile in tiles ) {
					Transform border = tile.transform.Find( "sea_sector_border" );
					if( border != null ) border.gameObject.SetActive( active );
				}
			}
			borders = active;
		}
	}	

}
