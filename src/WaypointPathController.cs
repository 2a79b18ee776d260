/*
 * Moves a target GameObject along a chain of waypoints, either in straight segments at a fixed
 * speed or along Hermite curves timed over a total duration with eased acceleration and
 * deceleration. StartObjectPathing applies any override found on the target's children, recomputes
 * segment lengths when needed, snaps the target to the first waypoint and starts StartPathing.
 * That coroutine crossfades the moving, stopping and idle animations on the target's
 * AnimationPlayer and toggles configured objects at start and end. Progress goes out through
 * static events, and the callback runs when the coroutine finishes.
 */
using UnityEngine;
using System.Collections;

public class WaypointPathController : MonoBehaviour
{
    // disable gizmo rendering for paths?
    public static bool disableGizmos = false;

    public bool initializeOnStart = false;

    public GameObject[] _waypoints;

    public bool _matchFinalNode = false;
    public bool _waitForDone = false;
    public bool _useHermiteCurve = false;
    public bool _normalizeSpeed = false;
    public bool _playInReverse = false;

    /// <summary>
    /// Number of final curves whose rotation is interpolated between the curve's end rotations
    /// instead of being set by the curve; for example, 5 curves with a value of 2 gives curves 3
    /// and 4.
    /// </summary>
    public int _independentlyRotateLastN;

    /// <summary>
    /// Seconds of ease-in at the start and ease-out at the end of a Hermite path. Their sum must
    /// stay below _secondsToCompletePath for the full-speed scale in CalculateAdjustmentConstants
    /// to be finite and positive.
    /// </summary>
    public float _accelerationTime;
    public float _decelerationTime;

    public bool _isDeliveryTargetReached;

    public bool _doNotCache;

    private GameObject _gameobject;
    private HermiteCurve[] _curves;
    private const float DEFAULT_SPEED = 200.0f;
    /// <summary>
    /// True from the first frame StartPathing runs with an AnimationPlayer until just before the
    /// callback is invoked; StopObjectPathing does not clear it.
    /// </summary>
    [HideInInspector]
    [System.NonSerialized]
    public bool isPathing = false;
    private float _totalDistance;
    private float[] _distances;

    private AnimationPlayer _characterAnimation;
    private System.Action _callback;
    private string _goAnimName;
    private string _stopAnimName;
    private string _idleAnimName;

    public AnimationClip MovingAnimation;
    public AnimationClip StoppingAnimation;
    public AnimationClip DoneAnimation;
    /// <summary>
    /// A null argument keeps the current name, while an empty string replaces it and so turns that
    /// crossfade off.
    /// </summary>
    public void SetAnimationNames(string go, string stop, string idle)
    {
        if(go != null)
        {
            _goAnimName = go;
        }
        if(stop != null)
        {
            _stopAnimName = stop;
        }
        if(idle != null)
        {
            _idleAnimName = idle;
        }
    }
    public float _worldUnitsPerSecond = DEFAULT_SPEED;
    /// <summary>
    /// How long before the end of the path the stopping animation begins; a value of zero disables
    /// it in the Hermite mover.
    /// </summary>
    public float _secondsToPlayStopping;
    void Awake()
    {
        if(MovingAnimation != null)
        {
            _goAnimName = MovingAnimation.name;
        }
        if(StoppingAnimation != null)
        {
            _stopAnimName = StoppingAnimation.name;
        }
        if(DoneAnimation != null)
        {
            _idleAnimName = DoneAnimation.name;
        }
        if ( !initializeOnStart )
        {
            Initialize();
        }
    }
    void Start()
    {
        if ( initializeOnStart )
        {
            Initialize();
        }
    }

    private void Initialize()
    {
        CalculateCurves();
        ResetDerivedVariables();
    }

