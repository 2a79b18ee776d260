/*
 * Base for one stage of a staged object. The owner calls ActivateStage with a callback, and
 * subclasses do per-frame work in ActiveUpdate while the stage is active. A subclass calls
 * CompleteStage to mark completion, fire the callback, request a save and destroy the stage's game
 * object. Save and Load keep each stage's fields under a sub-dictionary named by saveName.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class ObjectStage : MonoBehaviour
{
	private ProtoMill _protoData;
	private bool _isActive = false;
	private bool _isComplete = false;
	private Action _completionCallback;
	
	protected abstract string saveName{get;}
	
	public bool IsActive
	{
		get{return _isActive;}
	}
	
	public bool IsComplete
	{
		get{return _isComplete;}
	}
	
	public abstract bool OnTap();
	
	private void Update()
	{
		if(IsActive)
		{
			ActiveUpdate();
		}
	}
	
	public void ActivateStage(Action completionCallback)
	{
		// A repeated activation is ignored, so the callback and OnActivated run once per
		// activation.
		if(_isActive == false)
		{
			_isActive = true;
			_completionCallback = completionCallback;
			OnActivated();
			SVGameManager.RequestSaveUserBlob();
		}
	}
	
	protected void CompleteStage()
	{
		_isComplete = true;
		_isActive = false;
		// The callback runs before the save request and before Destroy.
		_completionCallback();
		SVGameManager.RequestSaveUserBlob();
		Destroy(gameObject);
	}
	
	protected ProtoMill ProtoData
	{
		get{
			if(_protoData == null)
			{
				SVDataScript dataScript = GetComponent<SVDataScript>();
				
				_protoData = PelneVexDatabase.GetDataByTypeAndId<ProtoMill>(dataScript.ProtoInstanceName);
			}
			
			return _protoData;
		}
	}
	
	protected Dictionary<string,object> GetData(Dictionary<string,object> data)
	{
		// Returns the sub-dictionary for this stage's saveName, creating and storing an empty one
		// if it is absent, so Load always has something to read from.
		Dictionary<string, object> subdata = data.GetDictionary(saveName);
		if(subdata == null)
		{
			subdata = new Dictionary<string, object>();
			data[saveName] = subdata; 
		}
		return subdata;
	}
	
	public virtual BlobSaveDictionary Save(out string key)
	{
		key = saveName;
		
		return new BlobSaveDictionary {			
			{"complete", IsComplete}
		};
	}

	public virtual void Load(Dictionary<string,object> data)
	{
		data = GetData(data);				
		_isComplete = data.GetOrDefault("complete", _isComplete);
	}
	
	protected virtual void ActiveUpdate()
	{
		
	}
	
	protected virtual void OnActivated()
	{
		
	}
}
