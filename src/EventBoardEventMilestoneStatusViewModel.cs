/*
 * Binds one milestone status model to its view. Initialize takes the model from the first argument
 * and enlarges child sprites for the final milestone, and the properties then read reward data
 * from the event by milestone index. Every property falls back to false, null or zero when no
 * model or event is set, so bindings never depend on Initialize having succeeded.
 */
using Legacy.Wellezo.Dravalin.ZLocalization;
using UnityEngine;

public class EventBoardEventMilestoneStatusViewModel : ViewModelBase
{
    private const int REQUIRED_ARGUMENT_COUNT = 1;
    private const float FINAL_MILESTONE_SCALE = 2f;

    public EventBoardEventMilestoneStatusModel model;

    public override void Initialize(ViewModelBase parent, params object[] models)
    {
        base.Initialize(parent, models);

        // A missing or wrong first argument leaves model as it was, so the properties keep
        // returning their fallbacks.
        if (models.Length < REQUIRED_ARGUMENT_COUNT || !(models[0] is EventBoardEventMilestoneStatusModel))
        {
            return;
        }

        model = models[0] as EventBoardEventMilestoneStatusModel;

        if (model.IsFinalMilestone)
        {
            UISprite[] componentSprites = this.gameObject.GetComponentsInChildren<UISprite>();
            foreach (UISprite sprite in componentSprites)
            {
                // Sets every child UISprite's scale to 2 on all axes, replacing its prior scale
                // instead of multiplying it.
                sprite.transform.localScale = new Vector3(FINAL_MILESTONE_SCALE, FINAL_MILESTONE_SCALE, FINAL_MILESTONE_SCALE);
            }
        }
    }

    public bool isCompleted
    {
        get
        {
            if (model == null || model.EventBoardEvent == null)
            {
                return false;
            }

            // Strictly greater. A current index of 3 means milestones 0–2 are complete and
            // milestone 3 is still open.
            return model.EventBoardEvent.CurrentMilestoneIndex > model.MilestoneIndex;
        }
    }

    public string icon
    {
        get
        {
            if (model == null || model.EventBoardEvent == null) { return null; }
            return model.EventBoardEvent.GetMilestoneRewardIcon(model.MilestoneIndex);
        }
    }

    public string milestoneIncompleteIcon
    {
        get
        {
            if (model == null || model.EventBoardEvent == null) { return null; }
            return model.EventBoardEvent.GetMilestoneIncompleteIcon(model.MilestoneIndex);
        }
    }

    public int quantity
    {
        get
        {
            if (model == null || model.EventBoardEvent == null) { return 0; }
            return model.EventBoardEvent.GetMilestoneRewardQuantity(model.MilestoneIndex);
        }
    }

    public bool multiple
    {
        get
        {
            // True from a quantity of 2 up. It is false when the model is missing, because
            // quantity then returns 0.
            return quantity > 1;
        }
    }

    public string tooltipTitle
    {
        get
        {
            if (model == null || model.EventBoardEvent == null) { return null; }

            // Looks the reward id up as an inventory item and as a market item. The inventory name
            // wins when both exist, and an empty string is returned when neither does.
            string rewardId = model.EventBoardEvent.GetMilestoneRewardID(model.MilestoneIndex);
            ProtoInventoryItem inventoryItem = PelneVexDatabase.GetDataByTypeAndId<ProtoInventoryItem>(rewardId);
            ProtoMarketItem marketItem = PelneVexDatabase.GetDataByTypeAndId<ProtoMarketItem>(rewardId);

            if (inventoryItem != null)
            {
                return inventoryItem.GetItemName();
            }
            else if (marketItem != null)
            {
                return marketItem.GetItemName();
            }

            return string.Empty;
        }
    }

    public string incompleteRewardText
    {
        get
        {
            if (model == null || model.EventBoardEvent == null)
            {
                return null;
            }

            // Uses the same lookup as tooltipTitle, but an id matching neither type falls back to
            // the localized unknown-milestone text.
            string incompleteId = model.EventBoardEvent.GetMilestoneIncompleteRewardId(model.MilestoneIndex);
            ProtoInventoryItem inventoryItem = PelneVexDatabase.GetDataByTypeAndId<ProtoInventoryItem>(incompleteId);
            ProtoMarketItem marketItem = PelneVexDatabase.GetDataByTypeAndId<ProtoMarketItem>(incompleteId);

            if (inventoryItem != null)
            {
                return inventoryItem.GetItemName();
            }
            else if (marketItem != null)
            {
                return marketItem.GetItemName();
            }

            return ZLoc.T2("Dialogs", "EventBoard_Milestone_Unknown");
        }
    }
}
