/*
 * A pick tied to one quest: it is hidden unless that quest is active, and it reports the fraction
 * of the quest still to do as its progress. Once StartFadeOut is called, it drives the widget's
 * alpha along _curveData over _fadeTime seconds and then removes itself.
 */
using UnityEngine;

public class SVGuitarPickQuestProgress : SVGuitarPick
{
    public AnimationCurve _curveData;
    
    private string _questId;
    private ProtoQuest _protoQuest = null;
    
    private UIWidget _widget = null;
    
    private bool _isFadingOut = false;
    private float _curFadeTime = 0;
    
    public float _fadeTime = 3f;
    
    /// <summary>
    /// A null or empty id leaves _protoQuest null, so HidePick stays true.
    /// </summary>
    public void Setup(string questId)
    {
        _questId = questId;
        
        if (string.IsNullOrEmpty(_questId))
            return;
        _protoQuest = SVQuestManager.Instance.GetQuest(_questId);
    }
    
    public void StartFadeOut()
    {
        _isFadingOut = true;
    }
    
    override protected void Start()
    {
        _widget = base.GetComponent<UIWidget>();
        base.Start();
    }
    
    public override bool HidePick
    {
        get
        {
            if (_protoQuest != null && _protoQuest.runtimeState == ProtoQuestState.Active)
                return false;
            return true;
        }
    }
    
    public override float Progress
    {
        get
        {
            // Inverts quest progress into the part still left to do; for example, 0.25 done
            // reports 0.75.
            return 1f - SVQuestManager.Instance.GetProgress(_questId);
        }
    }
    
    override protected void Update()
    {
        base.Update();
        
        if (null != _widget)
        {
            // While not fading, the timer is held at 0, so the curve is sampled at its start. Once
            // fading, the curve is sampled at elapsed/_fadeTime; with a _fadeTime of 3, after 1.5
            // seconds it reads the curve at 0.5, and past 3 seconds the pick calls Remove.
            if( _isFadingOut )
            {
                _curFadeTime += Time.deltaTime;
                if (_curFadeTime > _fadeTime)
                    Remove();
            }
            else
            {
                _curFadeTime = 0;
            }
            _widget.alpha = _curveData.Evaluate( _curFadeTime / _fadeTime );
        }
    }
    
}
