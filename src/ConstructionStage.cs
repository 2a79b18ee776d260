using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base for one stage of a building's construction site (expansion, timed, tap, swipe). A stage
/// runs only while active, completes once, saves its progress under its save name, and is
/// unlocked once the player reaches the building's unlock level.
/// </summary>
public abstract class ConstructionStage : MonoBehaviour
{
	private bool _isActive = false;
	private bool _isComplete = false;
	private Action _completionCallback;

	/// <summary>
	/// Set by a stage that finishes the whole building (a paid rush), so the site skips the
	/// stages after it.
	/// </summary>
	protected bool _skipSubsequentStages = false;

	protected abstract string saveName { get; }

	public bool IsActive
	{
		get { return _isActive; }
	}

	public bool IsComplete
	{
		get { return _isComplete; }
	}

	public bool SkipSubsequentStages
	{
		get { return _skipSubsequentStages; }
	}

	/// <summary>
	/// True once the player's level reaches the level that unlocks the building; a site with no
	/// building or game data is unlocked.
	/// </summary>
	public bool Unlocked
	{
		get
		{
			MultiStageConstructionSite site = GetComponent<MultiStageConstructionSite>();
			GameObject building = site != null ? site.Building : null;
			SVDataScript dataScript = building != null ? building.GetComponent<SVDataScript>() : null;
			if (dataScript == null)
			{
				return true;
			}
			IProtoMultiStageBuilding item = PelneVexDatabase.GetDataByTypeAndId<IProtoMultiStageBuilding>(dataScript.ProtoInstanceName);
			if (item == null || SVLevelManager.Instance == null)
			{
				return true;
			}
			return SVLevelManager.Instance.Level >= item.levelUnlock;
		}
	}

	public abstract void Setup(IProtoMultiStageBuilding protoData);

	public abstract void OnInteract();

	protected abstract void ActiveUpdate();

	protected abstract void OnActivated();

	private void Update()
	{
		if (_isActive)
		{
			ActiveUpdate();
		}
	}

	/// <summary>
	/// Activation happens at most once, so the first callback is kept.
	/// </summary>
	public void ActivateStage(Action completionCallback)
	{
		if (!_isActive && !_isComplete)
		{
			_isActive = true;
			_completionCallback = completionCallback;
			OnActivated();
			SVGameManager.RequestSaveUserBlob();
		}
	}

	/// <summary>
	/// Marks the stage complete and hands over to the site, which activates the next stage; the
	/// game is saved afterwards.
	/// </summary>
	protected void CompleteStage()
	{
		if (_isComplete)
		{
			return;
		}
		_isComplete = true;
		_isActive = false;
		if (_completionCallback != null)
		{
			_completionCallback();
		}
		SVGameManager.RequestSaveUserBlob();
	}

	/// <summary>
	/// Returns this stage's sub-dictionary under saveName, creating and storing an empty one when
	/// the data has none.
	/// </summary>
	protected Dictionary<string, object> GetData(Dictionary<string, object> data)
	{
		Dictionary<string, object> subdata = data.GetDictionary(saveName);
		if (subdata == null)
		{
			subdata = new Dictionary<string, object>();
			data[saveName] = subdata;
		}
		return subdata;
	}

	public virtual void Save(Dictionary<string, object> data)
	{
		GetData(data)["complete"] = _isComplete;
	}

	/// <summary>
	/// Keeps the current value when "complete" is missing from the saved data.
	/// </summary>
	public virtual void Load(Dictionary<string, object> data)
	{
		data = GetData(data);
		_isComplete = data.GetOrDefault("complete", _isComplete);
	}
}
