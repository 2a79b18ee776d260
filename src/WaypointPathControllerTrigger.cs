/*
 * Runs a sequence of WaypointPathControllers on one target, with each controller's completion
 * callback starting the next. _currentControllerIndex is -1 while idle and otherwise points at the
 * running entry. After the last entry, OnPathingComplete fires and, with _loop set on an active
 * object, the chain restarts.
 */
using UnityEngine;

public class WaypointPathControllerTrigger : MonoBehaviour
{
    // disable rendering of paths?
    public static bool disableRenderingPaths = false;

    public GameObject _target;
    public bool _startOnEnable = true;
    public WaypointPathController[] _pathControllers;
    public bool _loop = false;
    public bool _drawGizmosExclusive = false;
    private int _currentControllerIndex = -1;

    public event System.Action OnPathingComplete;

    public void Setup(GameObject target, System.Action completeCallback = null)
    {
        _target = target;
        if (completeCallback != null)
        {
            // Each call adds another subscription, so repeating Setup with the same callback
            // invokes it that many times.
            OnPathingComplete += completeCallback;
        }
        this._currentControllerIndex = -1;
    }

    public void BeginPathing()
    {
        if (_pathControllers != null && _pathControllers.Length > 0 && _target != null && _currentControllerIndex < 0)
        {
            PlayControllers();
        }
    }
    public void EndPathing()
    {
        bool wasPathing = _currentControllerIndex >= 0;
        if (_pathControllers != null && _pathControllers.Length > 0 && _target != null && _currentControllerIndex >= 0)
        {
            SkipControllers(true);
        }
        if (wasPathing && OnPathingComplete != null)
        {
            OnPathingComplete();
        }
    }
    public bool IsPathing()
    {
        return _currentControllerIndex > -1;
    }
    void OnEnable()
    {
        if (_startOnEnable)
        {
            BeginPathing();
        }
    }
    void OnDisable()
    {
        if (_startOnEnable)
        {
            EndPathing();
        }
    }

    private void PlayControllers()
    {
        _currentControllerIndex = 0;
        // The method group binds to the parameterless overload, which advances with isEnd false.
        _pathControllers[_currentControllerIndex].StartObjectPathing(_target, PlayNextController);
    }
    
    private void PlayNextController()
    {
        PlayNextController(false);
    }

    private void PlayNextController(bool isEnd)
    {
        _currentControllerIndex++;
        if (_currentControllerIndex < _pathControllers.Length)
        {
            // Returning here keeps the index on the null entry, so IsPathing stays true until
            // EndPathing skips past it.
            if (_pathControllers[_currentControllerIndex] == null)
            {
                // NOTE: may have been removed and destroyed so that it couldn't be assigned to
                return;
            }
            _pathControllers[_currentControllerIndex].StartObjectPathing(_target, PlayNextController);
        }
        else
        {
            _currentControllerIndex = -1;
            if (!isEnd && OnPathingComplete != null)
            {
                OnPathingComplete();
            }
            if (!isEnd && _loop && this.gameObject.activeSelf && this.gameObject.activeInHierarchy)
            {
                BeginPathing();
            }
        }
    }
    
    void SkipControllers(bool isEnding)
    {
        // Each pass stops the current controller, which snaps the target to its last waypoint,
        // then advances. Advancing starts the next controller, which the next pass stops, so every
        // remaining controller ends with the target at its final waypoint. isEnding suppresses the
        // completion event and looping, and EndPathing raises the event itself.
        while (_currentControllerIndex >= 0)
        {
            if (_pathControllers[_currentControllerIndex] != null)
            {
                _pathControllers[_currentControllerIndex].StopObjectPathing();
            }
            PlayNextController(isEnding);
        }
    }
}