    public delegate void WaypointPassedDelegate(GameObject waypoint, int index, GameObject target);
    public static event WaypointPassedDelegate WaypointPassed;
    private void RaiseWaypointPassed(int index)
    {
        // Index 0 is never reported, so the first waypoint raises no event. The events are static,
        // so handlers receive them from every controller and tell them apart by the target
        // argument.
        if (WaypointPassed != null && index > 0 && index < _waypoints.Length)
        {
            WaypointPassed(_waypoints[index], index, _gameobject);
        }
    }
    public delegate void DeliveryCompleteDelegate(GameObject target, bool isDelivered);
    public static event DeliveryCompleteDelegate DeliveryComplete;
    private void RaiseDeliveryComplete(bool isComplete)
    {
        if (DeliveryComplete != null)
        {
            DeliveryComplete(_gameobject, isComplete);
        }
    }
    private void CalculateCurves()
    {
        if(_useHermiteCurve)
        {
            // Any curve needs at least two waypoints; with only one there are no curves and the
            // total distance is zero.
            _curves = new HermiteCurve[_waypoints.Length - 1];
            int cIdx = _curves.Length - 1;
            for(int i=0; i<_waypoints.Length - 1; i++)
            {
                HermiteCurve c = new HermiteCurve(_waypoints[i].transform,_waypoints[i+1].transform);
                c.IsNormalized = _normalizeSpeed;
                if(_playInReverse)
                {
                    // Reverse play stores the curves back to front; for example, with four
                    // waypoints the curve from waypoint 0 to 1 lands at index 2.
                    _curves[cIdx - i] = c;
                }
                else
                {
                    _curves[i] = c;
                }
            }
        }
        
        _totalDistance = 0.0f;
        _distances = new float[_waypoints.Length-1];
        for(int i=0; i<_waypoints.Length-1; i++)
        {
            if(_useHermiteCurve)
            {
                _distances[i] = _curves[i].ApproximateArcLength;
            }
            else
            {
                _distances[i] = Vector3.Distance(_waypoints[i].transform.position,_waypoints[i+1].transform.position);
            }
            _totalDistance += _distances[i];
        }
    }
    
    public bool _setSpeedFromDistance;
    public float _secondsToCompletePath;
    /// <summary>
    /// Keeps speed, total time and distance consistent. With _setSpeedFromDistance, a 600 unit path
    /// over 3 seconds gives 200 units per second; otherwise 200 units per second gives 3 seconds.
    /// Non-positive results fall back to DEFAULT_SPEED and the time that speed implies.
    /// </summary>
    public void ResetDerivedVariables()
    {
        if(_setSpeedFromDistance && _secondsToCompletePath > 0.0f)
        {
            _worldUnitsPerSecond = _totalDistance / _secondsToCompletePath;
        }
        else if(!_setSpeedFromDistance && _worldUnitsPerSecond > 0.0f)
        {
            // On a zero-length path this sets the time to 0, so a timed zero-length path needs
            // _setSpeedFromDistance.
            _secondsToCompletePath = _totalDistance / _worldUnitsPerSecond;
        }

        if(_worldUnitsPerSecond <= 0.0f)
        {
            _worldUnitsPerSecond = DEFAULT_SPEED;
        }
        if(_secondsToCompletePath <= 0.0f)
        {
            _secondsToCompletePath = _totalDistance / _worldUnitsPerSecond;
        }
        if (_matchDecelForStopping)
        {
            _secondsToPlayStopping = _decelerationTime;
        }
    }
    
    private void TryOverrideWithObject(GameObject go)
    {
        // Iterating a Transform visits only its direct children. The first child with a
        // WaypointOverrideController applies it to this controller, before any recalculation
        // below.
        foreach(Transform t in go.transform)
        {
            WaypointOverrideController woc = t.GetComponent<WaypointOverrideController>();
            if(woc != null)
            {
                woc.ApplyOverride(this);
                break;
            }
        }
    }

