/*
 * Picks one WaypointPathControllerTrigger from a list, begins it, and forwards any trigger's
 * completion to OnComplete. The index comes from the orderboard's last filled recipient when
 * _useOrderRecipients is set, otherwise from a StartPath(int) suggestion, otherwise from a random
 * pick. An unusable index falls back to entry 0.
 */
using UnityEngine;
using System.Linq;

public class WaypointPathControllerTriggerSelector : MonoBehaviour
{
    private const int NO_PATH_SUGGESTION = -1;

    public WaypointPathControllerTrigger[] _pathTriggers;
    private GameObject _target;
    public bool _startOnEnable = true;
    public bool _useOrderRecipients = true;

    public System.Action OnStart;
    public System.Action OnComplete;

    private WaypointPathControllerTrigger _currentPath;

    private int _suggestedPathIndex = NO_PATH_SUGGESTION;
    
    void Awake()
    {
        ReassignTarget();
        foreach (WaypointPathControllerTrigger t in _pathTriggers)
        {
            if (null != t)
            {
                // The completion of every trigger is forwarded, not only the current path's.
                t.OnPathingComplete += OnPathingComplete;
            }
        }
    }
    
    private void OnEnable()
    {
        if (_startOnEnable)
        {
            StartPath();
        }
    }

    private void OnDisable()
    {
        if (_startOnEnable && null != _currentPath)
        {
            _currentPath.EndPathing();
        }
    }

    public void Setup(GameObject target)
    {
        _target = target;
        ReassignTarget();
    }

    public void Setup(System.Action completeCallback)
    {
        // Replaces, rather than adds to, any earlier callback.
        OnComplete = completeCallback;
    }
    
    public void Setup(GameObject target, System.Action completeCallback)
    {
        _target = target;
        OnComplete = completeCallback;
        ReassignTarget();
    }

    private void ReassignTarget()
    {
        if (_target != null)
        {
            foreach (WaypointPathControllerTrigger t in _pathTriggers)
            {
                if (null != t)
                {
                    // Calls the trigger's Setup without a callback, so no extra completion
                    // subscriptions are added.
                    t.Setup(_target);
                }
            }
        }
    }

    public void StartPath(int suggestedIndex)
    {
        // Only an index below the length is stored; with three triggers, 5 is ignored, while a
        // negative value is stored and later replaced by a random pick.
        if (_pathTriggers.Length > suggestedIndex)
        {
            _suggestedPathIndex = suggestedIndex;
        }
        StartPath();
    }

    public void StartPath()
    {
        if (_pathTriggers.Length == 0)
        {
            return;
        }
        
        if (_useOrderRecipients)
        {
            Orderboard b = OrderboardManager.Instance.GetOrderboard("Default_Orderboard_01") as Orderboard;
            if (null != b)
            {
                ProtoOrderRecipient r = b.LastOrderFilledRecipient;
                if (null != r)
                {
                    _suggestedPathIndex = r.pathIndex;
                }
            }
        }
        
        if (_suggestedPathIndex < 0)
        {
            // Random.Range with int bounds excludes the maximum, so the pick is 0 to Length - 1.
            _suggestedPathIndex = Random.Range(0, _pathTriggers.Length);
        }

        if (!StartSuggestedPath())
        {
            _currentPath = _pathTriggers[0];
            if (null != _currentPath)
            {
                _currentPath.BeginPathing();
            }
        }
    }

    public bool StartSuggestedPath()
    {
        if (_suggestedPathIndex != NO_PATH_SUGGESTION && _pathTriggers.Count() > 0 && _pathTriggers.Length > _suggestedPathIndex)
        {
            _currentPath = _pathTriggers[_suggestedPathIndex];
            // The suggestion is consumed even when the entry is null, in which case StartPath
            // falls back to entry 0; an index past the end is left in place.
            _suggestedPathIndex = NO_PATH_SUGGESTION;
            if (null != _currentPath)
            {
                _currentPath.BeginPathing();
                return true;
            }
        }
        return false;
    }

    private void OnPathingComplete()
    {
        if (OnComplete != null)
        {
            OnComplete();
        }
    }
}
