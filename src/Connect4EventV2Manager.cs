/*
 * Runs a timed Connect4 event through a SolidMachine of event states, keeping per-event data in a
 * nested EventContext that holds the phases, the offer set manager and a win flag. Awake builds
 * the machine and context and registers two expression functions. Initialize then fills the phases
 * and the offer set manager from proto data, and OnEntitiesLoaded starts the machine outside visit
 * mode. Update sends EndEvent once the event is expiring, the sub-reward coroutine plays offer
 * effects before advancing the state, and each transition is forwarded to EventV2Manager. Save
 * data pairs the machine's current state type name with the context's own blob, and restore
 * applies the context before the state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Solid.State;
using UnityEngine;

/// <summary>
/// System for a temporary event that players can participate in. The event is true if the
/// Quests that the event manager makes active are true.
/// </summary>
public class Connect4EventV2Manager : EventTypeV2Manager
{
    #region Event Classes
    /// <summary>
    /// Runtime data for one event instance, which the manager and the states share through the
    /// machine. Phases starts empty, so the loops here do nothing before Initialize fills it, and
    /// PhaseIndex selects the current phase.
    /// </summary>
    public class EventContext : EventTypeV2Context
    {
        /// <summary>
        /// Created in Initialize and null until then; save, restore and the resource callback skip
        /// it while it is null.
        /// </summary>
        public Connect4OfferSetManager OfferSetManager;
        public List<Connect4EventV2Phase> Phases = new List<Connect4EventV2Phase>();

        #region IEventTypeV2Context overrides

        /// <summary>
        /// Set once in SetUpMachine to the manager's SolidMachine. The interface types it as
        /// object, so Connect4Machine casts it back.
        /// </summary>
        public override object Machine { get; set; }

        #endregion

        /// <summary>
        /// State machine itself, for keeping track of the state of the event
        /// </summary>
        public SolidMachine<Trigger> Connect4Machine { get { return this.Machine as SolidMachine<Trigger>;  } }

        /// <summary>
        /// Casts the base proto and yields null if the event was initialized with another proto
        /// type.
        /// </summary>
        public ProtoConnect4EventV2 ProtoConnect4Event
        {
            get
            {
                return this.ProtoEventV2 as ProtoConnect4EventV2;
            }
        }

        public int PhaseIndex { get; set; }

        public bool DidWinEvent { get; set; }

        /// <summary>
        /// Returns null for any PhaseIndex outside 0..Count-1 rather than throwing. With 3 phases,
        /// both index 3 and index -1 give null.
        /// </summary>
        public Connect4EventV2Phase CurrentPhase
        {
            get
            {
                if (this.PhaseIndex >= this.Phases.Count)
                {
                    return null;
                }
                if (this.PhaseIndex < 0 || this.Phases.Count == 0)
                {
                    return null;
                }
                return this.Phases[this.PhaseIndex];
            }
        }

        /// <summary>
        /// True only when PhaseIndex points at the final entry, for example index 2 with 3 phases.
        /// The active state uses this to choose StartEndSequence over StartReward.
        /// </summary>
        public bool IsLastPhase
        {
            get
            {
                return this.PhaseIndex == this.Phases.Count - 1;
            }
        }

        /// <summary>
        /// Returns null for a null or empty list instead of throwing.
        /// </summary>
        public Connect4EventV2Phase GetFinalPhase()
        {
            if (this.Phases == null || this.Phases.Count == 0)
            {
                return null;
            }
            return this.Phases[this.Phases.Count - 1];
        }

        /// <summary>
        /// Matches by reference, so only the instance held in Phases is found, and an absent phase
        /// gives -1.
        /// </summary>
        public int GetIndexForPhase(Connect4EventV2Phase phase)
        {
            for (int i = 0; i < this.Phases.Count; i++)
            {
                if (this.Phases[i] == phase)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Saves each phase's state as an int keyed by its phaseId, the win flag under "won", and
        /// the offer set manager's data under "osm" when a manager exists. RestoreFromBlobData
        /// reads back the same keys.
        /// </summary>
        public override BlobSaveDictionary GetBlobDataToSave()
        {
            BlobSaveDictionary data = new BlobSaveDictionary();

            foreach (Connect4EventV2Phase phase in this.Phases)
            {
                data.Add(phase.phaseId, (int)phase.state);
            }

            data.Add("won", this.DidWinEvent);

            if (this.OfferSetManager != null)
            {
                data.Add("osm", this.OfferSetManager.GetSaveData());
            }

            return data;
        }

        /// <summary>
        /// Must run after Initialize has filled Phases, because only phases already in the list are
        /// restored, matched by id.
        /// </summary>
        public override void RestoreFromBlobData(Dictionary<string, object> savedData)
        {
            for (int i = 0; i < this.Phases.Count; i++)
            {
                // A phase id missing from the save falls back to the PhaseStates value 1.
                this.Phases[i].state = (PhaseStates)savedData.GetOrDefault(this.Phases[i].phaseId, 1);

                // PhaseIndex ends on the last phase that is InProgress or Complete, so states
                // [Complete, InProgress, Unlocked] give index 1. If no phase matches, PhaseIndex
                // keeps its earlier value.
                if (this.Phases[i].state == PhaseStates.InProgress || this.Phases[i].state == PhaseStates.Complete)
                {
                    this.PhaseIndex = i;
                }
            }

            this.DidWinEvent = savedData.GetOrDefault("won", false);

            if (this.OfferSetManager != null)
            {
                // A missing "osm" entry leaves the offer set manager as it was initialized.
                Dictionary<string, object> osmd = savedData.GetDictionary("osm");

                if (osmd != null)
                {
                    this.OfferSetManager.LoadSaveData(osmd);
                }
            }
        }
    }

    #endregion

    #region Const

    /// <summary>
    /// Inputs to the machine. SetUpMachine decides which states accept each trigger, and any other
    /// use goes to OnInvalidTrigger.
    /// </summary>
    public enum Trigger
    {
        ActivateForAll,
        StartTutorial,
        StartPhase,
        CompletePhase,
        StartSubReward,
        StartReward,
        StartEndSequence,
        CompleteEvent,
        EndEvent
    }
    #endregion

    #region Private Properties
    /// <summary>
    /// The same machine that the context exposes as Machine; it is created in Awake through
    /// SetUpMachine.
    /// </summary>
    private SolidMachine<Trigger> _machine;
    #endregion

    #region MonoBehavior overrides
    /// <summary>
    /// Common setup tasks for both visit and regular mode
    /// </summary>
    public override void Awake()
    {
        // These subscriptions are removed in OnDestroy. The machine is built here but not started
        // until OnEntitiesLoaded.
        SVEntityChunkManager.LoadAddedEntitiesComplete += this.OnEntitiesLoaded;
        TormeVexNotifications.ResourceChanged += this.OnResourceChanged;
        ProtoExpressionInit();
        SetUpMachine();
    }

    public override void OnDestroy()
    {
        // Disposes the offer set manager and drops both static subscriptions so the destroyed
        // component is no longer called back, then stops the machine.
        base.OnDestroy();

        if (this.Connect4Context != null)
        {
            if (this.Connect4Context.OfferSetManager != null)
            {
                this.Connect4Context.OfferSetManager.Dispose();
            }
        }

        SVEntityChunkManager.LoadAddedEntitiesComplete -= this.OnEntitiesLoaded;
        TormeVexNotifications.ResourceChanged -= this.OnResourceChanged;

        if (this._machine != null)
        {
            this._machine.Stop();
        }
    }

    /// <summary>
    /// Starts the machine outside visit mode, then initializes the offers and reports the session
    /// start with the state the machine is in after starting.
    /// </summary>
    public void OnEntitiesLoaded()
    {
        if (SVGameManager.VisitMode)
        {
            return;
        }

        if (this._machine != null)
        {
            this._machine.Start();
        }

        this.Connect4Context.OfferSetManager.Initialize();

        EventV2Manager.Instance.RaiseEventSessionStart(this.Context, this._machine.CurrentState as EventV2StateBase);

        // Track inital SVC balance in event
        if (this.IsActiveForAll())
        {
            // Records the event points balance at session start, but only once the event is active
            // for all.
            StatManager.Instance.TrackCount("game_stats", "num_event_points", "session_start", string.Empty, this.Connect4Context.GetStatsGenus(), InventoryHelper.Currency.GetCount(this.Connect4Context.ProtoConnect4Event.eventPointsItem));
        }
    }
    #endregion

    #region TormeVexNotification callbacks
    /// <summary>
    /// Forwards only changes to the "currency" inventory, and always passes true for updateHud
    /// whatever the caller gave.
    /// </summary>
    public void OnResourceChanged(string inventoryName, string itemName, int amount, int delta, bool updateHud = true)
    {
        if (this.Connect4Context != null)
        {
            if (this.Connect4Context.OfferSetManager != null)
            {
                if (inventoryName == "currency")
                {
                    this.Connect4Context.OfferSetManager.OnResourceChanged(inventoryName, itemName, amount, delta, true);
                }
            }
        }
    }

    #endregion

    /// <summary>
    /// Do stat tracking when the sub reward is shown
    /// calls UIManager DoobersResource
    /// </summary>
    public void DoSubReward()
    {
        // Returns quietly when there is no active offer set, so nothing is shown or tracked.
        if(this.Connect4Context == null || this.Connect4Context.OfferSetManager == null || this.Connect4Context.OfferSetManager.ActiveOfferSet == null)
        {
            // no context
            return;
        }
        Connect4OfferSet offerSet = this.Connect4Context.OfferSetManager.ActiveOfferSet;

        // start the Connect4 FX coroutine
        this.StartCoroutine(this.RunConnect4FX_Coroutine(offerSet));

        // The coroutine runs on its own from here, so the doobers and the stat below fire at once
        // while the effects are still playing. The start and delta amounts are both the full
        // reward, so the spray shows the whole point award.
        int points = offerSet.GetRewardPoints();
        var pointsStartAmount = points;
        var pointsDeltaAmount = pointsStartAmount;

        if(SVUIManager.Instance != null)
        {
            SVUIManager.Instance.SprayUIDoobersForResource(this.Connect4Context.ProtoConnect4Event.eventPointsItem, pointsStartAmount, pointsDeltaAmount, "EventPoints");
        }

        if (StatManager.Instance != null)
        {
            // The count label is the number of connect4s with an "x" suffix; for example, 2 gives
            // "2x".
            StatManager.Instance.TrackCount(
                this.Context.GetStatsGenus(),
                "connect_four",
                offerSet.NumConnect4s.ToStringInvariant() + "x",
                points.ToStringInvariant(),
                offerSet.Id);
        }
    }

    #region Connect4 FX Coroutine
    //fx timings - always set these back after doodling with them
    private const float DELAY_INITIAL = 0.4f;
    /// <summary>
    /// Timeline for one offer set: the initial delay, the winning rows, the leftover offers, the
    /// final delay, then the state step. One winning row with no leftovers takes 0.4 + 0.3 + 4 ×
    /// 0.2 + 1 = 2.5 seconds.
    /// </summary>
    private IEnumerator RunConnect4FX_Coroutine(Connect4OfferSet offerSet)
    {
        yield return new WaitForSeconds(DELAY_INITIAL);

        // Play winning connect4 fx
        // skipped on buythrough or blackout offers that don't have 4 in a row
        if(offerSet.DidBuythrough == false)
        {
            Connect4Offer finalOffer = offerSet.FinalOffer;
            // Winning offers are consumed four at a time, one group per connect4.
            List<Connect4Offer> winningOffers = offerSet.GetWinningOffers();

            // Play the winning animations for each connect4, one row at a time
            while(winningOffers.Count > 0)
            {
                yield return new WaitForSeconds(DELAY_BETWEEN_ROWS);

                // hideFinalOffer is false only for the final offer while more than four winning
                // offers remain. With 8 offers and the final one in the first group, that offer
                // stays visible on the first pass and is hidden on the second.
                for (int i = 0; i < 4; i++)
                {
                    // keep the final offer visible while further rows are still to be played
                    bool hideFinalOffer = winningOffers[i] != finalOffer || winningOffers.Count <= 4;
                    Connect4Offer offer = winningOffers[i];
                    // Switching the effect off first restarts it on offers that already show it
                    // from an earlier row.
                    offer.ToggleWinFX(false, false);
                    offer.ToggleWinFX(true, hideFinalOffer);

                    yield return new WaitForSeconds(DELAY_BETWEEN_OFFERS);
                }

                // Removing the played group moves the next row to indices 0-3, and the loop ends
                // once the list is empty.
                winningOffers.RemoveRange(0, 4);
            }
        }

        // Play lose/blackout connect4 fx when
        // connect4 portion is complete and there are still offers remaining
        // or buythrough was used on a winning connect4    

        if (offerSet.NumConnect4s >= 3 || offerSet.DidBuythrough)
        {
            // Leftover effects play when the set has three or more connect4s or was bought
            // through; each remaining offer gets the effect with hiding on.
            List<Connect4Offer> leftOverOffers = offerSet.GetLeftOverOffers();

            yield return new WaitForSeconds(DELAY_BETWEEN_ROWS);

            // Play lose offers
            foreach (Connect4Offer offer in leftOverOffers)
            {
                offer.ToggleWinFX(true, true);
                yield return new WaitForSeconds(DELAY_BETWEEN_OFFERS);
            }
        }

        yield return new WaitForSeconds(DELAY_FINAL);

        // finish the sub-reward if it is still active, or move on to the next offer set from the tutorial
        var state = EventV2Manager.GetEventStateStatic(Connect4Context.ID);
        // The event state is read after all the delays, so the step taken depends on where the
        // machine is now. A sub-reward state is finished, a tutorial state moves to the next offer
        // set, and any other state is left alone.
        var eventState = state as Connect4EventV2SubRewardState;

        if (eventState != null)
        {
            eventState.RewardComplete();
        }
        else if (state is Connect4EventV2TutorialState)
        {
            Connect4Context.OfferSetManager.GetNextOfferSet(null);
        }
    }


    // fx timings - always set these back after doodling with them
    private const float DELAY_BETWEEN_OFFERS = 0.2f;

    private const float DELAY_BETWEEN_ROWS = 0.3f;
    private const float DELAY_FINAL = 1f;

    #endregion

    /// <summary>
    /// Update function checks to see if event has expired, so it can transition to finished
    /// </summary>
    public override void Update()
    {
        base.Update();
        // EndEvent fires every frame while the event is expiring and the current state is one of
        // NotStarted, ActiveForAll, Tutorial, Active or Complete, which all accept EndEvent. The
        // remaining states do not and would trigger OnInvalidTrigger.
        if(IsEventExpiring() && CanEndEvent())
        {
            _machine.Trigger(Trigger.EndEvent);
        }
    }

    /// <summary>
    /// Returns false while the machine is null. The listed types must stay in step with the states
    /// given an EndEvent transition in SetUpMachine.
    /// </summary>
    private bool CanEndEvent()
    {
        object state = this._machine != null ? this._machine.CurrentState : null;
        return state is Connect4EventV2NotStartedState || state is Connect4EventV2ActiveForAllState
            || state is Connect4EventV2TutorialState || state is Connect4EventV2ActiveState
            || state is Connect4EventV2CompleteState;
    }

    /// <summary>
    /// Takes the saved server info and initializes the event 
    /// From saved data in protoConnect4Event, initialize your offer sets, rewards, and sub rewards
    /// </summary>
    /// <param name="protoData"></param>
    public override void Initialize(ProtoEventV2 protoData)
    {
        // Returns after the base call when the context or the proto has the wrong type, which
        // leaves the phases empty and no offer set manager.
        base.Initialize(protoData);

        var protoConnect4Event = protoData as ProtoConnect4EventV2;
        if (this.Connect4Context == null || protoConnect4Event == null)
        {
            return;
        }

        foreach (ProtoConnect4EventV2Phase phaseData in protoConnect4Event.phases)
        {
            // Phases keep the proto order, which PhaseIndex and IsLastPhase rely on.
            this.Connect4Context.Phases.Add(new Connect4EventV2Phase(this.Connect4Context, phaseData));
        }
        
        this.Connect4Context.OfferSetManager = new Connect4OfferSetManager(this.Connect4Context.ID, protoConnect4Event.offerSets, protoConnect4Event.subRewards);

        // Starts at the first phase; a later restore moves the index to the last started phase.
        this.Connect4Context.PhaseIndex = 0;

        // Done last, after the phases and offers exist, so the component is registered for user
        // blob data only once its context is filled.
        SVGameManager.Instance.RegisterComponentForUserBlob(this);
    }

    /// <summary>
    /// Tell the state machine what classes to use for states.
    /// </summary>
    private void SetUpMachine()
    {
        // The context is created together with the machine so that states can reach it. Context is
        // assigned here, and Initialize does nothing while Context is unset.
        EventContext context = new EventContext();
        this._machine = new SolidMachine<Trigger>(context);
        // Sends invalid triggers to OnInvalidTrigger.
        this._machine.OnInvalidTrigger(this.OnInvalidTrigger);
        context.Machine = this._machine;
        this.Context = context;

        // Every transition reaches EventV2Manager.RaiseEventTransition through
        // StateMachineOnTransitioned.
        this._machine.Transitioned += this.StateMachineOnTransitioned;

        // Each State has a "On( Trigger.xxxx ).GoesTo<T>()" clause. That state is the destination of all valid transitions from that state

        this._machine.State<Connect4EventV2NotStartedState>().IsInitialState().On(Trigger.ActivateForAll).GoesTo<Connect4EventV2ActiveForAllState>()
            .On(Trigger.EndEvent).GoesTo<Connect4EventV2EndedState>();

        // From the initial NotStarted state the path is ActiveForAll, then Tutorial, then Active.
        // Active branches to SubReward, Reward or EndSequence, and EndSequence leads to Reward.
        // SubReward and Reward go back to Active or on to Complete, and Complete can enter
        // SubReward again. Ended has no outgoing triggers, and EndSequence, SubReward and Reward
        // cannot take EndEvent.
        this._machine.State<Connect4EventV2ActiveForAllState>().On(Trigger.StartTutorial).GoesTo<Connect4EventV2TutorialState>()
            .On(Trigger.EndEvent).GoesTo<Connect4EventV2EndedState>();

        this._machine.State<Connect4EventV2TutorialState>().On(Trigger.StartPhase).GoesTo<Connect4EventV2ActiveState>()
             .On(Trigger.EndEvent).GoesTo<Connect4EventV2EndedState>();

        this._machine.State<Connect4EventV2ActiveState>().On(Trigger.StartSubReward).GoesTo<Connect4EventV2SubRewardState>()
            .On(Trigger.StartReward).GoesTo<Connect4EventV2RewardState>()
            .On(Trigger.StartEndSequence).GoesTo<Connect4EventV2EndSequenceState>()
            .On(Trigger.EndEvent).GoesTo<Connect4EventV2EndedState>();

        this._machine.State<Connect4EventV2EndSequenceState>().On(Trigger.StartReward).GoesTo<Connect4EventV2RewardState>();

        this._machine.State<Connect4EventV2SubRewardState>().On(Trigger.StartPhase).GoesTo<Connect4EventV2ActiveState>()
            .On(Trigger.CompleteEvent).GoesTo<Connect4EventV2CompleteState>();

        // Reward returns to Active on CompletePhase, while SubReward returns on StartPhase.
        this._machine.State<Connect4EventV2RewardState>().On(Trigger.CompletePhase).GoesTo<Connect4EventV2ActiveState>()
            .On(Trigger.CompleteEvent).GoesTo<Connect4EventV2CompleteState>();

        this._machine.State<Connect4EventV2CompleteState>().On(Trigger.StartSubReward).GoesTo<Connect4EventV2SubRewardState>()
            .On(Trigger.EndEvent).GoesTo<Connect4EventV2EndedState>();

    }

    /// <summary>
    /// Called when an invalid trigger is called. By default an exception will be thrown.
    /// </summary>
    /// <param name="state"></param>
    /// <param name="triggerType"></param>
    private void OnInvalidTrigger(Type state, Trigger triggerType)
    {
        // Passes the trigger name as text to the shared error helper.
        ThrowInvalidTriggerError(state, triggerType.ToString());
    }

    /// <summary>
    /// Raise event that the state has transitioned
    /// </summary>
    /// <param name="sender">State machine</param>
    /// <param name="eventArgs">Args from the event</param>
    private void StateMachineOnTransitioned(object sender, TransitionedEventArgs eventArgs)
    {
        // Only a SolidMachine<Trigger> sender is forwarded. Its current state is reported as an
        // EventV2StateBase, which is null if the state is another type.
        SolidMachine<Trigger> machine = sender as SolidMachine<Trigger>;

        // error checking to see if it's the right thing.
        if (machine == null)
        {
            return;
        }

        EventV2Manager.Instance.RaiseEventTransition(Context, machine.CurrentState as EventV2StateBase);
    }

    #region Save Data
    /// <summary>
    /// Saves the current state and the context of the event
    /// </summary>
    public override BlobSaveDictionary GetBlobDataToSave()
    {
        // Returns null when there is no context, machine or current state, so nothing is saved for
        // this event.
        var context = GetContext();
        if (context == null || _machine == null || _machine.CurrentState == null)
        {
            return null;
        }

        // The state is stored with GetType().ToString(), the namespace-qualified name, unlike the
        // short Name that GetStateName returns. SetStateFromStorage receives this same string on
        // restore.
        BlobSaveDictionary blob = new BlobSaveDictionary
        {
            {"State", _machine.CurrentState.GetType().ToString()},
            {"Context", context.GetBlobDataToSave()}

        };

        return blob;
    }

    /// <summary>
    /// Restores the context and the state of the event from saved data
    /// </summary>
    /// <param name="savedData"></param>
    public override void RestoreFromBlobData(Dictionary<string, object> savedData)
    {
        var context = GetContext();
        if (context == null)
        {
            return;
        }

        // The context is restored first, so the phases and PhaseIndex are already in place when
        // the machine's state is set.
        context.RestoreFromBlobData(savedData.GetDictionary("Context"));
        var state = savedData.GetOrDefault("State", string.Empty);
        // An empty or missing "State" leaves the machine in its current state.
        if (!string.IsNullOrEmpty(state))
        {
            _machine.SetStateFromStorage(state);
        }
    }
    #endregion

    public Connect4EventV2Manager.EventContext GetContext()
    {
        return this.Context as EventContext;
    }

    /// <summary>
    /// Assigned only in SetUpMachine; GetContext and Connect4Context read it back as EventContext.
    /// </summary>
    public override IEventTypeV2Context Context { get; protected set; }
    
    private Connect4EventV2Manager.EventContext Connect4Context
    {
        get
        {
            return this.Context as EventContext;
        }
    }

    #region IEventTypeV2Manager overrides

    public override EventV2StateBase GetState()
    {
        if (this._machine == null)
        {
            return null;
        }
        return this._machine.CurrentState as EventV2StateBase;
    }

    /// <summary>
    /// Returns the short class name, or an empty string when there is no machine or state.
    /// </summary>
    public override string GetStateName()
    {
        if (this._machine == null || this._machine.CurrentState == null)
        {
            return string.Empty;
        }
        // get the state
        return this._machine.CurrentState.GetType().Name;
    }

    #endregion
    
    /// <summary>
    /// A quest counts as valid if the base rules accept it or it belongs to one of this event's
    /// phases.
    /// </summary>
    public static bool IsValidQuest(IEventTypeV2Context context, string questId)
    {
        return EventTypeV2Manager.IsValidQuest(context, questId) || Connect4EventV2Manager.IsValidPhaseQuest(context, questId);
    }

    /// <summary>
    /// Returns false for a null or non-Connect4 context. Reading phase.quest loads and caches each
    /// phase's quest from the database on first use.
    /// </summary>
    public static bool IsValidPhaseQuest(IEventTypeV2Context context, string questId)
    {
        if (context != null)
        {
            if (context is Connect4EventV2Manager.EventContext)
            {
                Connect4EventV2Manager.EventContext connect4Context = context as Connect4EventV2Manager.EventContext;
                foreach (Connect4EventV2Phase phase in connect4Context.Phases)
                {
                    if (phase.quest != null && phase.quest.id == questId)
                    {
                        return true;
                    }
                }
            }
        }
        return false;
    }
    
    #region Proto Expression Methods
    [ProtoExpressionMethodTableSetup]
    private static void ProtoExpressionInit()
    {
        // Both functions take an event id and then a phase id.
        ProtoExpression.RegisterFunction("isConnect4EventPhaseActive", "'eventId', 'phaseName'", isConnect4EventPhaseActive);
        ProtoExpression.RegisterFunction("isConnect4EventPhaseComplete", "'eventId', 'phaseName'", isConnect4EventPhaseComplete);
    }

    /// <summary>
    /// Non-string or empty arguments give false rather than an error.
    /// </summary>
    public static object isConnect4EventPhaseActive(ProtoExpressionEvalContext evalContext, object[] args)
    {
        string eventId = args[0] as string;
        string phaseName = args[1] as string;

        if (string.IsNullOrEmpty(eventId))
        {
            return false;
        }

        if (string.IsNullOrEmpty(phaseName))
        {
            return false;
        }

        return IsConnect4EventPhaseActive(eventId, phaseName);
    }

    /// <summary>
    /// The first phase whose phaseId matches decides the answer. The result comes from the quest
    /// manager's state for that phase's quest, not from the phase's own state field. Unknown
    /// events, other event types and unmatched phase ids give false.
    /// </summary>
    public static bool IsConnect4EventPhaseActive(string eventId, string phaseName)
    {
        IEventTypeV2Context context = EventV2Manager.GetEventContextStatic(eventId);
        if (context != null)
        {
            if (context is Connect4EventV2Manager.EventContext)
            {
                Connect4EventV2Manager.EventContext connect4EventContext = context as Connect4EventV2Manager.EventContext;
                if (connect4EventContext != null && connect4EventContext.Phases != null)
                {
                    foreach (Connect4EventV2Phase phase in connect4EventContext.Phases)
                    {
                        if (phase.phaseId == phaseName)
                        {
                            return SVQuestManager.Instance.GetState(phase.phaseQuestId) == ProtoQuestState.Active;
                        }
                    }
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Uses the same argument checks as isConnect4EventPhaseActive.
    /// </summary>
    public static object isConnect4EventPhaseComplete(ProtoExpressionEvalContext evalContext, object[] args)
    {
        string eventId = args[0] as string;
        string phaseName = args[1] as string;

        if (string.IsNullOrEmpty(eventId))
        {
            return false;
        }

        if (string.IsNullOrEmpty(phaseName))
        {
            return false;
        }

        return IsConnect4EventPhaseComplete(eventId, phaseName);
    }

    /// <summary>
    /// Uses the same lookup as IsConnect4EventPhaseActive, but tests for ProtoQuestState.Complete.
    /// </summary>
    public static bool IsConnect4EventPhaseComplete(string eventId, string phaseName)
    {
        IEventTypeV2Context context = EventV2Manager.GetEventContextStatic(eventId);
        if (context != null)
        {
            if (context is Connect4EventV2Manager.EventContext)
            {
                Connect4EventV2Manager.EventContext connect4EventContext = context as Connect4EventV2Manager.EventContext;
                if (connect4EventContext != null && connect4EventContext.Phases != null)
                {
                    foreach (Connect4EventV2Phase phase in connect4EventContext.Phases)
                    {
                        if (phase.phaseId == phaseName)
                        {
                            return SVQuestManager.Instance.GetState(phase.phaseQuestId) == ProtoQuestState.Complete;
                        }
                    }
                }
            }
        }

        return false;
    }
    #endregion
}
