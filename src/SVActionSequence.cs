/*
 * Turns a list of action data into controllers and advances through them. _index counts the
 * actions started so far, up to and including the first blocking one. Update ticks each started,
 * unfinished action. When the last started action completes, the next run of actions is started,
 * up to the next blocking one. The sequence is complete once every controller is complete, and
 * OnComplete is raised then and by ForceComplete.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Sequence of actions.
/// Moves through (updates) actions in sequential order, 
/// non-blocking actions are updated at the same time.
/// </summary>
public class SVActionSequence
{
    public SVActionSequence(PelneVexAction[] datas)
    {
        _datas = datas;

        _actions = new System.Collections.Generic.List<PelneVexActionController>();
        for(int i = 0; i < _datas.Length; i ++)
        {
            var actionController = CreateActionController(_datas[i]);
            // An actionType with no matching class yields null and is dropped, so the sequence can
            // hold fewer actions than its data.
            if(actionController != null)
            {
                actionController.Sequence = this;
                _actions.Add(actionController);
            }
        }
    }

    private PelneVexAction[] _datas;

    public event Action<SVActionSequence> OnComplete;

    private List<PelneVexActionController> _actions;
    public IEnumerable<PelneVexActionController> actions
    {
        get { return _actions;}
    }
    
    public static PelneVexActionController CreateActionController(PelneVexAction data)
    {
        PelneVexActionController actionController = null;


        // Computed once on first use and shared by every sequence through the static field.
        if(_actionTypes == null)
            _actionTypes = ProtoActionHelper.GetActionTypes();
        foreach (var type in _actionTypes)
        {
            // Matches the short type Name only, and the first match wins. Activator needs the
            // constructor that takes a PelneVexAction.
            if(type.Name == data.actionType)
            {
                actionController = (PelneVexActionController)System.Activator.CreateInstance(type, data);
                break;
            }
        }

        return actionController;
    }

    private static System.Type[] _actionTypes;

    public void Start()
    {
        // Skip mode marks every action complete without ever calling its Start.
        if(SVActionManager.IsSkipMode)
            ForceComplete();
        else
            StartNextActions(0);
    }
	
	public SVActionSequence Restart()
	{
		// Each action is reset first. If the manager no longer tracks this sequence, a new
		// sequence built from the same data is returned, and this object is not reused. Otherwise,
		// or with no manager, this sequence starts again from action 0.
		for(int i = 0; i < _actions.Count; i ++)
		{
			_actions[i].Restart();
		}
		
		var mgr = SVActionManager.Instance;
		if(mgr != null && !mgr.HasActiveSequence(this))
		{
			return mgr.StartSequence(_datas);
		}
		else
		{
			StartNextActions(0);
		}
		return this;
	}

    /// <summary>
    /// Number of leading actions that have been started; actions below this index get ticked.
    /// </summary>
    private int _index = 0;
	
	public void Update()
	{
		UpdateInternal();
	}

    protected void UpdateInternal()
    {
        // Example: A (non-blocking), B, C (blocking). Starting gives _index 2. Once B completes at
        // i == 1, C starts and _index becomes 3, while A keeps being ticked if it is still
        // running.
        for(int i = 0; i < _index; i ++)
        {
            if(i >= _actions.Count)
                break;
            if(!_actions[i].IsComplete())
            {
                _actions[i].Update();
            }
            else if(i == _index - 1)
            { 
                // This raises _index during the loop, and the loop bound is read again, so newly
                // started actions get their first Update in the same frame.
                StartNextActions(_index);
            }
        }
        // Fires on every Update that finds the sequence complete. The manager removes completed
        // sequences right after updating them.
        if(IsComplete() && OnComplete != null)
            OnComplete(this);
    }

    /// <summary>
    /// Starts actions from start onward until it reaches a blocking one. If none is blocking,
    /// _index is set to the action count.
    /// </summary>
    protected void StartNextActions(int start)
    {
        // An out-of-range start leaves _index unchanged.
        if(start >= _actions.Count)
            return;

        int i = 0;
        for(i = start; i < _actions.Count; i ++)
        {
            var action = _actions[i];
            // The check stops a started action from starting twice, while actions reset by Restart
            // start again. HasStarted is set even if an override of Start skips base.
            if(!action.HasStarted)
            { 
                action.Start();
                action.HasStarted = true;
            }
            if(action.Blocking)
            {
                _index = i + 1;
                break;
            }
        }
        // With no blocking action from start onward, every action is started and ticked.
        if(i == _actions.Count)
            _index = i;
    }

    public bool IsComplete()
    {
        // A sequence with no actions counts as complete at once.
        for(int i = 0; i < _actions.Count; i ++)
            if(!_actions[i].IsComplete())
                return false;
        return true;
    }

    public void ForceComplete()
    {
        for(int i = 0; i < _actions.Count; i ++)
        {
            var action = _actions[i];
            if(!action.IsComplete())
                action.ForceComplete();
        }
        // Raised even when every action was already complete.
        if(OnComplete != null)
            OnComplete(this);
    }
}
