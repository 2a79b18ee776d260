/*
 * Builds an Order from the step's parameters and places it in one slot of an orderboard through
 * OrderboardManager.ForceReplaceOrderAt. param1 names the board and param2 gives the slot index.
 * param3 and param4 are parsed into tasks and rewards, and param5 is the recipient. ForceComplete
 * also places the order, but only if _hasStarted is false.
 */
using System.Collections.Generic;

[PreserveAttribute(AllMembers = true)]
public class ForceOrderboardOrderAction : PelneVexActionController
{	
    public string orderboardId;
    public int orderIndex;
	public Order order;

    private const string SCHEMA_ID = "Forced_Order";

	public ForceOrderboardOrderAction(PelneVexAction data) : base(data)
	{
		orderboardId = data.param1;
        orderIndex = GetInt(data.param2);

		List<OrderTask> tasks = Order.ParseOrderTasksFromString(data.param3);
		// order stays null unless both the task list and the reward list are non-empty. In that
		// case ForceOrder only logs an error.
		if (tasks.Count > 0)
		{
			List<ItemReward> rewards = Order.ParseOrderRewardsFromString(data.param4);
			if (rewards.Count > 0)
			{
				order = new Order(tasks, rewards, SCHEMA_ID);
                order.OrderRecipientId = data.param5;
			}
		}
	}

    private void ForceOrder()
    {
		if (order != null)
		{
			if (!OrderboardManager.Instance.ForceReplaceOrderAt(orderboardId, orderIndex, order))
			{
				GameProtoActions.LogError("Failed to force order to "+orderboardId);
			}
		}
		else
		{
			GameProtoActions.LogError("Tried to force an invalid order to orderboard to " + orderboardId);
		}
    }

	public override void Start()
	{
        ForceOrder();
        _isComplete = true;
    }

	public override void ForceComplete()
	{
		base.ForceComplete();

		if (!_hasStarted)
		{
			ForceOrder();
		}
	}
}
