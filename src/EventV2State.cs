using Solid.State;
using UnityEngine;

public abstract class EventV2State<TriggerType, ContextType> : EventV2StateBase, Solid.State.ISolidState
    where ContextType : class, IEventTypeV2Context
{
    protected SolidMachine<TriggerType> _machine = null;
    protected ContextType _context = null;
    protected EventTypeV2Manager _manager = null;

    protected EventV2State() : base()
    {

    }

    protected virtual void DoEnteringFromStorage()
    {
        // nothing by default, but subclasses can disregard setting of this class' EnteringFromStorage() and instead do their own handling
    }

    protected virtual void DoEntering()
    {
        // nothing by default, but subclasses can disregard setting of this class' Entering() and instead do their own handling
    }

    protected virtual void DoExiting()
    {
        // nothing by default, but subclasses can disregard setting of this class' Exiting() and instead do their own handling
    }

    /// <summary>
    /// Callers stop on false, so no DoEntering, DoExiting or quest handling runs without both a
    /// context and a machine.
    /// </summary>
    protected bool isContextValid(string action)
    {
        if (_context == null)
        {
            Log("Context not set for " + action);
            return false;
        }

        if (_machine == null)
        {
            Log("State Machine not set for " + action);
            return false;
        }

        return true;
    }

    /// <summary>
    /// The context is dereferenced before the validity check, so a null context or one of another
    /// type throws here rather than being logged.
    /// </summary>
    public void EnteringFromStorage(object context)
    {
        _context = context as ContextType;
        _machine = _context.Machine as SolidMachine<TriggerType>;
        // The manager may be null; it is not part of the validity check and users must test it
        // themselves.
        _manager = EventV2Manager.Instance.GetEventManager(_context.ID);
      
        if (!isContextValid("EnteringFromStorage"))
        {
            return;
        }

        DoEnteringFromStorage();
    }

    /// <summary>
    /// The three entry points repeat the same setup because any of them may be the first call on
    /// this instance.
    /// </summary>
    public void Entering(object context)
    {
        _context = context as ContextType;
        _machine = _context.Machine as SolidMachine<TriggerType>;
        _manager = EventV2Manager.Instance.GetEventManager(_context.ID);

        if (!isContextValid("Entering"))
        {
            return;
        }

        DoEntering();

    }

    /// <summary>
    /// Fields are refreshed again on exit so DoExiting sees the context passed now, not the one
    /// from entry.
    /// </summary>
    public void Exiting(object context)
    {
        _context = context as ContextType;
        _machine = _context.Machine as SolidMachine<TriggerType>;
        _manager = EventV2Manager.Instance.GetEventManager(_context.ID);

        if (!isContextValid("Exiting"))
        {
            return;
        }

        DoExiting();
    }

    protected void Log(string message)
    {
    }
}
