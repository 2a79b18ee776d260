/*
 * Abstract root for event states. Subclasses must say whether they are active for me and for all,
 * and may override the defaults of tutorial complete (true) and event over (false).
 */
using UnityEngine;

public abstract class EventV2StateBase : IEventTypeV2BaseState
{
    public const string UNDEFINED_STATE = "UNDEFINED_STATE";

    public abstract bool IsActiveForMeState
    {
        get;
    }

    public abstract bool IsActiveForAllState
    {
        get;
    }

    protected EventV2StateBase()
    {

    }

    public virtual bool IsTutorialCompleteState
    {
        get { return true; }
    }

    public virtual bool IsEventOver
    {
        get { return false; }
    }
}
