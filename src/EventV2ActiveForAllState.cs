using UnityEngine;

public abstract class EventV2ActiveForAllState<TriggerType, ContextType> : EventV2State<TriggerType, ContextType>
    where ContextType : class, IEventTypeV2Context
{
    /// <summary>
    /// Set by RegisterHandlers and cleared in DoExiting, so a later entry on the same instance
    /// registers the handlers again.
    /// </summary>
    bool registeredHandlers = false;

    protected EventV2ActiveForAllState() : base()
    {

    }

    public override bool IsActiveForMeState
    {
        get { return false; }
    }

    public override bool IsActiveForAllState
    {
        get { return true; }
    }

    public override bool IsTutorialCompleteState
    {
        get { return false; }
    }

    protected override void DoEnteringFromStorage()
    {
        Log("DoEnteringFromStorage()");
        if (!registeredHandlers)
        {
            RegisterHandlers();
        }
    }

    protected override void DoEntering()
    {
        Log("DoEntering()");

        if (!registeredHandlers)
        {
            RegisterHandlers();
        }
    }

    protected override void DoExiting()
    {
        Log("DoExiting()");

        UnregisterHandlers();
        registeredHandlers = false;
    }

    protected virtual void RegisterHandlers()
    {
        registeredHandlers = true;
    }

    protected virtual void UnregisterHandlers()
    {

    }

    /// <summary>
    /// Does nothing when no manager was found for the context ID or the player is not eligible;
    /// OnStartEvent runs only when both checks pass.
    /// </summary>
    public virtual void StartEventIfEligible()
    {
        if(_manager != null && _manager.IsEligibleForMe())
        {
            OnStartEvent();
        }
    }

    protected virtual void OnStartEvent()
    {
        // nothing by default, but subclasses can disregard setting of this class' DoEntering() and instead do their own handling
    }
}
