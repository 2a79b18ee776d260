/*
 * Drives a sequence of stages on one object. The stage at the current index is instantiated as a
 * child, its collider box is copied, and it is activated with OnStageComplete, which moves to the
 * next index and wraps to startCycleIndex after the last. Switches wait in a coroutine while a
 * MultiStageBuilding here is incomplete. User blob save and restore keep the index, uniqueId and
 * the stage's own data.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using Legacy.Wellezo.Dravalin.ZLocalization;
using UnityEngine;

public class StagesManager : SVTouchBehavior, IToolInteractDelegate, IUserBlobCallbacks2
{
	public ObjectStage[] stagePrefabs;
	public ObjectStage currentStage;
	private int _currentStageIndex = 0;
	public int startCycleIndex = 0;
	
	[HideInInspector] public string uniqueId;
	
	private int _pendingStageIndex = -1; 
	private Dictionary<string,object> _pendingLoadData;
	
	public void Awake ()
	{
        SVGameManager.Instance.RegisterComponentForUserBlob(this);
	
	    var dataScript = gameObject.GetComponent<SVDataScript>();
        if (null != dataScript)
        {
            // Prefabs get the object's proto name before any instance is made, so stages read the
            // matching data.
            AssignStagesProtoInstanceName(dataScript.ProtoInstanceName);
        }
	}

	private void Start() {
		SwitchStage(_currentStageIndex);
		
		// When no uniqueId came from a restore, one is fetched and SwitchStage runs again; with
		// the same index and an existing stage, this only reactivates it, which is ignored.
		if(string.IsNullOrEmpty(uniqueId))
		{
			var manager = CraftingManager.Instance;
			if(manager != null)
			{
				uniqueId = manager.GetUniqueId("multistage");
				SwitchStage(_currentStageIndex);
			}
		}
	}
	
	IEnumerator UpdateStage()
	{
		// Waits a frame at a time until the object is active in the hierarchy, then retries
		// SwitchStage, which checks the building again.
		while(_pendingStageIndex != -1)
		{
			yield return null;
			if(gameObject.activeInHierarchy)
			{
				SwitchStage(_pendingStageIndex);
				_pendingStageIndex = -1;
			}
		}
	}
	
	public void AssignStagesProtoInstanceName(string protoInstanceName) 
	{
		foreach (var s in stagePrefabs)
		{
            SVDataScript dataScript = s.GetComponent<SVDataScript>();
            if(dataScript != null)
            {
                dataScript.ProtoInstanceName = protoInstanceName;
            }
		}
		if(currentStage != null) {
		    SVDataScript dataScript = currentStage.GetComponent<SVDataScript>();
            if(dataScript != null)
            {
                dataScript.ProtoInstanceName = protoInstanceName;
            }
		}
	}
	
	/// <summary>
	/// The current stage's data is saved only when a stage has been created.
	/// </summary>
	public BlobSaveDictionary GetBlobDataToSave()
	{
		var ret=new BlobSaveDictionary();
		ret.Add("CurrentStageIndex", _currentStageIndex);
		ret.Add("uniqueId",uniqueId);
		string key;
		
		if(currentStage != null)
		{
			BlobSaveDictionary stage = currentStage.Save(out key);
		
			ret.Add(key, stage);
		}
		
		return ret;
	}

	public void RestoreFromBlobData(Dictionary<string,object>membersAndValues)
	{
		uniqueId=membersAndValues.GetOrDefault("uniqueId",uniqueId);
		
		_pendingLoadData = membersAndValues;
		// Load data is parked for the stage that SwitchStage activates; for example, a saved index
		// of 2 creates stage 2, activates it, then loads its fields.
		SwitchStage(membersAndValues.GetOrDefault("CurrentStageIndex",  _currentStageIndex));
	}
	
	public void SwitchNextStage()
	{
		if((_currentStageIndex + 1) >= stagePrefabs.Length)
		{
			SwitchStage(startCycleIndex);
		}
		else
		{
			SwitchStage(_currentStageIndex + 1);
		}
	}

	public void SwitchStage(int stageIndex)
	{
		MultiStageBuilding multiStage = gameObject.GetComponent<MultiStageBuilding>();
		if (multiStage != null && !multiStage.Complete)
		{
			_pendingStageIndex = stageIndex;
			StartCoroutine(UpdateStage());
			return;
		}

		// A new stage is built only when none exists or the index changes; an index past the array
		// keeps the current stage.
		if(!currentStage || _currentStageIndex != stageIndex)
		{
			if(stagePrefabs.Length > stageIndex)
			{
				if(currentStage != null)
				{
					Destroy(currentStage.gameObject);
				}
				ObjectStage newStage = Instantiate(stagePrefabs[stageIndex]) as ObjectStage;
				newStage.transform.parent = transform;
			    newStage.transform.localPosition = Vector3.zero;
				
				BoxCollider collider = GetComponent<BoxCollider>();
				BoxCollider stageCollider = newStage.GetComponent<BoxCollider>();
				if(collider && stageCollider)
				{
					collider.center = stageCollider.center;
					collider.size = stageCollider.size;
				}
				currentStage = newStage;
				_currentStageIndex = stageIndex;
			}
		}
		
		if(currentStage)
		{
			currentStage.ActivateStage(new System.Action(OnStageComplete));
			// Load runs after ActivateStage, so saved values overwrite what activation set.
			if(_pendingLoadData != null && currentStage)
			{
				var data = _pendingLoadData;
				_pendingLoadData = null;
				currentStage.Load(data);
			}
		}
	}
	
	public void OnStageComplete()
	{
	   	SwitchNextStage();
	}
     
    public bool OnInteract(string tool)
    {
        // Only tool stages take tool use; for any other stage, this returns false.
        if(currentStage is ObjectToolInteractStage)
        {
            return (currentStage as ObjectToolInteractStage).OnInteract(tool);
        }
        return false;
    }

	public override bool OnTouch(SVGestureEvent gesture)
	{
		if(gesture is SVTapEvent && currentStage != null)
		{
			return currentStage.OnTap();
		}
		
		return false;
	}
}
