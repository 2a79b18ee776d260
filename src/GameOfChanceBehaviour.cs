/*
 * Makes a world object open the Game of Chance dialog when tapped, or a locked panel while the
 * player's level is below the unlock level. Once per second it shows ActiveVisual only while the
 * manager reports fresh games.
 */
using UnityEngine;
using System;

public class GameOfChanceBehaviour : SVTouchBehavior
{
	public GameObject ActiveVisual;

	GameOfChanceManager _mgr;
	
	DateTime _nextCheck;
	
	void Start()
	{
		SVEntitiesManager.Instance.MoveEntity(this.gameObject);

		_mgr = GameOfChanceManager.Instance;
	}
	
	public override bool OnTouch(SVGestureEvent gesture)
	{
		SVTapEvent tapGesture = gesture as SVTapEvent;
		
		if (tapGesture != null)
		{
			int requiredLevel = _mgr.GetFeatureUnlockLevel();
			// Locked while the level is below the required level, so level 5 with unlock level 6
			// shows the locked dialog.
			bool locked = SVLevelManager.Instance.Level < requiredLevel;

			if (locked)
			{
				GenericLockedPanel.SpawnGenericLockedDialog(requiredLevel, "GameOfChance_Title", "GameOfChance_Locked_UnlockLevel", "GameOfChance_Locked_Message", GenericLockedPanel.IconType.GameOfChance);
				return true;
			}

			if (_mgr != null)
			{
				_mgr.OpenGameOfChanceDialog();
			}
			
			return true;
		}
		
		return false;
	}
	
	void Update()
	{
		if (SVDateTime.Now >= _nextCheck)
		{
			if (ActiveVisual != null)
			{
				bool active = _mgr.HasFreshGames();
				
				ActiveVisual.SetActive(active);
			}
			
			// Throttles the fresh-games check to about once per second instead of every frame.
			_nextCheck = SVDateTime.Now.AddSeconds(1.0f);
		}
	}
}
