/*
 * Runs the scripted action sequences of a scene through a static Instance. Sequences added before
 * entities finish loading are only stored. OnEntitiesLoaded then starts them after a 0.1 s delay
 * and raises ActionsStarted. From then on, new sequences start at once, and Update ticks each
 * sequence and drops completed ones. Skip and auto modes are stored in PlayerPrefs as 0 or 1.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// This class manages action scripts for custom levels. <Br />
/// An instance of this should exist in any scene where custom action scripts will run.
/// </summary>
public sealed class SVActionManager : MonoBehaviour
{
    /// <summary>
    /// Set in the constructor and cleared in OnDestroy only if it still refers to the object being
    /// destroyed.
    /// </summary>
    public static SVActionManager Instance;
	
	public event Action ActionsStarted;
	private void RaiseActionsStarted()
	{
		if(ActionsStarted != null)
			ActionsStarted();
	}

    public const string kActionSkip = "action_skip";
    public static bool IsSkipMode
    {
        // GetInt returns 0 for a missing key, so the mode is off until it is set.
        get { return PlayerPrefs.GetInt(kActionSkip) == 1; }
        set
        {
            // Writes and saves only when the value changes, so setting the same value again does
            // not touch PlayerPrefs.
            if(value != IsSkipMode)
            {
                PlayerPrefs.SetInt(kActionSkip, value ? 1 : 0);
                PlayerPrefs.Save();
            }
        }
    }

    public const string kActionAuto = "action_auto";
    public static bool IsAutoMode
    {
        get { return PlayerPrefs.GetInt(kActionAuto) == 1; }
        set
        {
            if(value != IsAutoMode)
            {
                PlayerPrefs.SetInt(kActionAuto, value ? 1 : 0);
                PlayerPrefs.Save();
            }
        }
    }

    public SVActionManager()
    {
        // Assigned during construction, so the most recently constructed manager wins.
        if(this.GetType().Equals(typeof(SVActionManager)))
            Instance = this;
    }

    private List<SVActionSequence> _runningActionSequences = new List<SVActionSequence>();

	public SVActionSequence StartSequence(PelneVexAction[] actions)
	{
		// A null or empty array creates nothing and returns null.
		if(actions != null && actions.Length > 0)
		{
			var sequence = new SVActionSequence(actions);
			// Before StartActions has run, the sequence is only stored, and StartActions starts it
			// later.
			if(actionsStarted) 
				sequence.Start();
			_runningActionSequences.Add(sequence);
			return sequence;
		}
		return null;
	}

    public void RemoveAllSequences()
    {
        foreach(var sequence in _runningActionSequences)
        {
            // Forcing every action complete makes every sequence report complete, so the pruning
            // below removes them all; each one also raises OnComplete.
            sequence.ForceComplete();
        }
        RemoveCompletedSequences();
    }

    public void RemoveSequence(SVActionSequence sequence)
    {
        // Already completed sequences are not removed here; Update's pruning drops them.
        if(sequence != null && !sequence.IsComplete())
        {
            sequence.ForceComplete();
            _runningActionSequences.Remove(sequence);
        }
    }

    public bool HasActiveSequence(SVActionSequence sequence)
    {
        foreach(var s in _runningActionSequences)
            if(s == sequence)
                return true;

        return false;
    }
    
    #region Unity Methods

    void OnDestroy()
    {
        // ReferenceEquals compares identity without Unity's overloaded null check.
        if(ReferenceEquals(Instance, this))
            Instance = null;

		SVEntityChunkManager.LoadAddedEntitiesComplete -= OnEntitiesLoaded;
    }
    void Start () 
    {
		SVEntityChunkManager.LoadAddedEntitiesComplete += OnEntitiesLoaded;
	}
	
	void OnEntitiesLoaded()
	{
		// Unsubscribes on the first notification, so actions start once for each manager.
		SVEntityChunkManager.LoadAddedEntitiesComplete -= OnEntitiesLoaded;
		StartCoroutine(StartActions());
	}
	
	private bool actionsStarted;
	System.Collections.IEnumerator StartActions()
	{
        yield return new WaitForSeconds(0.1f); // to avoid race condition where some clients receive a BitArray update after the action manager starts

        // Count is read again on each pass, so sequences added while this loop runs are started
        // too.
        for(int i = 0; i < _runningActionSequences.Count; i ++)
        {
            _runningActionSequences[i].Start();
        }
		actionsStarted = true;
		RaiseActionsStarted();
	}
	
    void Update()
    {
		if(!actionsStarted)
			return;
        // Iterates a copy so handlers that add or remove sequences during an update don't break
        // the loop.
        var list = _runningActionSequences.ToArray();
        foreach(var seq in list)
        {
            seq.Update();
        }
        RemoveCompletedSequences();
    }

	private void RemoveCompletedSequences()
	{
		// Walks backwards so RemoveAt does not shift entries that have not been checked yet.
		for(int i = _runningActionSequences.Count - 1; i >= 0; i --)
		{
			if(_runningActionSequences[i].IsComplete())
			{
				_runningActionSequences.RemoveAt(i);
			}
		}
	}

    #endregion
}
