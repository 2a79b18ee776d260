/*
 * Concrete states for the Connect4 machine. The active-for-all state moves on to the tutorial as
 * soon as its start runs. The active state links phases to offer sets: solving any connect4
 * triggers a sub-reward, and finishing a phase closes the order board dialog and picks either the
 * end sequence or a reward.
 */
using UnityEngine;


/// <summary>
/// States for Connect4 Event state machine
/// </summary>
public class Connect4EventV2ActiveForAllState : EventV2ActiveForAllState<Connect4EventV2Manager.Trigger, Connect4EventV2Manager.EventContext>
{
    #region Overrides

    protected override void OnStartEvent()
    {
        base.OnStartEvent();
        // Fires StartTutorial right after the base start logic, so this state is only passed
        // through.
        this._machine.Trigger(Connect4EventV2Manager.Trigger.StartTutorial);
    }

    #endregion
}

public class Connect4EventV2ActiveState : BaseCraftingEventV2ActiveState<Connect4EventV2Manager.Trigger, Connect4EventV2Manager.EventContext>
{
    protected override ProtoQuest PhaseQuest
    {
        get
        {
            // Reads the quest of the context's current phase.
            return this._context.CurrentPhase.quest;
        }
    }

    #region Optional Methods to override

    protected override void StartPhaseIfUnlocked()
    {
        if (this._context != null && this._context.CurrentPhase != null)
        {
            this._context.CurrentPhase.StartPhaseIfUnlocked();
        }
    }
    
    protected override void RegisterEvents()
    {
        base.RegisterEvents();
        // Connect4Solved is static, so this handler keeps firing until UnregisterEvents removes
        // it.
        Connect4OfferSet.Connect4Solved += HandleConnect4Solved;
    }

    protected override void UnregisterEvents()
    {
        base.UnregisterEvents();
        Connect4OfferSet.Connect4Solved -= HandleConnect4Solved;
    }

    void HandleConnect4Solved(Connect4OfferSet offerSet)
    {
        // Any solved offer set sends the machine to SubReward.
        this._machine.Trigger(Connect4EventV2Manager.Trigger.StartSubReward);
    }

    protected override void TransitionToNextPhase()
    {
        var startPageOpenDialog = SVUIManager.Instance.GetOpenDialogByType<Connect4EventV2_OrderBoardViewModel>();
        if (startPageOpenDialog != null)
        {
            SVUIManager.Instance.CloseDialog(startPageOpenDialog.gameObject, false);
        }

        // The last phase goes to EndSequence, which then leads to Reward; earlier phases go to
        // Reward directly.
        if (this._context.IsLastPhase)
        {
            this._machine.Trigger(Connect4EventV2Manager.Trigger.StartEndSequence);
        }
        else
        {
            this._machine.Trigger(Connect4EventV2Manager.Trigger.StartReward);
        }
    }
    #endregion
}
