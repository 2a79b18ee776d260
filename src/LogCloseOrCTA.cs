/*
 * Logs a configurable close statistic when the object is destroyed, unless OnClickAction ran
 * first. OnClickAction logs its own action statistic when a counter is set.
 */
using UnityEngine;

public class LogCloseOrCTA : MonoBehaviour {

    public string CloseCounter;
    public string CloseKingdom;
    public string ClosePhylum;
    public string CloseClass;    
    public string CloseFamily;
    public string CloseGenus;

    public string ActionCounter;
    public string ActionKingdom;
    public string ActionPhylum;
    public string ActionClass;
    public string ActionFamily;
    public string ActionGenus;

    private bool cta = false;

    void OnDestroy()
    {
        if (!cta && !string.IsNullOrEmpty(CloseCounter))
        {
            StatManager.Instance.TrackCount(CloseCounter, CloseKingdom, ClosePhylum, CloseClass, CloseFamily, CloseGenus, 1);
        }
    }

    void OnClickAction()
    {
        if (!string.IsNullOrEmpty(ActionCounter))
        {
            StatManager.Instance.TrackCount(ActionCounter, ActionKingdom, ActionPhylum, ActionClass, ActionFamily, ActionGenus, 1);
        }
        // Set even when no action counter is configured, so any call to this method suppresses the
        // close log.
        cta = true;
    }
}
