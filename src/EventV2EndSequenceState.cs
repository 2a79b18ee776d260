/*
 * Reuses the tutorial state's flow with the event's end FTUE quest instead of the intro quest,
 * because it overrides only the quest id lookup; the lookup returns null when there is no context
 * or proto event.
 */
using UnityEngine;

public abstract class EventV2EndSequenceState<TriggerType, ContextType> : EventV2TutorialState<TriggerType, ContextType>
    where ContextType : class, IEventTypeV2Context
{
    protected EventV2EndSequenceState() : base()
    {

    }

    protected override string GetFTUEQuestId()
    {
        string questId = null;
        if(_context != null && _context.ProtoEventV2 != null)
        {
            questId = _context.ProtoEventV2.endFTUEQuestId;
        }
        return questId;
    }
}
