/*
 * Swaps between an open and a closed visual based on the prototype's open expression, read through
 * the required data script. The expression is evaluated on start and then at most once per second,
 * and the visuals are swapped only when the result changes. In visit mode the open visual is
 * always shown. When a visual is switched on, its auto-playing intro animation is restarted.
 */
using UnityEngine;

[RequireComponent(typeof(SVDataScript))]
public class OpenClosedVisual : MonoBehaviour {
    public GameObject openVisual;
    public GameObject closedVisual;
    private bool _isOpen;
    private long _checkTimestamp;
    private SVDataScript _dataScript;

    public SVDataScript DataScript
    {
        get
        {
            // The data script is fetched lazily on first use and cached.
            if (_dataScript == null)
            {
                _dataScript = GetComponent<SVDataScript>();
            }
            return _dataScript;
        }
    }

    public IProtoOpenClosed ProtoData
    {
        get
        {
            return DataScript.Data as IProtoOpenClosed;
        }
    }

    // Use this for initialization
    void Start () {
        SwitchVisual( ProtoData.openExpression.EvaluateOrDefault( false ) );
    }

    // Update is called once per frame
    void Update () {
        // The timestamp throttles evaluation to at most once per Unix second.
        if ( SVTime.CurrentUnix() >= _checkTimestamp )
        {
            bool isOpen = ProtoData.openExpression.EvaluateOrDefault( false );
            if ( isOpen != _isOpen )
            {
                SwitchVisual( isOpen );
            }
            _checkTimestamp = SVTime.CurrentUnix()+1;
        }
    }

    public void SwitchVisual( bool isOpen )
    {
        // Always turn on open when in visit mode
        if( SVGameManager.VisitMode ) {
            SetVisualActive( closedVisual, false );
            openVisual.SetActive( true );
        }
        else {
            _isOpen = isOpen;
            SetVisualActive( openVisual, _isOpen );
            SetVisualActive( closedVisual, !_isOpen );
        }
    }

    private void SetVisualActive( GameObject visual, bool activeFlag )
    {
        // Skipping objects already in the requested state keeps an animation from restarting on
        // every call.
        if ( visual != null && visual.activeSelf != activeFlag )
        {
            visual.SetActive( activeFlag );

            // Make sure to start playing the intro animation when turning it on
            if ( activeFlag )
            {
                Animation anim = visual.GetComponent<Animation>();
                if ( anim != null && anim.playAutomatically )
                {
                    // A zero-length crossfade with StopAll restarts the default clip at once.
                    anim.CrossFade( anim.clip.name, 0, PlayMode.StopAll );
                }
            }
        }
    }
}
