/*
 * Exposes one event-board event to the UI, either in a standalone dialog or as a card in the
 * message-of-the-day dialog. The event comes from Initialize, or from the manager's current event
 * at Start when nothing else initialized it. The properties read from that event and return null,
 * -1 or 0 when it is missing, so the view can bind before any data arrives. Setting the event also
 * looks up the following event, which drives the next-event properties. A change of current event
 * closes and reopens the dialog, or rebuilds the cards.
 */
using Legacy.Wellezo.Dravalin.ZLocalization;

public class EventBoardEventViewModel : ViewModelBase, IMotdData
{
    /// <summary>
    /// Initialize expects exactly this many models; any other count leaves the event unset.
    /// </summary>
    private const int REQUIRED_ARGUMENT_COUNT = 1;
    
    protected EventBoardEvent _eventBoardEvent = null;
    protected EventBoardEvent _nextBoardEvent = null;
    protected EventBoardEventMilestoneStatusModel[] _milestoneStatusModels = null;

    public ProtoMotd MotdData { get; set; }
    public MotdMainDialog MotdMainDialog { get; set; }

	public EventBoardEvent EventBoardEvent
	{
        get 
        { 
            return _eventBoardEvent; 
        }
        // Every assignment also refreshes NextBoardEvent through the manager, so the two events
        // stay paired.
        protected set 
        { 
            _eventBoardEvent = value;
            SetNextEvent();
        }
	}

    public EventBoardEvent NextBoardEvent
    {
        get
        {
            return _nextBoardEvent;
        }
        protected set
        {
            _nextBoardEvent = value;
        }
    }

    /// <summary>
    /// Marks the current event as seen. It also marks the ending reminder as seen when the event
    /// stops within the configured duration. For example, an event stopping in 1800 seconds with a
    /// duration setting of 3600 sets SawReminderMOTD.
    /// </summary>
    public void Start()
    {
        if (!IsInitialized)
        {
            Initialize(null, EventBoardManager.Instance.CurrentEvent);
            EventBoardManager.SawCurrentMOTD = true;

            long endReminderDuration = (int)PelneVexDatabase.GetSetting("EventBoardEventEndingHudReminderDuration");

            if (EventBoardEvent != null &&
                EventBoardEvent.StopTimestampEvaluated - SVTime.CurrentUnix() <= endReminderDuration)
            {
                EventBoardManager.SawReminderMOTD = true;
            }
        }

        // Subscribes on every Start, even when already initialized; OnDestroy removes the handler.
        EventBoardManager.NewCurrentEvent += OnNewCurrentEvent;
    }

    private void OnDestroy()
    {
        EventBoardManager.NewCurrentEvent -= OnNewCurrentEvent;
        base.OnDestroy();
    }

    public override void Initialize(ViewModelBase parent, params object[] models)
    {
        base.Initialize(parent, models);

        // A null first model passes this check and leaves the event null; only a non-null model of
        // another type, or a wrong count, is rejected. base.Initialize has already run either way.
        if (models.Length != REQUIRED_ARGUMENT_COUNT || !(models[0] is EventBoardEvent) && models[0] != null)
        {
            return;
        }

        EventBoardEvent = models[0] as EventBoardEvent;

        if (EventBoardEvent != null && EventBoardEvent.Data.milestones != null)
        {
            // Builds one status model per milestone and flags only the last index as the end boss.
            // For example, with five milestones, index 4 is the end boss.
            _milestoneStatusModels = new EventBoardEventMilestoneStatusModel[EventBoardEvent.Data.milestones.Length];
            for(int i = 0; i < EventBoardEvent.Data.milestones.Length; ++i)
            {
                bool isEndBoss = (i == EventBoardEvent.Data.milestones.Length-1);
                _milestoneStatusModels[i] = new EventBoardEventMilestoneStatusModel(EventBoardEvent, i, isEndBoss);
            }
        }
    }

    public void SetNextEvent()
    {
        NextBoardEvent = EventBoardManager.Instance.GetNextEvent(EventBoardEvent);
    }


    /// <summary>
    /// Re-read every second; -1 means there is no event.
    /// </summary>
    [Observe(ObserveFrequency.Second)]
    public float timeLeft { get {
            if (EventBoardEvent == null)
            { 
                return -1; 
            }

            float timeLeft = SVTime.SecondsUntil(EventBoardEvent.StopTimestampEvaluated);
            return timeLeft;
        }
    }
	
	public string descriptionTitle { get {
            if (EventBoardEvent == null || EventBoardEvent.Data == null)
            {
                return null;
            }
            return ZLoc.T("Dialogs", EventBoardEvent.Data.descriptionTitleKey); 
        } 
    }

	public string description { get {
            if (EventBoardEvent == null || EventBoardEvent.Data == null)
            {
                return null;
            }
            return ZLoc.T("Dialogs", EventBoardEvent.Data.descriptionKey); 
        }
    }

	public string icon { get {
            if (EventBoardEvent == null || EventBoardEvent.Data == null)
            {
                return null;
            }
            return EventBoardEvent.Data.icon; 
        }
    }

