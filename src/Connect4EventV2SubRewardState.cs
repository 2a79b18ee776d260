/// <summary>
/// Grants the reward for one solved board. A fresh entry asks the manager to run the sub-reward,
/// while a restore from storage goes straight to RewardComplete. On exit, the active board's prize
/// box, chosen by how many lines it scored, is added to inventory and the next board is drawn.
/// RewardComplete closes any open order board dialog, then fires CompleteEvent when the event was
/// won, otherwise StartPhase.
/// </summary>
public class Connect4EventV2SubRewardState : EventV2State<Connect4EventV2Manager.Trigger, Connect4EventV2Manager.EventContext>
{

    public override bool IsActiveForMeState
    {
        get
        {
            return true;
        }

    }

    public override bool IsActiveForAllState
    {
        get
        {
            return true;
        }
    }

    private Connect4EventV2Manager.EventContext Connect4Context
    {
        get { return _context; }
    }

    protected override void DoEnteringFromStorage()
    {
        RewardComplete();
    }

    protected override void DoEntering()
    {
        (_manager as Connect4EventV2Manager).DoSubReward();
    }

    protected override void DoExiting()
    {
        if (Connect4Context != null && Connect4Context.OfferSetManager != null && Connect4Context.OfferSetManager.ActiveOfferSet != null)
        {
            Connect4OfferSet offerSet = Connect4Context.OfferSetManager.ActiveOfferSet;
            // The prize box is read before GetNextOfferSet below, because that call resets this
            // board's winners and would change which sub-reward is looked up.
            string prizeBoxId = offerSet.GetRewardPrizeBoxId();
            if (!string.IsNullOrEmpty(prizeBoxId) && SVPlayer.Instance != null)
            {
				InventoryHelper.Currency.Add(prizeBoxId, 1, "Event reward", true, null, true);
            }
            Connect4Context.OfferSetManager.GetNextOfferSet();
        }
    }

    public void RewardComplete()
    {
        // close popup
        if (SVUIManager.Instance != null)
        {
            Connect4EventV2_OrderBoardViewModel orderBoard = SVUIManager.Instance.GetOpenDialogByType<Connect4EventV2_OrderBoardViewModel>();
            if (orderBoard != null)
            {
                SVUIManager.Instance.CloseDialog(orderBoard.gameObject);
            }
        }

        // go to next
        if (Connect4Context != null && Connect4Context.DidWinEvent)
        {
            _machine.Trigger(Connect4EventV2Manager.Trigger.CompleteEvent);
        }
        else
        {
            _machine.Trigger(Connect4EventV2Manager.Trigger.StartPhase);
        }
    }

}
