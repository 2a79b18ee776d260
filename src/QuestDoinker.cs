/*
 * Drives the quest alert in the HUD. OnQuestEvent picks one event from the visible quests. Update
 * compares it with what is shown, rolls the alert in or out, and cross-fades the icon animation
 * once the alert is rolled in. RolledIn and RolledOut mark each roll as finished and so let Update
 * go on. Dismiss forces the NONE event, which rolls the alert in.
 */
using UnityEngine;

public class QuestDoinker : MonoBehaviour
{
    // Published Variables ==========================================
    
    public string RollOutAnimationName = "QuestRollOut";
    public string RollInAnimationName  = "QuestRollIn";
    public string NewAnimationName     = "QuestNew";
    public string CompleteAnimationName = "QuestComplete";
    public string ProgressAnimationName = "QuestProgress";
    public string DoinkerAnimationName = "QuestDoinker";


    public Animation RollOut;
    public Animation Icons;
    
    // Private Variables ============================================
    
    private bool           _rolledOut;
    /// <summary>
    /// _rolledOutTarget is the position last requested, while _rolledOut is the position reached.
    /// They differ while a roll animation is still running.
    /// </summary>
    private bool           _rolledOutTarget;
    private string         _animName;
    private SVQuestEventType _event = SVQuestEventType.NONE;
    private SVQuestEventType _newEvent = SVQuestEventType.NONE;
    

    
    // Unity Callbacks ==============================================

    private void Start()
    {
        TormeVexNotifications.QuestEvent += OnQuestEvent;
    }

    private void OnDestroy()
    {
        TormeVexNotifications.QuestEvent -= OnQuestEvent;
    }

    private void OnQuestEvent( string questId, SVQuestEventType eventType )
    {
        SVQuestManager qm = SVQuestManager.Instance;
        if (qm == null)
        {
            return;
        }

        var ql = qm.GetVisibleQuests();
        var qe = qm.GetQuestEvents();
        
        // which is the most important event to show in quest doinker
        _newEvent = SVQuestEventType.NONE;
        foreach(ProtoQuest q in ql)
        {
            SVQuestEventType sqe;
            if( !qe.TryGetValue(q.id, out sqe) )
            {
                sqe = SVQuestEventType.NONE;
            }
            if((sqe < _newEvent))
            {
                _newEvent = sqe;
            }
        }
    }

    private void Update()
    {
        // determine which event we should show
        var newAnim = _animName;
        // The event is mapped to an animation name only while it differs from the one applied.
        // EXPIRING and EXPIRED keep the current name.
        if(_event != _newEvent)
        {
            switch (_newEvent)
            {
                case SVQuestEventType.INTRO:
                    newAnim = NewAnimationName;
                    break;

                case SVQuestEventType.ACTIVE:
                    newAnim = null; // roll in
                    break;

                case SVQuestEventType.EXPIRING: //expiring and expired are using the same alerts
                    break;

                case SVQuestEventType.EXPIRED:
                    break;

                case SVQuestEventType.COMPLETE:
                    newAnim = CompleteAnimationName;
                    break;

                case SVQuestEventType.PROGRESS:                    
                    newAnim = ProgressAnimationName;
                    break;

                case SVQuestEventType.NONE:                    
                    newAnim = null; // roll in
                    break;
            }
        }
        
        // fix up
        if(newAnim == string.Empty)
        {
            newAnim = null;
        }
        
        // alert down
        var rolledOut = ((_animName  != null) && (_animName == newAnim));        
        if(_rolledOutTarget != rolledOut)
        {
            // While the roll is running, _rolledOut is set opposite to the target. This blocks the
            // apply step below until RolledIn or RolledOut brings the two back into line.
            _rolledOut = !rolledOut;
            _rolledOutTarget = rolledOut;
            
            RollOut.Play((_rolledOutTarget ? RollOutAnimationName : RollInAnimationName ));
        }
        
        // apply new animation
        if((_rolledOut == _rolledOutTarget) && (!_rolledOut))
        {
            if((newAnim != _animName) && (newAnim != null) && (newAnim != string.Empty) && (Icons != null))
            {
                Icons.CrossFade(newAnim, 0.5f);
            }
            
            _animName = newAnim;       
            _event = _newEvent;
        }
    }

    public void Dismiss()
    {
        _newEvent = SVQuestEventType.NONE;
    }

    private void RolledIn()
    {
        // A roll-in that finishes after the target has switched back to out is ignored.
        if (!_rolledOutTarget)
        {
            _rolledOut = false;
        }
    }

    private void RolledOut()
    {
        if (_rolledOutTarget)
        {
            _rolledOut = true;
            
            // Roll the alert back in               
            RollOut.Play(DoinkerAnimationName);
        }
    }
}
