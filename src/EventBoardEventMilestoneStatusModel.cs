/*
 * Carries one event-board milestone for a view: the event, the milestone's index within it and
 * whether it is the final milestone. The values are set through the constructor, and the setters
 * are protected, so only subclasses can change them later.
 */
using UnityEngine;

public class EventBoardEventMilestoneStatusModel
{
    protected EventBoardEvent _eventBoardEvent;
    protected int _milestoneIndex;
    protected bool _isFinalMilestone;

    public EventBoardEventMilestoneStatusModel() { }

    public EventBoardEventMilestoneStatusModel(EventBoardEvent inEvent, int inMilestone, bool isFinalMilestone)
    {
        EventBoardEvent = inEvent;
        MilestoneIndex = inMilestone;
        IsFinalMilestone = isFinalMilestone;
    }

    public EventBoardEvent EventBoardEvent
    {
        get { return _eventBoardEvent; }
        protected set { _eventBoardEvent = value; }
    }

    public int MilestoneIndex
    {
        get { return _milestoneIndex; }
        protected set { _milestoneIndex = value; }
    }

    public bool IsFinalMilestone
    {
        get { return _isFinalMilestone; }
        protected set { _isFinalMilestone = value; }
    }
}
