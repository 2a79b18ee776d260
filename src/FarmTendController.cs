/*
 * Drives an animation target through a chain of FarmState objects. Setup picks a start state from
 * a FarmTendStart and enters it. Update then polls the state each frame and moves on to whatever
 * ChooseNextState returns. Every switch calls ExitState on the old state before EnterState on the
 * new one. _currentState, _animTarget and _stateParams are shared by all of these steps.
 * StopRunning lets the current state play out and then ends the chain, after which IsRunning
 * reports false.
 */
using UnityEngine;

public class FarmTendController : MonoBehaviour
{
    private FarmState _currentState = null;
    private bool _stopRunning = false;
    private FarmStateParams _stateParams = null;

    private AnimationPlayer _animTarget;
    //for Artists to test from scene.
    public FarmTendStart autoTendStart = null;
    public string autoHero;

    public void StopRunning()
    {
        _stopRunning = true;
    }

    public bool IsRunning()
    {
        return _currentState != null;
    }

    // Use this for initialization
    public void Awake()
    {
        // Builds the hero named by autoHero under this object at zero local position and rotation,
        // then starts it with random clip selection enabled.
        if (autoTendStart != null && autoHero != null)
        {
            var pHero = PelneVexDatabase.GetDataByTypeAndId<ProtoHero>(autoHero);
            var heroVisual = pHero.GetVisual();
            var prefab = SVAssetManager.Load<GameObject>(heroVisual);
            var heroGameObject = GameObject.Instantiate(prefab);
            heroGameObject.transform.parent = transform;
            heroGameObject.transform.localPosition = Vector3.zero;
            heroGameObject.transform.localRotation = Quaternion.Euler(Vector3.zero);
            AnimationPlayer target = heroGameObject.GetComponent<AnimationPlayer>();

            Setup(target, autoTendStart, true);
        }
    }


    public void Setup(AnimationPlayer target, FarmTendStart start, bool randomAnim)
    {
        // Exiting first means any previous state gets OnExit with the target it was entered with,
        // before _animTarget is replaced.
        StopAll();
        _currentState = null;
        _animTarget = target;
        _stopRunning = false;
        _stateParams = null;

        if (_animTarget != null)
        {
            _stateParams = FarmStateParams.FindStateParams(_animTarget.transform);
            _animTarget.Stop(false);

            if (start != null)
            {
                if (start.StartStates.Length > 0)
                {
                    // The index is chosen by ChooseVariant from the StartStateProbability array,
                    // so that array is read alongside StartStates.
                    var iState = FarmState.ChooseVariant(start.StartStates.Length, start.StartStateProbability);
                    _currentState = start.StartStates[iState];
                }
            }
        }

        if (_currentState != null)
        {
            // Only this first entry can randomise the clip or offset; later transitions from
            // Update enter with both flags false.
            EnterState(randomAnim, start != null ? start.RandomStart : false);
        }
    }

    public void SetOffset(float animOffset)
    {
        if (_animTarget != null)
        {
            // Only FarmAnimState accepts an offset; for any other state, or with no target, the
            // call does nothing.
            if (_currentState is FarmAnimState)
            {
                FarmAnimState animState = _currentState as FarmAnimState;
                animState.SetAnimOffset(gameObject, _animTarget.gameObject, animOffset);
            }
        }
    }

    public void StopAll()
    {
        if (_currentState != null)
        {
            ExitState();
            _currentState = null;
        }

        if (_animTarget != null)
        {
            _animTarget.Stop(false);
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (_currentState != null)
        {
            // When stopping, no early switch is taken, so the current state can finish.
            if (!_stopRunning)
            {
                var nextState = _currentState.ChooseNextState(_stateParams, true);
                // A different state returned here takes over at once, and this frame's IsPlaying
                // poll is skipped.
                if (nextState != _currentState)
                {
                    ExitState();
                    _currentState = nextState;
                    EnterState();
                    return;
                }
            }

            var keepPlaying = UpdateState();
            if (!keepPlaying)
            {
                ExitState();
                // Once stopping, a finished state is not replaced, so _currentState becomes null
                // and Update goes idle.
                if (_stopRunning)
                {
                    _currentState = null;
                }
                else
                {
                    // A null result ends the chain the same way a stop does.
                    _currentState = _currentState.ChooseNextState(_stateParams);
                    if (_currentState != null)
                    {
                        EnterState();
                    }
                }
            }
        }
    }

    private void EnterState(bool randomAnim = false, bool randomStart = false)
    {
        if (_animTarget != null && _currentState != null)
        {
            var canPlay = _currentState.OnEnter(_stateParams, this.gameObject, _animTarget.gameObject);
            if (!canPlay)
            {
                // If OnEnter refuses, clearing the state halts Update on the next frame.
                _currentState = null;
            }
            else
            {
                if (_currentState is FarmAnimState)
                {
                    if (randomAnim || randomStart)
                    {
                        FarmAnimState animState = _currentState as FarmAnimState;

                        // A random clip index is picked only for sequence states that have at
                        // least one clip name; for example, 3 clips gives an index in 0 to 2.
                        if (randomAnim && animState.PlayAsSequence && animState.AnimClipNames != null && animState.AnimClipNames.Length > 0)
                        {
                            var iRand = UnityEngine.Random.Range(0, animState.AnimClipNames.Length);
                            animState.SetAnimIndex(this.gameObject, _animTarget.gameObject, iRand);
                        }
                        if (randomStart)
                        {
                            // Random.value lies in [0, 1], so the offset is a fraction of the
                            // clip.
                            var fOffset = UnityEngine.Random.value;
                            animState.SetAnimOffset(this.gameObject, _animTarget.gameObject, fOffset);
                        }
                    }
                }
            }
        }
    }

    private bool UpdateState()
    {
        if (_animTarget != null && _currentState != null)
        {
            var keepPlaying = _currentState.IsPlaying(_stateParams, this.gameObject, _animTarget.gameObject);

            if (keepPlaying == true)
            {
                return true;
            }
        }
        // A missing target or state counts as finished, which makes Update exit and advance.
        return false;
    }

    private void ExitState()
    {
        if (_animTarget != null && _currentState != null)
        {
            _currentState.OnExit(_stateParams, this.gameObject, _animTarget.gameObject);
        }
    }
}