	public string bonusIcon { get {
            if (EventBoardEvent == null || EventBoardEvent.Data == null)
            {
                return null;
            }
            return EventBoardEvent.Data.bonusIcon; 
        }
    }

    public string bonusQuantity
    {
        get 
        {
            if (EventBoardEvent == null || EventBoardEvent.Data == null)
            {
                return null;
            }
            // An empty key gives an empty string rather than null; showBonusInfo treats the two
            // the same.
            if (string.IsNullOrEmpty(EventBoardEvent.Data.bonusQuantityKey))
            {
                return string.Empty;
            }
            return ZLoc.T("Dialogs", EventBoardEvent.Data.bonusQuantityKey); 
        }
    }

    public string bonusDescription
    {
        get 
        {
            if (EventBoardEvent == null || EventBoardEvent.Data == null)
            {
                return null;
            }
            if (string.IsNullOrEmpty(EventBoardEvent.Data.bonusDescriptionKey))
            {
                return string.Empty;
            }
            return ZLoc.T("Dialogs", EventBoardEvent.Data.bonusDescriptionKey); 
        }
    }

    public bool showBonusInfo
    {
        get
        {
            // True when at least one of icon, quantity or description is non-empty.
            return !(string.IsNullOrEmpty(bonusIcon) && string.IsNullOrEmpty(bonusQuantity) && string.IsNullOrEmpty(bonusDescription));
        }
    }

    public float milestoneProgressRatio
    {
        get 
        {
            if (EventBoardEvent == null)
            {
                return 0.0f;
            }
            return EventBoardEvent.GetMilestoneProgressRatio(); 
        } 
    }

    public EventBoardEventMilestoneStatusModel[] milestoneStatusModels
    {
        get 
        {
            return _milestoneStatusModels;
        }
    }

    public string progressText
    {
        get 
        {
            if (EventBoardEvent == null)
            {
                return null;
            }
            // The denominator is past milestones plus the current incremental one. For example,
            // progress 3 with 8 past and 2 incremental gives "3/10".
            return (string.Empty + EventBoardEvent.GetMilestoneProgress() + "/" + (EventBoardEvent.PastTotalMilestones + EventBoardEvent.CurrentIncrementalMilestone)); 
        }
    }

    public string phylumStat
    {
        get
        {
            if (EventBoardEvent == null)
            {
                return null;
            }
            return EventBoardEvent != null ? (EventBoardEvent.GetEventTypeStat()) : "no_event";

        }
    }


    // Managing info about next event.
    public string nextEventTitle
    {
        get
        {
            if (NextBoardEvent == null || NextBoardEvent.Data == null)
            {
                return null;
            }
            return ZLoc.T("Dialogs", NextBoardEvent.Data.descriptionTitleKey);
        }
    }

    /// <summary>
    /// Counts down to the next event's start each second, or returns -1 when none is known.
    /// </summary>
    [Observe(ObserveFrequency.Second)]
    public float nextEventStartsIn
    {
        get
        {
            if (NextBoardEvent == null)
            {
                return -1;
            }

            float timeLeft = SVTime.SecondsUntil(NextBoardEvent.StartTimestampEvaluated);
            return timeLeft;
        }
    }

    public bool hasNextEvent
    {
        get
        {
            return !(NextBoardEvent == null);
        }
    }

    // List of buttons/events we should care about
	public void OnCloseClick()
    {
        // Closes the standalone dialog when an SVDialog sits on this object. Otherwise it
        // dismisses this card through MotdMainDialog, and logs if neither is present.
        SVDialog dialog = GetComponent<SVDialog>();

        if (dialog == null)
        {
            // due to switching dialog to motd-card, SVDialog is a separate thing
            if (MotdMainDialog == null)
            {
                SVDebugLog.SplunkLog("EventBoardEventViewModel.OnCloseClick dialog=null && MotdMainDialog=null", string.Empty, string.Empty);
                return;
            }
            MotdMainDialog.DismissCardNow(this);
        }
        else
        {
            dialog.CloseDialog(false, false);
        }
    }

    /// <summary>
    /// In card mode it rebuilds all cards. In dialog mode it closes this dialog and opens a fresh
    /// event board dialog, which picks up the new current event at its own Start.
    /// </summary>
    public void OnNewCurrentEvent(EventBoardEvent currentEvent, EventBoardEvent lastEvent)
    {
        SVDialog dialog = GetComponent<SVDialog>();

        if (dialog == null)
        {
            // due to switching dialog to motd-card, SVDialog is a separate thing
            if (MotdMainDialog == null)
            {
                SVDebugLog.SplunkLog("EventBoardEventViewModel.OnNewCurrentEvent dialog=null && MotdMainDialog=null", string.Empty, string.Empty);
                return;
            }
            MotdMainDialog.PopulateMotdCards();
        }
        else
        {
            dialog.CloseDialog(false, false);

            EventBoardManager.Instance.OpenEventBoardDialog();
        }
    }
}
