/*
 * Runs the sea-sector overlays together: the area mesh for remaining sectors and the tile sets for
 * remaining, searching, searched and selected sectors. It also fades a border in and out through
 * the alpha of the buoy's shared materials. Setup shows a full state, SetupAltMode shows only
 * searching and searched, and Clear hides layers and fades the border out. Start must run first so
 * that fadeR is set.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class SeaSectorHighlighter : MonoBehaviour
{

	public SeaSectorArea remainingArea;
	public SeaSectorTiles remainingTiles;
	public SeaSectorTiles searchingTiles;
	public SeaSectorTiles searchedTiles;
	//Note: selected says remainingTile in fab because thats the highlight color support for buoy
	public SeaSectorTiles selectedTile;

	public GameObject border;
	public GameObject buoy;
	private Coroutine fadeRoutine;

	private int _cellsPerTile {
		get { return (int)PelneVexDatabase.GetSetting ("tilesPerSeaSector");}
	}

	private float _tileSize {
		get { return (float) PelneVexDatabase.GetSetting ("tileSize"); }
	}

	public void Setup (List<TreasureHuntingManager.Sector> remaining, List<TreasureHuntingManager.Sector> searching, List<TreasureHuntingManager.Sector> searched, TreasureHuntingManager.Sector selected)
	{
		// The borders flag is set first because, with immediate false, it only affects tiles that
		// the SetHighlight calls below redraw.
		searchingTiles.ToggleBorders(true, false);
		searchedTiles.ToggleBorders(true, false);
		


		remainingArea.SetHighlight (remaining);
		remainingTiles.SetHighlight (remaining);
		searchingTiles.SetHighlight (searching);
		searchedTiles.SetHighlight (searched);
		selectedTile.SetHighlight (selected);

		// _active keeps a repeated Setup from starting a fade again. A running fade is stopped, so
		// only one coroutine writes the alpha.
		if (border != null && !_active){
			_active = true;
			border.SetActive(true);
			if (buoy != null && fadeR != null && fadeR.sharedMaterial != null) {
				if (fadeRoutine != null) {
					StopCoroutine(fadeRoutine);
				}
				fadeRoutine = StartCoroutine( DoFadeBorder(1.0f, 2.0f) );
			}
		}
	}

	public void SetupAltMode (List<TreasureHuntingManager.Sector> searching, List<TreasureHuntingManager.Sector> searched)
	{
		List<TreasureHuntingManager.Sector> remaining = null;
		TreasureHuntingManager.Sector selected = null;
		
		remainingArea.SetHighlight(null);
		remainingTiles.SetHighlight(remaining);
		searchingTiles.SetHighlight (searching);
		searchedTiles.SetHighlight (searched);
		selectedTile.SetHighlight (selected);

		// With immediate false, the tiles just redrawn keep their borders, and the flag only
		// applies to later redraws.
		HideSearchedBorders(false);
	}



	public void Clear (bool clearAll=false)
	{
		if (clearAll) {
			// A full clear goes through Setup with nulls. If the border was inactive, Setup starts
			// a fade-in, and the block below replaces it with a fade-out.
			Setup (null, null, null, null);
		} else {
			List<TreasureHuntingManager.Sector> remaining = null;
			TreasureHuntingManager.Sector selected = null;
			remainingArea.SetHighlight (null);
			remainingTiles.SetHighlight (remaining);
			selectedTile.SetHighlight (selected);
			// Only the remaining and selected layers are cleared here, and searching and searched
			// tiles stay visible with their borders hidden at once.
			HideSearchedBorders (true);
		}
		
		if (border != null && _active){
			_active = false;
			if (buoy != null && fadeR != null && fadeR.sharedMaterial != null) {
				if (fadeRoutine != null) {
					StopCoroutine(fadeRoutine);
				}
				fadeRoutine = StartCoroutine( DoFadeBorder(0.0f, 2.0f) );
			} else {
				// With no buoy renderer there is nothing to fade, so the border is hidden at once.
				border.SetActive(false);
			}
		}
	}

	public void StartParticles (List<TreasureHuntingManager.Sector> sectors)
	{
		
		remainingArea.StartParticles (sectors);

	}


	private bool _active = false;
	
	private void Start()
	{
		// fadeR is only set when both border and buoy exist, and the fade code checks for it
		// before use.
		if(border != null && buoy != null){
			fadeR = buoy.GetComponent< Renderer >();
			Material[] matArray = fadeR.sharedMaterials;
			foreach(var mat in matArray)
			{
				if(mat != null)
				{
					// Starting at alpha zero makes the first fade-in begin from invisible.
					mat.SetColor( "_Color", new Color( 1, 1, 1, 0 ) );
				}
			}
		}
		
		_active = false;
	}		
	private Renderer fadeR = null;

	IEnumerator DoFadeBorder(float targetAlpha, float duration)
	{
		Material mata = fadeR.sharedMaterials[0];
		var startTime = Time.timeSinceLevelLoad;
		var currentAlpha = mata.GetColor("_Color").a;
		// The duration scales with the alpha distance left. Example: from 0.25 to 1 over 2 s takes
		// 1.5 s, and a zero distance makes SmoothStep jump straight to the target.
		var adjDuration = duration * System.Math.Abs( targetAlpha - currentAlpha );
		var fadeAlpha = 0.0f;
		float time = 0.0f;
		// time starts at zero, so the loop runs at least once and stops on the first frame after
		// adjDuration has passed.
		while( time <= adjDuration ){
			time = Time.timeSinceLevelLoad - startTime;
			fadeAlpha = Mathf.SmoothStep( currentAlpha, targetAlpha, adjDuration > 0.0f ? time/adjDuration : 1.0f );
			
			//remove the small noise on the startup that would result in more then 1 in alpha
			if( fadeAlpha > 1.0f ) {
				fadeAlpha = 1.0f;
			} else if( fadeAlpha <= 0.0f ){
				fadeAlpha = 0.0f;
			}
			
			// Shared materials are changed, so every renderer using them shows the same alpha.
			Material[] matArray = fadeR.sharedMaterials;
			foreach(var mat in matArray)
			{
				if(mat != null){
					mat.SetColor( "_Color", new Color( 1, 1, 1, fadeAlpha ) );
				}
			}		
			yield return null;
		}
		// The border is only deactivated when the fade ended at zero, so a fade-in leaves it
		// active.
		if (border != null && fadeAlpha == 0.0f) border.SetActive( false );
	}

	public void HideSearchedBorders(bool immediate) {
		searchingTiles.ToggleBorders(false, immediate);
		searchedTiles.ToggleBorders(false, immediate);
	}

	
}