    // StartObjectPathing - this calls StartPathing
    // INPUT: go is a GameObject reference that has an AnimationPlayer; callback is invoked when the path is done
    public void StartObjectPathing(GameObject go, System.Action callback = null)
    {
        if(go != null)
        {
            TryOverrideWithObject(go);
            
            // In straight-line mode _curves is never assigned, so this recalculation runs on every
            // start.
            if(_doNotCache || _curves == null)
            {
                CalculateCurves();
                ResetDerivedVariables();
            }

            _gameobject = go;
            _callback = callback;
            if(_gameobject != null)
            {
                _characterAnimation = _gameobject.GetComponent<AnimationPlayer>();
                _gameobject.transform.position = _waypoints[0].transform.position;
                _gameobject.transform.rotation = _waypoints[0].transform.rotation;
            }
            // The delivery flag is reported as pathing begins, not when it ends.
            RaiseDeliveryComplete(_isDeliveryTargetReached);
            StartCoroutine(StartPathing());
        }
    }

    // StopPathing
    public void StopObjectPathing()
    {
        // Stops every coroutine this controller started, including the nested movers; the
        // completion callback is not invoked here.
        StopAllCoroutines();
        RaiseWaypointPassed(_waypoints.Length -1);
        if(_gameobject != null)
        {
            _gameobject.transform.position = _waypoints[_waypoints.Length - 1].transform.position;
            _gameobject.transform.rotation = _waypoints[_waypoints.Length - 1].transform.rotation;
        }
        if(string.IsNullOrEmpty(_idleAnimName) == false)
        {
            _characterAnimation.CrossFade(_idleAnimName);
        }
        UpdateObjectsOnEnd();
    }
    
    public bool _waitForFinalAnimation = true;
    public bool rotateX = true;
    public bool rotateY = true;
    public bool rotateZ = true;

    // StartPathing - called by StartObjectPathing after some setup (plays run animation, delays, etc.)
    IEnumerator StartPathing()
    {
        // Without an AnimationPlayer the coroutine ends at once, leaving the target at the first
        // waypoint, isPathing false and the callback uninvoked.
        if(_characterAnimation == null)
        {
            yield break;
        }

        isPathing = true;
        
        if(string.IsNullOrEmpty(_goAnimName) == false)
        {
            _characterAnimation.CrossFade(_goAnimName);  
        }
        
        UpdateObjectsOnStart();
        
        if(_totalDistance < float.Epsilon && _secondsToCompletePath > float.Epsilon)  // support a 0 dist path with timing
        {
            // On a 0-length path with a non-zero time parameter, just wait out the time.
            yield return new WaitForSeconds(_secondsToCompletePath);
        }
        else if(_useHermiteCurve)
        {
            yield return StartCoroutine(SmoothGameObjectThroughPoints());
        }
        else
        {
            // Each straight segment runs to its own end before the next starts; waypoint events
            // and triggers are raised only by the Hermite mover.
            for(int a=1; a<_waypoints.Length; a++)
            {
                yield return StartCoroutine(MoveGameObjectToPoint(a));
            }
        }
        
        if(_gameobject != null)
        {
            // this is going to be nicer for props that stop moments short of their goal
            if (_matchFinalNode)
            {
                GameObject lastPoint = _waypoints[(_playInReverse) ? 0 : _waypoints.Length - 1];
                _gameobject.transform.position = lastPoint.transform.position;
                _gameobject.transform.rotation = lastPoint.transform.rotation;
            }
            else
            {
                // Without _matchFinalNode the position is left where the mover stopped, and only
                // the rotation is set to a fixed yaw.
                _gameobject.transform.rotation = Quaternion.Euler(0.0f, 220.0f, 0.0f);
            }
        }
        
        if(_characterAnimation == null)
        {
            yield break;
        }
        
        if(_waitForFinalAnimation && _secondsToPlayStopping > 0.0f && string.IsNullOrEmpty(_stopAnimName) == false)
        {
            yield return StartCoroutine(WaitForAnimation(_characterAnimation));
        }
        
        if(_characterAnimation == null)
        {
            yield break;
        }
        
        if(string.IsNullOrEmpty(_idleAnimName) == false)
        {
            _characterAnimation.CrossFade(_idleAnimName, true, 0.0f);
        }
        
        if(_waitForDone)
        {
            yield return StartCoroutine(WaitForAnimation(_characterAnimation));
        }

        UpdateObjectsOnEnd();
        
        System.Action callback = _callback;
        isPathing = false;
        if(callback != null)
        {
            // Cleared before the call so a later stop or restart cannot invoke the same callback
            // twice, and a path started from the callback keeps its own.
            _callback = null;
            callback();
        }
    }
    
