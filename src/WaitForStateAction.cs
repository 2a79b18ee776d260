/*
 * Waits for a named object to reach one of the lower-cased, comma-separated states in param2. Each
 * Update re-finds the object if it is gone, then checks its construction stage, StagesManager
 * stage, workshop state, mill and ruin components in turn. Any match sets completion, and later
 * checks never clear it. ForceComplete defers to the base only when the action has not started.
 */
using System;
using UnityEngine;
using Wellezo.Core.Util;

[PreserveAttribute(AllMembers = true)]
public class WaitForStateAction : PelneVexActionController
{
	public string itemName;
	public string[] states;
	
	private GameObject _obj;

	public WaitForStateAction(PelneVexAction data) : base(data) 
	{
		itemName = data.param1;
		// Lower-casing here and on the stage names makes matching case-insensitive. For example,
		// "Waiting,Ready" gives waiting and ready, but spaces are kept, so "a, b" yields " b".
		states = data.param2.ToLower().Split(',');
	}

	public override void Start() 
	{
		_obj = GameActionUtils.FindObjectByName(itemName);
	}
	
	public override void Update() 
	{
		base.Update();
		if(_obj == null) // object may be destroyed and purchased again.
		{
			_obj = GameActionUtils.FindObjectByName(itemName);
		}
		
		if(_obj == null)
		{
			return;
		}
		
		MultiStageConstructionSite construction = _obj.GetComponent<MultiStageConstructionSite>();
		if(construction != null)
		{
			ConstructionStage constructionStage = construction.CurrentStage;
			if(constructionStage != null)
			{
				// The stage's class name serves as the state name, so a stage class named Waiting
				// matches "waiting".
				string stageName = constructionStage.GetType().Name.ToLower();
				if(Array.IndexOf(states, stageName) >= 0) // in case of "waiting" state, also include these states of the same object using "waiting,boosted,ready" string.
				{
					_isComplete = true;
				}
			}
		}
		
		StagesManager stagesManager = _obj.GetComponent< StagesManager > ();
		if (stagesManager != null)
		{
			ObjectStage stage = stagesManager.currentStage;
			if (stage != null) 
			{
				string stageName = stage.GetType().Name.ToLower();
				if (Array.IndexOf(states, stageName) >= 0) // in case of "waiting" state, also include these states of the same object using "waiting,boosted,ready" string.
				{
					_isComplete = true;
				}
			}
		}

		WorkshopCollect wsc = _obj.GetComponent<WorkshopCollect>();
		if(wsc != null)
		{
			WorkshopCollectState currentState = wsc.QueryCurrentState;
			string stageName = WellezoConvert.ToStringInvariant(currentState).ToLower();
			if (Array.IndexOf (states, stageName) >= 0) {
				_isComplete = true;
			}
		}

		MillStage millStage = _obj.GetComponent<MillStage>();
		if(millStage != null)
		{
			// A mill completes whenever it can collect, whatever states were requested.
			if (millStage.canCollect()) {
				_isComplete = true;
			}
		}

		RuinBehavior ruin = _obj.GetComponent<RuinBehavior>();
		if(ruin != null)
		{
			// Ruins use the fixed names exploring and done, matched against the requested list.
			if(ruin.IsExploring && Array.IndexOf (states, EXPLORING) >= 0)
			{
				_isComplete = true;
			}
			if(ruin.ReadyToCollect() && Array.IndexOf (states, DONE) >= 0)
			{
				_isComplete = true;
			}
		}
	}

	public override void ForceComplete()
	{
		if(!HasStarted)
		{
			base.ForceComplete();
		}
	}

	static string DONE = "done";
	static string EXPLORING = "exploring";
}