    // Hermite curve version of the path mover
    public bool _matchDecelForStopping = true;
    /// <summary>
    /// Advances a raw clock by Time.deltaTime and maps it through the easing curve. Each curve's
    /// local t is found by subtracting the time already spent on earlier curves.
    /// </summary>
    IEnumerator SmoothGameObjectThroughPoints()
    {
        CalculateAdjustmentConstants();
        
        float elapsed = 0.0f;
        float adjustedElapsed = 0.0f;
        // stop starts as true when there is no stopping animation or no lead time, so the stop
        // crossfade is never issued in that case.
        bool stop = (_secondsToPlayStopping == 0.0f || string.IsNullOrEmpty(_stopAnimName));

        // The mask is built with rotateY in its x slot, rotateX in its y slot, and a z slot set
        // when either is on; LerpTransform receives it as built.
        Vector3 rotationMask = new Vector3(rotateY ? 1 : 0,
                                           rotateX ? 1 : 0,
                                           (rotateX || rotateY) ? 1 : 0);
        Transform currentTransform = _gameobject.transform;

        float totalSegmentTime = 0.0f;
        
        for(int i = 0; i < _curves.Length; i++)
        {
            RaiseWaypointPassed(i);
            RaiseCheckForWaypointTriggers(i);
            bool shouldStartIndependentRotation = i >= _curves.Length - _independentlyRotateLastN;

            // In reverse play CalculateCurves has already stored the curves back to front, so they
            // are walked in stored order.
            int indexToUse = i;
            // Each curve gets a share of the total time in proportion to its length; for example,
            // curves of 100 and 300 units over 8 seconds get 2 and 6 seconds.
            float timeForSegment = _distances[indexToUse] / _totalDistance * _secondsToCompletePath;
            
            HermiteCurve curve = _curves[indexToUse];
            if(curve == null)
            {
                // A null entry is logged with a string built from this object's transform, and its
                // segment is skipped.
                string hierarchyString = UIHelper.GetHierarchyString(gameObject.transform);
                SVDebugLog.SplunkLog("WaypointPathController.SmoothGameObjectThroughPoints found null curve", hierarchyString);
                continue;
            }
            float zrot1 = curve.R0.eulerAngles.z;
            float zrot2 = curve.R1.eulerAngles.z;

            while((adjustedElapsed - totalSegmentTime) < timeForSegment)
            {
                elapsed += Time.deltaTime;
                adjustedElapsed = AdjustElapsedTimeForAcceleration(elapsed);
                // A frame that overshoots the segment leaves its surplus in adjustedElapsed, so
                // the next curve starts partway in rather than at t = 0.
                float t = (adjustedElapsed - totalSegmentTime) / timeForSegment;
                if(t > 1.0f)
                {
                    break;
                }
                if(_playInReverse)
                {
                    t = 1.0f - t;
                }
                
                curve.LerpTransform(t,currentTransform, rotationMask, !shouldStartIndependentRotation);   // PUT LOCATION ON CURVE, BUT DO NOT ROTATE IF SHOULDSTART.....IS TRUE

                if (shouldStartIndependentRotation) // if shouldStart..... then rotate along the curve's own rotation calculations
                {
                    currentTransform.rotation = Quaternion.Lerp(curve.R0,curve.R1,t);
                }
                else
                {
                    if(rotateZ && zrot1 != zrot2)
                    {
                        // Assumes that our hermite curve has already set our euler angles. thus we now play damage control with our zee-value.
                        Vector3 rot = currentTransform.rotation.eulerAngles;
                        currentTransform.rotation = Quaternion.Euler(rot.x, rot.y, Mathf.LerpAngle(zrot1, zrot2, t));
                    }
                }

                // Compares the raw clock, not the eased one; for example, an 8 second path with
                // 1.5 seconds of stopping starts the crossfade once more than 6.5 seconds have
                // passed.
                if(!stop && elapsed > _secondsToCompletePath - _secondsToPlayStopping)
                {
                    stop = true;
                    _characterAnimation.CrossFade(_stopAnimName, true);
                }
                yield return null;
            }
            totalSegmentTime += timeForSegment;
        }
        RaiseWaypointPassed(_waypoints.Length -1);
    }
    
    private float _accelerationDistance;
    private float _decelerationStartTime;
    private float _decelerationDistance;
    private float _fullSpeedModifier;
    /// <summary>
    /// Precomputes the easing constants from the current timings. For example, 10 seconds with 2 of
    /// acceleration and 2 of deceleration gives half-distances of 1, deceleration from 8, and a
    /// full-speed scale of 8 / 6 (about 1.33), so the eased clock still ends at 10.
    /// </summary>
    private void CalculateAdjustmentConstants()
    {
        _accelerationDistance = _accelerationTime * 0.5f;
        _decelerationStartTime = _secondsToCompletePath - _decelerationTime;
        _decelerationDistance = _decelerationTime * 0.5f;
        
        float fullWeight = _decelerationStartTime - _accelerationTime;
        float weightedLength = fullWeight + _decelerationDistance + _accelerationDistance;
        _fullSpeedModifier = weightedLength / fullWeight;
    }
        
    // This is applied only along the control paths. It is known as
    // "easing": the elapsed time is eased in over the acceleration time
    // and eased out over the deceleration time, with full speed between.
    private float AdjustElapsedTimeForAcceleration(float elapsed)
    {
        // With neither easing time set, the raw clock is returned unchanged.
        float ret = elapsed;
        if(_accelerationTime > 0.0f || _decelerationTime > 0.0f)
        {
            // Quadratic ease-in that reaches half the acceleration time; for example, with 2
            // seconds, elapsed 1 gives 0.5 squared times 1 = 0.25 and elapsed 2 gives 1.
            if(_accelerationTime > 0.0f && elapsed < _accelerationTime)
            {
                float normalizedAccelTime = elapsed / _accelerationTime;
                normalizedAccelTime *= normalizedAccelTime;
                ret = normalizedAccelTime * _accelerationDistance;
            }
            else if(_decelerationTime > 0.0f && elapsed > _decelerationStartTime && elapsed < _secondsToCompletePath)
            {
                // Mirrored quadratic ease-out; for example, with deceleration from 8 over 2
                // seconds on a 10 second path, elapsed 9 gives 1 - 0.25 = 0.75, and then 10 - 1 +
                // 0.75 = 9.75.
                float normalizedDecelTime = (elapsed - _decelerationStartTime) / _decelerationTime;
                --normalizedDecelTime;
                normalizedDecelTime *= normalizedDecelTime;
                normalizedDecelTime = 1.0f - normalizedDecelTime;
                ret = _secondsToCompletePath - _decelerationDistance + normalizedDecelTime * _decelerationDistance;
            }
            else
            {
                // Full speed in the middle, scaled so the pieces join: elapsed 5 gives 1 + 3 *
                // 1.33 = 5, and elapsed 8 gives 9, where the ease-out begins. This branch also
                // covers time past the end, where the clock keeps growing.
                float subt = elapsed - _accelerationTime;
                ret = _accelerationDistance + subt * _fullSpeedModifier;
            }
        }
        return ret;
    }

    // Straight line version of the path mover
    IEnumerator MoveGameObjectToPoint(int index)
    {
        float elapsed = 0.0f;
        bool stop = false;
        
        Vector3 start = _waypoints[index-1].transform.position;
        Vector3 runToPoint = _waypoints[index].transform.position;
        Transform transform = _gameobject.transform;
            
        // Segment time comes from the speed, not from _secondsToCompletePath; for example, 100
        // units at 200 per second take 0.5 seconds.
        float totalTime = _distances[index-1] / _worldUnitsPerSecond;
        // A zero-length segment finishes without a frame, and starts the stopping animation at
        // once when one is named and has any lead time.
        if(totalTime < float.Epsilon)
        {
            // go straight to the stop anim to help sell the length "0 path" example
            if(string.IsNullOrEmpty(_stopAnimName) == false && elapsed > totalTime - _secondsToPlayStopping)
            {
                stop = true;
                _characterAnimation.CrossFade(_stopAnimName, true);
            }
            yield break;
        }
        
        Vector3 direction = (runToPoint - transform.position).normalized;
        Quaternion lookRotation = Quaternion.LookRotation(direction);
        
        transform.rotation = lookRotation;
        
        do
        {
            // Position is set before the clock advances, so the first frame sits at the start and
            // the loop exits before t reaches 1. The exact end point is reached as the next
            // segment's start or through _matchFinalNode.
            float t = elapsed/totalTime;
            
            Vector3 pos = start;
            if(Vector3.Distance(start,runToPoint) != 0)
            {
                pos = Vector3.Lerp(start, runToPoint, t);
            }

            transform.position = pos;

            elapsed += Time.deltaTime;
            if(!stop && string.IsNullOrEmpty(_stopAnimName) == false && elapsed > totalTime - _secondsToPlayStopping)
            {
                stop = true;
                _characterAnimation.CrossFade(_stopAnimName, true);
            }
            yield return null;
        }
        while(elapsed < totalTime);
    }
    
    // This is an embedded IEnumerator to block until animation finishes.
    IEnumerator WaitForAnimation(AnimationPlayer animation)
    {
        // Yields at least one frame, then polls _characterAnimation each frame until
        // IsWaitingForFinish is false or the player is gone.
        do
        {
            yield return null;
            if(_characterAnimation == null)
            {
                yield break;
            }
        }
        while (_characterAnimation.IsWaitingForFinish());
    }
    
    // These are not IEnumerators. They enable or disable objects when pathing starts and ends
    
    public GameObject[] _objectsToEnableOnStart;
    public GameObject[] _objectsToDisableOnStart;
    public GameObject[] _objectsToEnableOnEnd;
    public GameObject[] _objectsToDisableOnEnd;

    private void UpdateObjectsOnStart()
    {
        // Null entries are skipped. Enabling runs before disabling, so an object that appears in
        // both lists ends inactive.
        foreach(GameObject g in _objectsToEnableOnStart)
        {
            if(null != g)
            {
                g.SetActive(true);
            }
        }
        foreach(GameObject g in _objectsToDisableOnStart)
        {
            if(null != g)
            {
                g.SetActive(false);
            }
        }
    }
    private void UpdateObjectsOnEnd()
    {
        foreach(GameObject g in _objectsToEnableOnEnd)
        {
            if(null != g)
            {
                g.SetActive(true);
                
            }
        }
        foreach(GameObject g in _objectsToDisableOnEnd)
        {
            if(null != g)
            {
                g.SetActive(false);
                
            }
        }
    }

    [System.Serializable]
    public class EnableObjectAtWaypoint
    {
        public GameObject _targetWaypoint;
        public GameObject _targetObject;
    }
    public EnableObjectAtWaypoint[] _objectsToEnableAtWaypoint;

    /// <summary>
    /// Called only from the Hermite mover, once per curve index before that curve plays, so the
    /// last waypoint index is never checked. Matches are found by reference and activated, never
    /// deactivated.
    /// </summary>
    private void RaiseCheckForWaypointTriggers(int currentWaypoint)
    {
        if (_objectsToEnableAtWaypoint.Length > 0)
        {
            for (int everyEnglishPerson = 0; everyEnglishPerson < _objectsToEnableAtWaypoint.Length; everyEnglishPerson++)
            {
                if (_objectsToEnableAtWaypoint[everyEnglishPerson]._targetWaypoint != null
                    && _objectsToEnableAtWaypoint[everyEnglishPerson]._targetWaypoint == _waypoints[currentWaypoint]
                        && _objectsToEnableAtWaypoint[everyEnglishPerson]._targetObject != null)
                {
                    _objectsToEnableAtWaypoint[everyEnglishPerson]._targetObject.SetActive(true);
                }
            }
        }
    }
}
